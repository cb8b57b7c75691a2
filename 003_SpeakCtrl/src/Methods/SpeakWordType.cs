namespace SpeakCtrl.Methods
{
    /// <summary>
    /// パターンから取り出す発声の種類
    /// </summary>
    public enum SpeakWordType
    {
        /// <summary>
        /// 待機中の呼び出し
        /// </summary>
        StandBy,

        /// <summary>
        /// ゲーム開始
        /// </summary>
        GameStart,
    }
}
