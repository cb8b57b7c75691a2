/*
 * Dialog content for automatic player position selection; the constructor only loads the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Views.Dialogs {
  /// <summary>
  /// UcPlayerAutoPositionSelect.xaml の相互作用ロジック
  /// </summary>
  public partial class UcPlayerAutoPositionSelect : UserControl {
    public UcPlayerAutoPositionSelect() {
      this.InitializeComponent();
    }
  }
}
