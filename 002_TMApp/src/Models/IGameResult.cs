using System.Collections.ObjectModel;
using Prism.Mvvm;

namespace TMApp.Models {
  /// <summary>
  /// One match of a kumi between Box1 and Box2. Each Action may be null, since GetGameResult
  /// defaults every command to null.
  /// </summary>
  public interface IGameResult {
    string Bracket { get; set; }
    string EndDateTime { get; set; }
    int GameNo { get; set; }
    int GameNoDisp { get; set; }
    ObservableCollection<IGameResultDtl> GameResultDtls { get; }
    int Kumi { get; set; }
    string RefereeName { get; set; }
    string RefereeHomeName { get; set; }
    /// <summary>
    /// Getter Only
    /// </summary>
    string DispRefereeName { get; }
    /// <summary>
    /// Start and end times are strings, so parse before comparing or sorting them.
    /// </summary>
    string StartDateTime { get; set; }
    GameStatus Status { get; set; }
    string TableNo { get; set; }
    bool StandbyCall { get; set; }
    bool ClassVisibility { get; set; }
    int? Point1Monitoring { get; set; }
    int? Point2Monitoring { get; set; }
    int Box1 { get; set; }
    int Box2 { get; set; }
    /// <summary>
    /// Nullable, so an unentered score stays distinct from 0.
    /// </summary>
    int? Box1Point { get; set; }
    int? Box2Point { get; set; }
    int WinPoint { get; set; }
    /// <summary>
    /// Prism ErrorsContainer keyed by property name; HasErrors reflects whether it holds any.
    /// </summary>
    ErrorsContainer<string> Errors { get; }
    bool HasErrors { get; }
    /// <summary>
    /// Getter Only
    /// </summary>
    bool PointEnabled { get; }
    /// <summary>
    ///  Getter Only
    /// </summary>
    bool PointReadOnly { get; }
    IGameResult DeepCloneResult();
    void ValidateProperties();

    #region Action

    /// <summary>
    /// 印刷アクション
    /// </summary>
    System.Action PrintAction { get; set; }

    /// <summary>
    /// ゲームスタート時のアクション
    /// </summary>
    System.Action GameStartAction { get; set; }

    /// <summary>
    /// ゲームストップ時のアクション
    /// </summary>
    System.Action GameStopAction { get; set; }

    /// <summary>
    /// ゲーム終了時のアクション
    /// </summary>
    System.Action GameEndAction { get; set; }

    /// <summary>
    /// ボタンからの取消操作時のアクション
    /// </summary>
    System.Action GameTorikeshiAction { get; set; }

    /// <summary>
    /// 自動読み上げアクション
    /// </summary>
    System.Action AutoSpeakAction { get; set; }

    /// <summary>
    /// 棄権設定アクション
    /// </summary>
    System.Action<int> PlayerKikenAction { get; set; }

    /// <summary>
    /// 審判設定アクション
    /// </summary>
    System.Action RefreeSelectAction { get; set; }
    #endregion Action

  }

  /// <summary>
  /// One side of a match, pairing the box with its player; Point is nullable so an unentered score
  /// differs from 0.
  /// </summary>
  public interface IGameResultDtl {
    IBoxData BoxData { get; set; }
    IPlayerData PlayerData { get; set; }
    int? Point { get; set; }
    /// <summary>
    /// Getter Only
    /// </summary>
    string PlayerNameKanji { get; }
    /// <summary>
    /// Getter Only
    /// </summary>
    string PlayerNameKana { get; }
    /// <summary>
    /// Getter Only
    /// </summary>
    string HomeNameString { get; }
    /// <summary>
    /// Getter Only
    /// </summary>
    string PlayerLankVsCard { get; }
    bool HasErrors { get; }
    ErrorsContainer<string> Errors { get; }
  }
}
