/*
 * Turns a plain click on a player row into a request to open that player's details, and keeps
 * auto-width columns fitted when bound data changes. The press handler stores the pointer position
 * in _startPoint, and the release handler measures against it. A press followed by movement past
 * the system drag distance counts as a drag and opens nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TMApp.Views
{
    /// <summary>
    /// ucPlayerList.xaml の相互作用ロジック
    /// </summary>
    public partial class UcPlayerList : UserControl
    {
        public UcPlayerList()
        {
            InitializeComponent();
        }

        // マウスのドラッグ開始地点を覚えておく
        /// <summary>
        /// Press position in window coordinates, set on button down and compared on button up to
        /// tell a click from a drag.
        /// </summary>
        private Point _startPoint;

        private void PlayerRow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 座標だけを記録しておく
            _startPoint = e.GetPosition(null);
        }

        private void PlayerRow_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // マウスが少しも動いていない（＝純粋なクリック）かチェック
            var currentPoint = e.GetPosition(null);
            var dragDistance = _startPoint - currentPoint;

            // システム標準のドラッグ開始閾値（約2〜3ピクセル）以下なら、実行
            if (Math.Abs(dragDistance.X) < System.Windows.SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(dragDistance.Y) < System.Windows.SystemParameters.MinimumVerticalDragDistance)
            {
                // The call happens only when the row's item is an IPlayerData and the view's
                // DataContext is UcPlayerListViewModel; any other combination silently does
                // nothing.
                if (sender is ListViewItem listViewItem && listViewItem.DataContext is Models.IPlayerData player)
                {
                    if (this.DataContext is ViewModels.UcPlayerListViewModel vm)
                    {
                        // ViewModelの処理を呼び出す
                        vm.ExecutePlayerDetail(player);
                    }
                }
            }
        }

        /// <summary>
        /// Runs after a binding transfer so auto-width columns refit to the new content.
        /// </summary>
        private void ListView_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            var listView = sender as System.Windows.Controls.ListView;
            if (listView != null && listView.View is GridView gridView)
            {
                foreach (var column in gridView.Columns)
                {
                    // 幅が NaN (*指定) になっているか、明示的なサイズがない場合
                    if (double.IsNaN(column.Width))
                    {
                        // Writing the measured width and then NaN back makes the GridView
                        // auto-size the column again to its new content; columns with a fixed
                        // width are left untouched.
                        column.Width = column.ActualWidth;
                        column.Width = double.NaN;
                    }
                }
            }
        }
    }
}
