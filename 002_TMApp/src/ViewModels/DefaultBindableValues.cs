using TMApp.Models;

namespace TMApp.ViewModels {
  public enum InputModeType {
    Update, // 更新
    Delete, // 削除
  }

  public enum DisplayModeType {
    New,   // 新規
    Update   // 更新
  }

  /// <summary>
  /// Torikeshi reverses an entered result.
  /// </summary>
  public enum GameResultMethodType {
    Update,   // 更新
    Torikeshi // 取り消し
  }
}
