using System.ComponentModel;

namespace TMApp.Models {
  /// <summary>
  /// 循環参照となるため View から直接は使わない
  /// </summary>
  public interface IAppStatus {
    /// <summary>
    /// アプリケーションタイトルに付加
    /// </summary>
    public string AppName { get; set; }

    /// <summary>
    /// 読み込んだデータソースファイルパス (可能なら UNC Path)
    /// </summary>
    public string DataSource { get; set; }

    /// <summary>
    /// ゲーム開始中かどうか (ほぼ ToBeContinued で利用)
    /// </summary>
    public int GameStart { get; set; }

    /// <summary>
    /// 設定画面を表示したかどうか (ほぼ ToBeContinued で利用)
    /// </summary>
    public int Settings { get; set; }

    /// <summary>
    /// A4紙へはみ出すか調べるために使用した
    /// </summary>
    public bool PrintPreview { get; set; }

    /// <summary>
    /// 対戦終了後の分かる場所で審判者を自動設定
    /// </summary>
    public bool AutoSetReferee { get; set; }

    /// <summary>
    /// 選手圧下時の動作
    /// </summary>
    public ActionControl PlayerSelectAction { get; set; }

    /// <summary>
    /// 選手全削除ボタン圧下時の動作
    /// </summary>
    public ActionControl PlayerAllDeleteAction { get; set; }

    /// <summary>
    /// 選手自動配置ボタン圧下時の動作
    /// </summary>
    public ActionControl PlayerAutoPositionAction { get; set; }

    /// <summary>
    /// 選手配置再クリアボタン圧下時の動作
    /// </summary>
    public ActionControl PlayerPositionAllClearAction { get; set; }

    /// <summary>
    /// 選手配置再設定ボタン圧下時の動作
    /// </summary>
    public ActionControl PlayerReLocationAction { get; set; }

    /// <summary>
    /// Declared directly instead of inheriting INotifyPropertyChanged, so an IAppStatus reference
    /// is not an INotifyPropertyChanged. Listeners subscribe here to react to changes such as
    /// AutoSetReferee or the player button actions.
    /// </summary>
    event PropertyChangedEventHandler PropertyChanged;
  }
}
