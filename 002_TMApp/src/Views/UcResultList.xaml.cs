/*
 * Keeps the auto-width columns of the grouped results list fitted to their content, both after a
 * bound value updates and after a group expander opens. Both paths set a column's width to a
 * concrete value and then back to NaN, which forces the GridView to measure that column again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace TMApp.Views
{
    /// <summary>
    /// UcResultList.xaml の相互作用ロジック
    /// </summary>
    public partial class UcResultList : UserControl
    {
        public UcResultList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Refits auto-width columns after a binding update; a width of 0 is treated like auto here
        /// too.
        /// </summary>
        private void AutoFitColumns(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            var listView = sender as System.Windows.Controls.ListView;
            if (listView != null && listView.View is GridView gridView)
            {
                foreach (var column in gridView.Columns)
                {
                    // 幅が NaN (*指定) になっているか、明示的なサイズがない場合
                    if (double.IsNaN(column.Width) || column.Width == 0)
                    {
                        // A column collapsed to 0 also qualifies here, so it ends up back at auto
                        // width instead of staying hidden.
                        column.Width = column.ActualWidth;
                        column.Width = double.NaN;
                    }
                }
            }
        }

        /// <summary>
        /// The work is queued at ContextIdle so the expanded rows are laid out before widths are
        /// measured; run directly in the handler, it would size columns to the collapsed content.
        /// </summary>
        private void Expander_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            // 描画サイクル（DispatcherPriority.ContextIdle）の【後】に実行を予約する
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // 展開によるラベルの再配置を反映
                ResultListView.UpdateLayout();

                var gridView = ResultListView.View as GridView;
                if (gridView != null)
                {
                    foreach (var column in gridView.Columns)
                    {
                        // 幅が *指定(NaN)、または描画崩れで 0 になっている場合に再計算
                        if (double.IsNaN(column.Width) || column.Width == 0)
                        {
                            column.Width = 0;
                            column.Width = double.NaN;
                        }
                    }
                }
            }), DispatcherPriority.ContextIdle);
        }
    }
}
