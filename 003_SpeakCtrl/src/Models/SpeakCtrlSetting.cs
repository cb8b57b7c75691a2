namespace SpeakCtrl.Models
{
    /// <summary>
    /// SpeakCtrlSetting クラスで使用し、棒読みちゃん制御の設定を保持します。
    /// </summary>
    public class SpeakCtrlSetting : ISpeakCtrlSetting
    {
        /// <summary>
        /// 発声文章を取得または設定します。
        /// </summary>
        public string TextFormat { get; set; }

        /// <summary>
        /// 音声タイプ（Voicetext or VOICEVOX）
        /// </summary>
        public VoiceType VoiceType { get; set; }

        /// <summary>
        /// 音声タイプがVOICEVOXの場合、選択しているキャラクターを表す値を取得または設定します。
        /// </summary>
        public int VoiceVoxSpeakerIdx { get; set; }

        /// <summary>
        /// 音声スタイルを表す値を取得または設定します。
        /// </summary>
        public int VoiceVoxSpeakerStyleIdx { get; set; }

        /// <summary>
        /// インスタンスのクローン（新しいインスタンスとしてコピー）する。
        /// </summary>
        public SpeakCtrlSetting Clone()
        {
            return (SpeakCtrlSetting)MemberwiseClone();
        }
    }
}
