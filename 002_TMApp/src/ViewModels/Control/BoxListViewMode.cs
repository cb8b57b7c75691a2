/*
 * A two-value mode for the box list control; Update comes first, so it is the default value.
 */
using System.Windows;
using TMApp.Models;

namespace TMApp.ViewModels.Control {
  public enum BoxListViewMode {
    Update,      // 更新画面
    View,      // 表示のみ  
  }
}
