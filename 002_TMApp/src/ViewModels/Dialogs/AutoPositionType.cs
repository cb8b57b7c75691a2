/*
 * Two modes for automatic placement; Individual comes first, so it is the default value.
 */
using TMApp.Models;

namespace TMApp.ViewModels.Dialogs {
  public enum AutoPositionType {
    Individual, // 個人戦
    Home,       // 団体戦
  }
}
