/*
 * Checks a view model's properties against their DataAnnotations attributes and reports the errors
 * through INotifyDataErrorInfo. ValidateProperty stores each property's messages in a Prism
 * ErrorsContainer, whose change callback raises ErrorsChanged so bound views refresh.
 * ValidateProperties runs that check for every attributed property at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Prism.Mvvm;

namespace TMApp.Behaviors {
  /// <summary>
  /// 入力検証付きモデルの基底クラス
  /// 属性（DataAnnotations）でプロパティごとに検証し、エラーを ErrorsContainer に保持する。
  /// </summary>
  public class ValidateableBase : BindableBase, INotifyDataErrorInfo {
    /// <summary>
    /// プロパティごとの検証エラー
    /// </summary>
    protected ErrorsContainer<string> ErrorsContainer { get; }

    public ValidateableBase() {
      // The container calls OnErrorsChanged whenever a property's error list is set or cleared,
      // which is how ErrorsChanged reaches the binding.
      ErrorsContainer = new ErrorsContainer<string>(OnErrorsChanged);
    }

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    /// <summary>
    /// 検証エラーの有無
    /// </summary>
    public bool HasErrors => ErrorsContainer.HasErrors;

    public IEnumerable GetErrors(string propertyName) => ErrorsContainer.GetErrors(propertyName);

    private void OnErrorsChanged(string propertyName) {
      ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
    }

    /// <summary>
    /// 1プロパティの検証
    /// </summary>
    /// <param name="value">検証する値</param>
    /// <param name="propertyName">プロパティ名</param>
    protected void ValidateProperty(object value, [CallerMemberName] string propertyName = null) {
      // MemberName tells the validator which property's attributes to apply; when called from a
      // property setter, CallerMemberName supplies that property's name.
      var context = new ValidationContext(this) { MemberName = propertyName };
      var results = new List<ValidationResult>();
      // On success the old messages are cleared, and on failure they are replaced by one message
      // per failed attribute, so errors never pile up across calls.
      if (Validator.TryValidateProperty(value, context, results)) {
        ErrorsContainer.ClearErrors(propertyName);
      } else {
        ErrorsContainer.SetErrors(propertyName, results.Select(x => x.ErrorMessage));
      }
    }

    /// <summary>
    /// 検証属性を持つ全プロパティの検証
    /// </summary>
    public void ValidateProperties() {
      // Only properties with at least one ValidationAttribute are checked, each with its current
      // value read by reflection.
      foreach (var property in GetType().GetProperties().Where(p => p.GetCustomAttributes<ValidationAttribute>().Any())) {
        ValidateProperty(property.GetValue(this), property.Name);
      }
    }
  }
}
