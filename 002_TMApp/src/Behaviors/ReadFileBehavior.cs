/*
 * Lets a Button pick a file: setting IsAttached to true hooks its Click, which shows an open-file
 * dialog and, when the user confirms, passes the chosen path to the Action<string> held in the
 * CallBack attached property.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Behaviors {
  internal class ReadFileBehavior {
    public static readonly DependencyProperty IsAttachedProperty = DependencyProperty.RegisterAttached("IsAttached", typeof(bool), typeof(ReadFileBehavior), new FrameworkPropertyMetadata(false, OnIsAttachedChanged));

    public static readonly DependencyProperty CallBackProperty = DependencyProperty.RegisterAttached("CallBack", typeof(Action<string>), typeof(ReadFileBehavior), new FrameworkPropertyMetadata(null));

    #region IsAttached
    public static bool GetIsAttached(DependencyObject obj) {
      return (bool)obj.GetValue(IsAttachedProperty);
    }

    public static void SetIsAttached(DependencyObject obj, bool value) {
      obj.SetValue(IsAttachedProperty, value);
    }

    private static void OnIsAttachedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      var button = d as Button;
      if (button != null) {
        // True subscribes and false unsubscribes; the callback runs only when the value actually
        // changes, so setting true twice does not add a second handler, and targets that are not
        // Buttons are ignored.
        if (GetIsAttached(button)) {
          button.Click += OnClick;
        }
        else {
          button.Click -= OnClick;
        }
      }
    }

    private static void OnClick(object sender, RoutedEventArgs e) {
      var button = sender as Button;
      if (button != null) {
        OpenFileDialog ofd = new OpenFileDialog();
        bool? dialog_result = ofd.ShowDialog();
        // ShowDialog returns null or false on cancel; only true goes on.
        if (dialog_result.HasValue && dialog_result.Value) {
          string file_path = ofd.FileName;
          // The callback is read at click time, so it can be set or replaced after IsAttached;
          // with no callback the click does nothing.
          var callback = GetCallBack(button);
          callback?.Invoke(file_path);
        }
      }
    }

    #endregion IsAttached
    #region CallBack

    public static Action<string> GetCallBack(DependencyObject obj) {
      return (Action<string>)obj.GetValue(CallBackProperty);
    }

    public static void SetCallBack(DependencyObject obj, Action<string> value) {
      obj.SetValue(CallBackProperty, value);
    }



    #endregion CallBack
  }
}
