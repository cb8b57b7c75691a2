/*
 * Window that Prism's dialog service can host. Each IDialogWindow member is implemented explicitly
 * and forwards straight to the matching WPF Window member. A left mouse press anywhere on the
 * window starts a drag.
 */
using Prism.Dialogs;
using System.Windows;

namespace TMApp.Views.Dialogs
{
    public partial class CustomDialogWindow : Window, IDialogWindow
    {
        public CustomDialogWindow()
        {
            InitializeComponent();
            // DragMove runs on every left press, so the window can be moved by dragging its body,
            // not only a title bar.
            this.MouseLeftButtonDown += (o, e) => { DragMove(); };
        }

        /// <summary>
        /// Nothing in this class assigns Result, so it stays null until the dialog host or caller
        /// sets it.
        /// </summary>
        public IDialogResult Result { get; set; }

        #region IDialogWindow explicit impl
        object IDialogWindow.Content { get => this.Content; set => this.Content = value; }
        void IDialogWindow.Close() => this.Close();
        Window IDialogWindow.Owner { get => this.Owner; set => this.Owner = value; }
        void IDialogWindow.Show() => this.Show();
        bool? IDialogWindow.ShowDialog() => this.ShowDialog();
        event RoutedEventHandler IDialogWindow.Loaded
        {
            add { this.Loaded += value; }
            remove { this.Loaded -= value; }
        }
        event System.EventHandler IDialogWindow.Closed
        {
            add { this.Closed += value; }
            remove { this.Closed -= value; }
        }
        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing
        {
            add { this.Closing += value; }
            remove { this.Closing -= value; }
        }
        object IDialogWindow.DataContext { get => this.DataContext; set => this.DataContext = value; }
        Style IDialogWindow.Style { get => this.Style; set => this.Style = value; }
        #endregion
    }
}
