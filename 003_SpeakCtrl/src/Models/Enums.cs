namespace SpeakCtrl.Models
{
    /// <summary>
    /// 発声タイプ
    /// </summary>
    public enum SpeakType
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

    /// <summary>
    /// 音声タイプ
    /// </summary>
    public enum VoiceType
    {
        /// <summary>
        /// Windowsの音声
        /// </summary>
        Windows,

        /// <summary>
        /// VOICEVOX
        /// </summary>
        VoiceVox,
    }

    /// <summary>
    /// 発声ステータス
    /// </summary>
    public enum SpeakStatusType
    {
        /// <summary>
        /// まだ発声の指示をしていない
        /// </summary>
        Wait,

        /// <summary>
        /// 発声中
        /// </summary>
        Run,

        /// <summary>
        /// 停止
        /// </summary>
        Stop,

        /// <summary>
        /// 終了
        /// </summary>
        End,
    }

    /// <summary>
    /// メッセージダイアログのボタン（TM-APPのMsgButtonTypeと同じ値）
    /// </summary>
    public enum DialogButtonType
    {
        Ok,
        OkCancel,
        YesNoCancel,
        YesNo,
    }
}
