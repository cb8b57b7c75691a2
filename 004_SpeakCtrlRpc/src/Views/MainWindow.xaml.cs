using SpeakCtrlRpc.Models;
using System.Windows;

namespace SpeakCtrlRpc.Views
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window, ICloseable
    {
        public MainWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Explicit implementation so the view model can close the window through ICloseable
        /// without referencing the view type.
        /// </summary>
        void ICloseable.Close() => base.Close();
    }
}
