/*
 * Detail dialog content for a result card format item; it only loads its XAML when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Views.Dialogs {
  /// <summary>
  /// UcResultCardFormatItemDetail.xaml の相互作用ロジック
  /// </summary>
  public partial class UcResultCardFormatItemDetail : UserControl {
    public UcResultCardFormatItemDetail() {
      this.InitializeComponent();
    }
  }
}
