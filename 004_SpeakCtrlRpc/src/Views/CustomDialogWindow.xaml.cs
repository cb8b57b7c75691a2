/*
 * Hosts Prism dialogs in a window that the user can drag by pressing the left mouse button
 * anywhere on it.
 */
using System.Windows;
using Prism.Dialogs;

namespace SpeakCtrlRpc.Views
{
    public partial class CustomDialogWindow : Window, IDialogWindow
    {
        public CustomDialogWindow()
        {
            InitializeComponent();
            MouseLeftButtonDown += (o, e) => DragMove();
        }

        //IDialogWindowの必須ポロパティ
        public IDialogResult Result { get; set; }
    }
}
