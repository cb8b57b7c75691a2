using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TMApp.Models;
using TMApp.ViewModels;

namespace TMApp.Views
{
    /// <summary>
    /// UcPlayerList.xaml の相互作用ロジック
    /// </summary>
    public partial class UcPlayerList : UserControl
    {
        /// <summary>
        /// Press position in window coordinates, set on button down and compared on button up to
        /// tell a click from a drag.
        /// </summary>
        private Point _startPoint;

        public UcPlayerList()
        {
            InitializeComponent();
        }

        private void PlayerRow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Passing null measures relative to the window, so the point stays comparable even if
            // the row scrolls or moves.
            _startPoint = e.GetPosition(null);
        }

        private void PlayerRow_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var endPoint = e.GetPosition(null);
            // Movement below the system drag threshold on both axes counts as a click; any larger
            // move on either axis is treated as a drag and ignored.
            var diff = _startPoint - endPoint;

            // ドラッグではない（移動が小さい）場合のみクリックと判定
            if (Math.Abs(diff.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(diff.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                // Only rows bound to an IPlayerData open details; a different DataContext or a
                // missing view model does nothing.
                if (sender is ListViewItem item && item.DataContext is IPlayerData model)
                {
                    if (this.DataContext is UcPlayerListViewModel vm)
                    {
                        vm.ExecutePlayerDetail(model);
                    }
                }
            }
        }

        /// <summary>
        /// Runs after a binding transfer so auto-width columns refit to the new content.
        /// </summary>
        private void ListView_TargetUpdated(object? sender, DataTransferEventArgs e)
        {
            if (sender is not ListView lv) return;

            if (lv.View is not GridView gridView) return;

            foreach (GridViewColumn column in gridView.Columns)
            {
                // Widthが自動の場合、ここで一時的に固定して戻すことで
                // 内容に合わせて最適化(Fit)させる
                if (double.IsNaN(column.Width))
                {
                    // Pinning to the current width and then resetting to NaN makes WPF measure the
                    // column again; setting NaN alone would be no change and keep the old width.
                    column.Width = column.ActualWidth;

                    // サイズを戻すことで、内容に最適化した状態になります
                    column.Width = double.NaN;
                }
            }
        }
    }
}
