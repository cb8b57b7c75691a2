namespace SpeakCtrl.Models
{
    /// <summary>
    /// 一つの発声（待機中またはゲーム開始）の文章と音声を表します。
    /// </summary>
    public interface ISpeakCtrlSetting
    {
        /// <summary>
        /// 発声文章を取得または設定します。
        /// </summary>
        string TextFormat { get; set; }

        /// <summary>
        /// 音声タイプ（Windows or VOICEVOX）
        /// </summary>
        VoiceType VoiceType { get; set; }

        /// <summary>
        /// 音声タイプがVOICEVOXの場合、選択しているキャラクターを表す値を取得または設定します。
        /// </summary>
        int VoiceVoxSpeakerIdx { get; set; }

        /// <summary>
        /// 音声スタイルを表す値を取得または設定します。
        /// </summary>
        int VoiceVoxSpeakerStyleIdx { get; set; }
    }
}
