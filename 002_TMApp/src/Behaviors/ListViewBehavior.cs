/*
 * Attached IsVisible flag that shows or hides a GridView column, which has no Visibility of its
 * own, by changing the column's Width; it defaults to true and acts only on GridViewColumn
 * targets.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Behaviors {
  /// <summary>
  /// GridViewColumnに適応できる See: https://stackoverflow.com/questions/2983933/hide-a-gridviewcolumn-in-a-listview-when-the-listview-is-in-grid-view-mode
  /// </summary>
  public static class ListViewBehavior {
    public static readonly DependencyProperty IsVisibleProperty =
      DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(ListViewBehavior),
        new PropertyMetadata(true, OnIsVisibleChanged));

    public static bool GetIsVisible(DependencyObject obj) {
      return (bool)obj.GetValue(IsVisibleProperty);
    }

    public static void SetIsVisible(DependencyObject obj, bool value) {
      obj.SetValue(IsVisibleProperty, value);
    }

    static void OnIsVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      if (d is GridViewColumn column && e.NewValue is bool isVisible) {
        // NaN makes the column size itself to its content, so a column shown again does not return
        // to any earlier fixed width.
        column.Width = isVisible ? double.NaN : 0;
      }
    }
  }
}
