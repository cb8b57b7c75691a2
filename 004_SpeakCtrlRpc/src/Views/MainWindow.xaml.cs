/*
 * The shell window. Once its view model becomes the DataContext, it watches that model's
 * ServerSync and, when ServerShutDown becomes true, starts the view model's delayed close
 * sequence.
 */
using SpeakCtrlRpc.Models;
using SpeakCtrlRpc.ViewModels;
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
            // ServerShutDown が true になったら、このウィンドウを渡して終了処理を開始する
            DataContextChanged += (o, e) =>
            {
                if (e.NewValue is MainWindowViewModel vm)
                {
                    vm.ServerSync.PropertyChanged += (s, a) =>
                    {
                        if (a.PropertyName == nameof(IServerSync.ServerShutDown) && vm.ServerSync.ServerShutDown)
                            vm.WindowCloseStart.Execute(this);
                    };
                }
            };
        }
        /// <summary>
        /// The explicit ICloseable implementation lets WindowCloseStart close this window through
        /// the normal Window.Close.
        /// </summary>
        void ICloseable.Close() => base.Close();
    }
}
