/*
 * Player relocation dialog content; construction just loads the XAML, and nothing else runs here.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Views.Dialogs {
  /// <summary>
  /// UcPlayerReLocation.xaml の相互作用ロジック
  /// </summary>
  public partial class UcPlayerReLocation : UserControl {
    public UcPlayerReLocation() {
      this.InitializeComponent();
    }
  }
}
