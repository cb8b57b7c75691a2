namespace TMApp.Models {
  /// <summary>
  /// One bracket box, addressed by Kumi and BoxNo; RowNum, MaxRowNum and MoveRowNum tie it to
  /// database rows and its moves within a block.
  /// </summary>
  public interface IBoxData {
    int BoxNo { get; set; }
    string HomeName { get; set; }
    string HomeNameKana { get; set; }
    int Kumi { get; set; }
    /// <summary>
    /// 戦略の空欄具合
    /// </summary>
    FreeSpace FreeSpace { get; set; }
    /// <summary>
    /// 選手表示クラスで不使用の場合は空
    /// </summary>
    string PlayerClass { get; set; }
    /// <summary>
    /// PlayerName and PlayerKanaName sit beside HomeName, so a box shows both player and home.
    /// </summary>
    string PlayerName { get; set; }
    /// <summary>
    /// カナ氏名
    /// </summary>
    string PlayerKanaName { get; set; }
    /// <summary>
    /// 作成順
    /// </summary>
    int PlayerNo { get; set; }
    /// <summary>
    /// 勝敗相手flgが入る
    /// </summary>
    Result Result { get; set; }
    /// <summary>
    /// 棄権用
    /// </summary>
    KikenFlag KikenFlag { get; set; }
    /// <summary>
    /// ボックスの設定ミスチェックのために使用
    /// </summary>
    bool FreeSpaceOrKiken { get; }
    /// <summary>
    /// 勝ブロック遷移先Box番号
    /// </summary>
    int NextWinBoxNo { get; set; }
    /// <summary>
    /// 敗ブロック遷移先Box番号
    /// </summary>
    int NextLoseBoxNo { get; set; }
    /// <summary>
    /// 勝ブロック遷移先ゲーム番号
    /// </summary>
    int NextWinGameNo { get; set; }
    /// <summary>
    /// 敗ブロック遷移先ゲーム番号
    /// </summary>
    int NextLoseGameNo { get; set; }
    /// <summary>
    /// データベースで使用する行番号
    /// </summary>
    int RowNum { get; set; }
    /// <summary>
    /// 属している同一ブロック内の最大のデータベース行番号
    /// </summary>
    int MaxRowNum { get; set; }
    /// <summary>
    /// ブロック内で動かした場合の移動後のデータベース行番号
    /// </summary>
    int? MoveRowNum { get; set; }
    bool HasErrors { get; }
  }
}
