using System.ComponentModel;

namespace TMApp.Models {
  /// <summary>
  /// SpeakCtrlWPF が表すゲーム情報
  /// </summary>
  public interface IGameResultSync {
    IGameResult GameResult { get; set; }
    GameStatus Status { get; set; }
    /// <summary>
    /// 審判者を自動的に選ぶ
    /// </summary>
    bool AutoSetReferee { get; set; }

    /// <summary>
    /// Declared directly, not through INotifyPropertyChanged inheritance.
    /// </summary>
    event PropertyChangedEventHandler PropertyChanged;
  }
}
