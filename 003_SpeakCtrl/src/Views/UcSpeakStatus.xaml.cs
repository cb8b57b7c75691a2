/*
 * Docks the hosting window at the top right of the primary screen once this status panel has
 * loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace SpeakCtrl.Views
{
    /// <summary>
    /// UcSpeakStatus.xaml の相互作用ロジック
    /// </summary>
    public partial class UcSpeakStatus : UserControl
    {
        public UcSpeakStatus()
        {
            InitializeComponent();
        }

        private void SpeakStatusWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //*---------------------------*
            //* 画面の位置を設定
            //*---------------------------*
            Window parentWindow = Window.GetWindow(this);
            parentWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            parentWindow.Top = 0;
            // Uses the panel's own width of 300 rather than the window's, plus a margin of 10; on
            // a 1920-wide screen, Left becomes 1920 - 300 - 10 = 1610.
            parentWindow.Left = SystemParameters.PrimaryScreenWidth - this.Width - 10;
        }
    }
}
