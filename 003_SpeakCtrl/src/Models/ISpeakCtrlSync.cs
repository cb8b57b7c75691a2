using System.ComponentModel;

namespace SpeakCtrl.Models
{
    /// <summary>
    /// 発声の依頼を呼び出し一覧へ渡す共有の受け渡し口を表します。Flag を立てると一覧が依頼を取り込みます。
    /// </summary>
    public interface ISpeakCtrlSync : INotifyPropertyChanged
    {
        /// <summary>
        /// ゲーム回数(ゲーム開始音声の場合に必要)
        /// </summary>
        int GameNo { get; set; }

        /// <summary>
        /// 発声タイプ
        /// </summary>
        SpeakType SpeakType { get; set; }

        /// <summary>
        /// ワーディングを取得または設定します。
        /// </summary>
        string Wording { get; set; }

        /// <summary>
        /// 入力エリアの値格納クラスを取得または設定します。
        /// </summary>
        ISpeakCtrlItem Item { get; set; }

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
        /// 呼び出し一覧ダイアログのOpenフラグ
        /// </summary>
        bool IsOpenDialog { get; set; }

        /// <summary>
        /// 同期情報を更新するフラグを取得または設定します。
        /// </summary>
        bool Flag { get; set; }
    }
}
