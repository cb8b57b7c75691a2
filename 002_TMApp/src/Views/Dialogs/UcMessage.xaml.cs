/*
 * Message dialog content whose code-behind does nothing but load its XAML on construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace TMApp.Views.Dialogs {
  /// <summary>
  /// UcMessage.xaml の相互作用ロジック
  /// </summary>
  public partial class UcMessage : UserControl {
    public UcMessage() {
      this.InitializeComponent();
    }
  }
}
