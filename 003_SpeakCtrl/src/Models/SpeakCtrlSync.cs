/*
 * Shared hand-off object between the side that enters names and the status dialog. The sender
 * fills GameNo, SpeakType, Wording, Item and the voice settings, then sets Flag to true. The
 * dialog's view model reacts to PropertyChanged, queues an announcement and resets Flag. Only Flag
 * raises change notifications, so changing the other properties on their own triggers nothing.
 * IsOpenDialog is cleared when the dialog closes.
 */
using Prism.Mvvm;
using Unity;

namespace SpeakCtrl.Models
{
    /// <summary>
    /// SpeakCtrlSync クラスで使用し、コーリングの情報を同期したデータを保持します。
    /// </summary>
    public class SpeakCtrlSync : BindableBase, ISpeakCtrlSync
    {
        /// <summary>
        /// コーリングの最新情報を取得または設定します。
        /// </summary>
        [Dependency]
        public ISpeakCtrlItem SpeakCtrlItem { get; set; }

        /// <summary>
        /// クラスの変数の初期化を行います。
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            // Item and SpeakCtrlItem refer to the same injected object, so edits made through
            // either one are seen by ChangeWording.
            Item = SpeakCtrlItem;
        }

        /// <summary>
        /// SpeakCtrlSync クラスで使用し、コーリングの情報を同期したデータを保持します。
        /// </summary>
        public SpeakCtrlSync()
        {
        }

        /// <summary>
        /// ゲーム回数(ゲーム開始音声の場合に必要)
        /// </summary>
        public int GameNo { get; set; }

        /// <summary>
        /// 発声タイプ
        /// </summary>
        public SpeakType SpeakType { get; set; }

        /// <summary>
        /// ワーディングを取得または設定します。
        /// </summary>
        public string Wording { get; set; }

        /// <summary>
        /// 入力エリアの値格納クラスを取得または設定します。
        /// </summary>
        public ISpeakCtrlItem Item { get; set; }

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
        /// 棒読みちゃんの登録などを実施するダイアログのOpenフラグ
        /// </summary>
        public bool IsOpenDialog { get; set; }

        /// <summary>
        /// 同期情報を更新するフラグを取得または設定します。
        /// </summary>
        private bool flag;
        public bool Flag
        {
            get { return this.flag; }
            // SetProperty raises PropertyChanged only when the value actually changes. Setting
            // true while Flag is already true queues nothing.
            set { SetProperty(ref flag, value); }
        }
    }
}
