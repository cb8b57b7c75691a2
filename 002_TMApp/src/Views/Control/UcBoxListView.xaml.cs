/*
 * Box list view control with the same four bindable properties and column-refit handler as
 * UcBoxList. Items, view mode, drop handler and selected box come in from a parent binding, and
 * the list's auto-sized GridView columns are refitted after each bound update.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GongSolutions.Wpf.DragDrop;
using TMApp.Models;
using TMApp.ViewModels.Control;

namespace TMApp.Views.Control {
  /// <summary>
  /// UcBoxListView.xaml の相互作用ロジック
  /// </summary>
  public partial class UcBoxListView : UserControl {
    /// <summary>
    /// Registered without default metadata, so ItemsSource, DropHandler and SelectedBox start as
    /// null and ViewMode starts at its enum's zero value.
    /// </summary>
    public static readonly DependencyProperty ItemsSourceProperty
      = DependencyProperty.Register(nameof(ItemsSource), typeof(ObservableCollection<IBoxData>), typeof(UcBoxListView));

    public static readonly DependencyProperty ViewModeProperty
      = DependencyProperty.Register(nameof(ViewMode), typeof(BoxListViewMode), typeof(UcBoxListView));

    public static readonly DependencyProperty DropHandlerProperty
      = DependencyProperty.Register(nameof(DropHandler), typeof(IDropTarget), typeof(UcBoxListView));

    public static readonly DependencyProperty SelectedBoxProperty
      = DependencyProperty.Register(nameof(SelectedBox), typeof(IBoxData), typeof(UcBoxListView));

    public ObservableCollection<IBoxData> ItemsSource {
      get { return (ObservableCollection<IBoxData>)GetValue(ItemsSourceProperty); }
      set { SetValue(ItemsSourceProperty, value); }
    }

    public BoxListViewMode ViewMode {
      get { return (BoxListViewMode)GetValue(ViewModeProperty); }
      set { SetValue(ViewModeProperty, value); }
    }

    public IDropTarget DropHandler {
      get { return (IDropTarget)GetValue(DropHandlerProperty); }
      set { SetValue(DropHandlerProperty, value); }
    }

    public IBoxData SelectedBox {
      get { return (IBoxData)GetValue(SelectedBoxProperty); }
      set { SetValue(SelectedBoxProperty, value); }
    }

    public UcBoxListView() {
      this.InitializeComponent();
    }

    /// <summary>
    /// When the sender is a ListView whose View is a GridView, every column whose Width is NaN
    /// (auto) is resized to fit the current content. Any other sender does nothing.
    /// </summary>
    private void BoxListView_TargetUpdated(object sender, DataTransferEventArgs e) {
      if (sender is ListView view && (view.View is GridView gridView)) {
        foreach (GridViewColumn column in gridView.Columns) {
          if (double.IsNaN(column.Width)) {
            // Writing the measured width first makes the following NaN a real value change, so the
            // column auto-sizes again; setting NaN over NaN would be ignored.
            column.Width = column.ActualWidth;
            column.Width = double.NaN;
          }
        }
      }
    }
  }
}
