/*
 * Dialog content with no code-behind logic beyond loading its XAML in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Views.Dialogs {
  /// <summary>
  /// UcInfo.xaml の相互作用ロジック
  /// </summary>
  public partial class UcInfo : UserControl {
    public UcInfo() {
      this.InitializeComponent();
    }
  }
}
