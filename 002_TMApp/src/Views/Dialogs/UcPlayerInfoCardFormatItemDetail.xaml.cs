/*
 * Detail dialog content for a player-info card format item, with no logic beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Views.Dialogs {
  /// <summary>
  /// UcPlayerInfoCardFormatItemDetail.xaml の相互作用ロジック
  /// </summary>
  public partial class UcPlayerInfoCardFormatItemDetail : UserControl {
    public UcPlayerInfoCardFormatItemDetail() {
      this.InitializeComponent();
    }
  }
}
