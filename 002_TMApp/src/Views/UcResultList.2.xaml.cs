using System.CodeDom.Compiler;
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
        private void AutoFitColumns(object? sender, DataTransferEventArgs e)
        {
            // sender が ListView であることを期待
            if (sender is not System.Windows.Controls.ListView lv) return;

            if (lv.View is not GridView gridView) return;

            foreach (GridViewColumn column in gridView.Columns)
            {
                if (double.IsNaN(column.Width) || column.Width == 0)
                {
                    // Pin then reset to NaN so the column is measured again against the new data.
                    column.Width = column.ActualWidth;
                    column.Width = double.NaN;
                }
            }
        }

        /// <summary>
        /// Columns measured while the expander was collapsed get a width of 0, so they are refit
        /// once the content is shown.
        /// </summary>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            // UIスレッドでの処理完了後に実行するために Dispatcher を使用
            Dispatcher.BeginInvoke(() =>
            {
                // UIの即時更新を促す
                ResultListView.UpdateLayout();
                // ContextIdle defers this until layout and rendering after the expand have
                // finished, so ActualWidth values are real.
                if (ResultListView.View is GridView gv)
                {
                    foreach (var col in gv.Columns)
                    {
                        // 一時的に0にしてから戻すことで再計算を強制
                        if (double.IsNaN(col.Width) || col.Width == 0)
                        {
                            // Going through 0 forces a change even when the width is already NaN,
                            // triggering a fresh measure.
                            col.Width = 0;
                            col.Width = double.NaN;
                        }
                    }
                }
            }, DispatcherPriority.ContextIdle);
        }
    }
}
