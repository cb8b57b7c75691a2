namespace TMApp.Models {
  /// <summary>
  /// Kumi and KumiOfNumber are nullable while LoseCount and PlayerNo are not, so code must handle a
  /// player without a kumi.
  /// </summary>
  public interface IPlayerData {
    /// <summary>
    /// ホームネーム
    /// </summary>
    string HomeName { set; get; }
    /// <summary>
    /// ホームネームカナ
    /// </summary>
    string HomeNameKana { get; set; }
    /// <summary>
    /// 名前
    /// </summary>
    string KanaMei { get; set; }
    /// <summary>
    /// 姓
    /// </summary>
    string KanaSei { get; set; }
    /// <summary>
    /// 名前
    /// </summary>
    string KanjiMei { get; set; }
    /// <summary>
    /// 姓
    /// </summary>
    string KanjiSei { get; set; }
    /// <summary>
    /// 組
    /// </summary>
    int? Kumi { get; set; }
    /// <summary>
    /// NoOfGame時の組番号
    /// </summary>
    int? KumiOfNumber { get; set; }
    /// <summary>
    /// 負け数 敗ブロック移行に使用
    /// </summary>
    int LoseCount { get; set; }
    /// <summary>
    /// 選手クラス
    /// </summary>
    int PlayerClass { get; set; }
    /// <summary>
    /// テーブルに表示する順に管理し塗り直す
    /// </summary>
    IPlayerLank PlayerLank { get; set; }
    /// <summary>
    /// 選手受付番号
    /// </summary>
    int PlayerNo { get; set; }
    WinFlagType WinFlag { get; set; }
    PlayoffStatus Playoff { get; set; }
    /// <summary>
    /// Read-only; ValidateProperties recomputes it after values change.
    /// </summary>
    bool HasErrors { get; }
    /// <summary>
    /// このフラグが無いと登録した PositionNgKumiData や PlayerData が破棄される
    /// </summary>
    bool BoxSetOK { get; set; }
    /// <summary>
    /// 選手選択状態
    /// </summary>
    bool PlayerSelect { get; set; }
    /// <summary>
    /// 最大組番号
    /// </summary>
    int MaxKumiNumber { get; set; }
    /// <summary>
    /// 自ブロック最大組番号
    /// </summary>
    int MaxKumiOfNumber { get; set; }
    /// <summary>
    /// 選手クラス不使用
    /// </summary>
    UseClassStatus UseClass { get; set; }
    /// <summary>
    /// byをかけてバリデート
    /// </summary>
    void ValidateProperties();
  }
}
