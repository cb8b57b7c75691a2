/*
 * Control whose only state is a bindable GameType value.
 */
using System.Windows;
using System.Windows.Controls;
using TMApp.Models;

namespace TMApp.Views.Control {
  /// <summary>
  /// UcMatchProgressCardFormatItem.xaml の相互作用ロジック
  /// </summary>
  public partial class UcMatchProgressCardFormatItem : UserControl {
    /// <summary>
    /// The registered name "GameType" must match the CLR property below for bindings to resolve,
    /// and instances where nothing is set report GetGameType.Yotei.
    /// </summary>
    public static readonly DependencyProperty GameTypeProperty = DependencyProperty.Register("GameType", typeof(GetGameType), typeof(UcMatchProgressCardFormatItem),
      new PropertyMetadata(GetGameType.Yotei));

    public GetGameType GameType {
      get { return (GetGameType)GetValue(GameTypeProperty); }
      set { SetValue(GameTypeProperty, value); }
    }

    public UcMatchProgressCardFormatItem() {
      this.InitializeComponent();
    }
  }
}
