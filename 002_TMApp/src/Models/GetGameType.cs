namespace TMApp.Models {
  /// <summary>
  /// All is 99, set apart from the 0 to 2 stages, to select every game of the day.
  /// </summary>
  public enum GetGameType {
    /// <summary>
    /// 予定
    /// </summary>
    Yotei = 0,
    /// <summary>
    /// 実行中
    /// </summary>
    Running = 1,
    /// <summary>
    /// 終了
    /// </summary>
    End = 2,
    /// <summary>
    /// 当日分全て
    /// </summary>
    All = 99,
  }
}
