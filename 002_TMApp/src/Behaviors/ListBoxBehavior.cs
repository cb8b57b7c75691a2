/*
 * Attached property that, when set to true on a ListBox, scrolls the newly selected item into view
 * each time the selection changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Behaviors {
  public static class ListBoxBehavior {
    public static readonly DependencyProperty AutoScrollToSelectedItemProperty =
      DependencyProperty.RegisterAttached("AutoScrollToSelectedItem", typeof(bool), typeof(ListBoxBehavior),
        new PropertyMetadata(false, OnAutoScrollToSelectedItemChanged));

    public static bool GetAutoScrollToSelectedItem(DependencyObject obj) {
      return (bool)obj.GetValue(AutoScrollToSelectedItemProperty);
    }

    public static void SetAutoScrollToSelectedItem(DependencyObject obj, bool value) {
      obj.SetValue(AutoScrollToSelectedItemProperty, value);
    }

    /// <summary>
    /// WPF runs this callback only when the value changes, so setting true subscribes once and
    /// setting false removes that handler. Targets that are not a ListBox are ignored.
    /// </summary>
    private static void OnAutoScrollToSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
      if (d is ListBox listBox) {
        if ((bool)e.NewValue) {
          listBox.SelectionChanged += ListBox_SelectionChanged;
        } else {
          listBox.SelectionChanged -= ListBox_SelectionChanged;
        }
      }
    }

    private static void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
      if (sender is ListBox listBox && listBox.SelectedItem != null) {
        // The scroll is queued on the dispatcher so it runs after the selection change has
        // finished. An empty selection skips it.
        listBox.Dispatcher.BeginInvoke(new Action(() => {
          listBox.ScrollIntoView(listBox.SelectedItem);
        }));
      }
    }
  }
}
