using System.Windows;

namespace TMApp.Models {
  public interface IMessageWindow {
    /// <summary>
    /// 表示するボタン MessageBoxButton
    /// </summary>
    MessageBoxButton Button { get; set; }
    /// <summary>
    /// Uses the standard MessageBox enums, so any value valid for MessageBox.Show fits.
    /// </summary>
    MessageBoxImage Icon { get; set; }
    /// <summary>
    /// 表示する文字列
    /// </summary>
    string MessageString { get; set; }
  }
}
