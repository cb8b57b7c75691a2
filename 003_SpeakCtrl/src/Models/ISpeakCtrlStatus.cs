using System.ComponentModel;
using System.Threading.Tasks;

namespace SpeakCtrl.Models
{
    /// <summary>
    /// 呼び出し一覧の一行（一つの発声とその再生状態）を表します。
    /// </summary>
    public interface ISpeakCtrlStatus : INotifyPropertyChanged
    {
        /// <summary>
        /// 発声タイプ
        /// </summary>
        SpeakType SpeakType { get; set; }

        /// <summary>
        /// ゲーム回数(ゲーム開始音声の場合に必要)
        /// </summary>
        int GameNo { get; set; }

        /// <summary>
        /// ワーディングを取得または設定します。
        /// </summary>
        string Wording { get; set; }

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

        /// <summary>
        /// 発声ステータスを取得または設定します。
        /// </summary>
        SpeakStatusType SpeakStatus { get; set; }

        /// <summary>
        /// VOICEVOXの話者を読み込み、再生終了の通知を受け取れるようにします。
        /// </summary>
        Task InitializeAsync();

        /// <summary>
        /// 発声処理を実施します。
        /// </summary>
        void RunSpeak();
    }
}
