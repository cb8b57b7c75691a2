/*
 * Attached properties that let an element carry a bracket line's state: Result (default NotStart),
 * FreeSpace (default NotFreeSpace), Kiken (default KikenFlag.Normal) and PointDisp (default true).
 * None of them registers a change callback, so they only store values. The setters for Result,
 * FreeSpace and Kiken skip a null target, while the PointDisp accessors do not. The
 * EnterBehaviorMode enum is declared here too.
 */
using System.Windows;
using TMApp.Models;

namespace TMApp.Behaviors {
  public static class TmLineBehavior {
    /// <summary>
    /// TmLineの勝敗フラグ
    /// </summary>
    public static readonly DependencyProperty ResultProperty =
      DependencyProperty.RegisterAttached(
        "Result",
        typeof(Result),
        typeof(TmLineBehavior),
        new PropertyMetadata(Result.NotStart));

    public static Result GetResult(DependencyObject obj) {
      return (Result)(obj?.GetValue(ResultProperty));
    }

    public static void SetResult(DependencyObject obj, Result value) {
      // A null target makes the setter a no-op instead of throwing.
      obj?.SetValue(ResultProperty, value);
    }

    /// <summary>
    /// TmLineのフリースペース
    /// </summary>
    public static readonly DependencyProperty FreeSpaceProperty =
      DependencyProperty.RegisterAttached(
        "FreeSpace",
        typeof(FreeSpace),
        typeof(TmLineBehavior),
        new PropertyMetadata(FreeSpace.NotFreeSpace));

    public static int GetFreeSpace(DependencyObject obj) {
      // The stored value is a boxed FreeSpace; C# allows unboxing an enum to its underlying int,
      // so FreeSpace.FreeSpace comes back as 1.
      return (int)(obj?.GetValue(FreeSpaceProperty));
    }

    public static void SetFreeSpace(DependencyObject obj, int value) {
      // The int must be converted to FreeSpace before storing, because SetValue rejects values
      // that are not of the registered type; an int outside 0 and 1 still converts and is stored
      // as an unnamed FreeSpace value.
      obj?.SetValue(FreeSpaceProperty, (FreeSpace)value);
    }

    /// <summary>
    /// TmLineの棄権フラグ
    /// </summary>
    public static readonly DependencyProperty KikenProperty =
      DependencyProperty.RegisterAttached(
        "Kiken",
        typeof(KikenFlag),
        typeof(TmLineBehavior),
        new PropertyMetadata(KikenFlag.Normal));

    public static KikenFlag GetKiken(DependencyObject obj) {
      return (KikenFlag)(obj?.GetValue(KikenProperty));
    }

    public static void SetKiken(DependencyObject obj, KikenFlag value) {
      obj?.SetValue(KikenProperty, value);
    }

    /// <summary>
    /// TmLineの点数表示
    /// </summary>
    public static readonly DependencyProperty PointDispProperty =
      DependencyProperty.RegisterAttached(
        "PointDisp",
        typeof(bool),
        typeof(TmLineBehavior),
        new PropertyMetadata(true));

    public static bool GetPointDisp(DependencyObject obj) {
      return (bool)obj.GetValue(PointDispProperty);
    }

    public static void SetPointDisp(DependencyObject obj, bool value) {
      obj.SetValue(PointDispProperty, value);
    }
  }
}

namespace TMApp.Behaviors {
  /// <summary>
  /// TextBox, DataGrid や Excelのような Enter Key で分かりやすく振る舞わせる方法
  /// </summary>
  public enum EnterBehaviorMode {
    None, // この Behavior を利用しない
    UpdateSource, // Enter Key を押下時に UpdateSource
    UpdateSourceAndSelectAll, // Enter Key を押下時に UpdateSource と SelectAll (全て選択状態にする)
  }
}
