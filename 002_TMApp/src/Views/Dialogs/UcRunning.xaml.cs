/*
 * Dialog content with no logic beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Views.Dialogs {
  public partial class UcRunning : UserControl {
    public UcRunning() {
      this.InitializeComponent();
    }
  }
}
