/*
 * License dialog content; the constructor only loads its XAML, and there is no further logic here.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Views.Dialogs {
  /// <summary>
  /// UcLicense.xaml の相互作用ロジック
  /// </summary>
  public partial class UcLicense : UserControl {
    public UcLicense() {
      this.InitializeComponent();
    }
  }
}
