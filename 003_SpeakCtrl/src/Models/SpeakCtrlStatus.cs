/*
 * Holds one queued announcement and its playback state. The constructor receives the services.
 * InitializeAsync loads the speaker list once and subscribes PlaybackCompleted on both players.
 * RunSpeak sets Run and voices Wording through SpeechPlayer or VoicevoxService; when a player
 * finishes, PlaybackCompleted moves Run to End on the UI thread, where the view model's loop sees
 * it. The SpeakStatus setter drives the two button-visibility flags, and the three commands
 * re-check whether they can run each time SpeakStatus changes.
 */
using log4net;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using VoiceVoxLibrary;

namespace SpeakCtrl.Models
{
    /// <summary>
    /// SpeakCtrlStatus クラスで使用し、棒読みちゃん制御の動作情報を保持します。
    /// </summary>
    [SupportedOSPlatform("windows")]
    public partial class SpeakCtrlStatus : BindableBase, ISpeakCtrlStatus
    {
        #region インスタンス変数=======
        /// <summary>
        /// VoiceVoxのキャラクターリスト
        /// </summary>
        private List<IVoiceVoxSpeakerInfo> VoiceSpeakers;
        #endregion ==========================================================================================================

        #region プロパティ==================
        /// <summary>
        /// 発声タイプ
        /// </summary>
        public SpeakType SpeakType { get; set; }

        /// <summary>
        /// ゲーム回数(ゲーム開始音声の場合に必要)
        /// </summary>
        public int GameNo { get; set; }

        /// <summary>
        /// ワーディングを取得または設定します。
        /// </summary>
        public string Wording { get; set; }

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
        /// 音声のステータスを表す値を取得または設定します。
        /// </summary>
        private SpeakStatusType speakStatus;

        /// <summary>
        /// 棒読みちゃんのストップボタンを表示するかどうかを取得または設定します。
        /// </summary>
        private bool stopBtnVisibility;

        /// <summary>
        /// 棒読みちゃんのスタートボタンを表示するかどうかを取得または設定します。
        /// </summary>
        private bool runBtnVisibility;
        #endregion ======================================================================================================================

        /// <summary>
        /// ログ用
        /// </summary>
        public ILog Log { get; set; }

        /// <summary>
        /// ダイアログインターフェース
        /// </summary>
        public IDialogService DialogService { get; set; }

        /// <summary>
        /// 棒読みちゃんプレイヤー
        /// </summary>
        public ISpeechPlayer SpeechPlayer { get; set; }

        /// <summary>
        /// ボイスボックスエンジン用のサービスクラス
        /// </summary>
        public IVoicevoxEngineService VoicevoxEngineService { get; set; }

        /// <summary>
        /// ボイスボックス用のサービスクラス
        /// </summary>
        public IVoicevoxService VoicevoxService { get; set; }

        /// <summary>
        /// SpeakCtrlSettings クラスで使用し、棒読みちゃん制御の動作情報を保持します。
        /// </summary>
        public SpeakCtrlStatus(ILog log, IDialogService dialogService, ISpeechPlayer speechPlayer, IVoicevoxEngineService engine, IVoicevoxService voicevox)
        {
            // 依存性プロパティのDIプロパティでは呼び出せない（上手くいかない）ので、
            // インスタンス化する際に、引数指定して初期化。
            Log = log;
            DialogService = dialogService;
            SpeechPlayer = speechPlayer;
            VoicevoxEngineService = engine;
            VoicevoxService = voicevox;

            // The list starts empty, so RunSpeak takes the Voicetext path until InitializeAsync
            // has filled it.
            VoiceSpeakers = new List<IVoiceVoxSpeakerInfo>();
        }

        /// <summary>
        /// ビューモデルを開始する際の初期化を行うメソッド
        /// </summary>
        public async Task InitializeAsync()
        {
            // ボイスボックス用の最新データをVOICEVOXからINetで取ってくる。
            _ = await SetVoiceSpeakers();

            // 再生終了イベントを重複しないように登録し直す。
            SpeechPlayer.PlaybackCompleted -= PlaybackCompleted;
            // Removing each handler before adding it leaves one subscription per player even if
            // InitializeAsync runs more than once. Both players call the same handler.
            SpeechPlayer.PlaybackCompleted += PlaybackCompleted;
            VoicevoxService.PlaybackCompleted -= PlaybackCompleted;
            VoicevoxService.PlaybackCompleted += PlaybackCompleted;
        }

        /// <summary>
        /// 棒読みちゃんが終了した場合の処理
        /// </summary>
        private void PlaybackCompleted()
        {
            // Completion can be raised off the UI thread. Invoke moves the status change onto it,
            // where bindings and command re-evaluation happen.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Only Run moves to End. A completion that arrives while the entry is Wait, Stop
                // or End changes nothing. Example: if the status was already set to Stop, a later
                // completion leaves it at Stop.
                if (SpeakStatus == SpeakStatusType.Run)
                {
                    SpeakStatus = SpeakStatusType.End;
                }
            });
        }

        /// <summary>
        /// 発声ステータスを取得または設定します。
        /// </summary>
        public SpeakStatusType SpeakStatus
        {
            get
            {
                return this.speakStatus;
            }

            set
            {
                // SetProperty notifies listeners first, and the switch then runs on every
                // assignment. Visibility is therefore reset even when the status value did not
                // change.
                SetProperty(ref speakStatus, value);

                // 値の格納後にステータスが実施中の場合、
                switch (value)
                {
                    // While speaking, only the stop button is shown.
                    case SpeakStatusType.Run:
                        // 実施中のステータスの場合、コントロール状態を変更。
                        StopBtnVisibility = true;
                        RunBtnVisibility = false;
                        break;
                    // When stopped, only the run button is shown, which matches
                    // CanExecuteSpeakRunCommand.
                    case SpeakStatusType.Stop:
                        // 停止の場合、開始中のコントロールを表示する。
                        StopBtnVisibility = false;
                        RunBtnVisibility = true;
                        break;
                    // Wait and End, and any other value, hide both buttons.
                    default:
                        // まだ待機中、終了の場合は、双方共に非表示。
                        StopBtnVisibility = false;
                        RunBtnVisibility = false;
                        break;
                }
            }
        }

        /// <summary>
        /// 棒読みちゃんのストップボタンを表示するかどうかを取得または設定します。
        /// </summary>
        public bool StopBtnVisibility
        {
            get { return this.stopBtnVisibility; }
            set { SetProperty(ref this.stopBtnVisibility, value); }
        }

        /// <summary>
        /// 棒読みちゃんのスタートボタンを表示するかどうかを取得または設定します。
        /// </summary>
        public bool RunBtnVisibility
        {
            get { return this.runBtnVisibility; }
            set { SetProperty(ref this.runBtnVisibility, value); }
        }

        /// <summary>
        /// VOICEVOXの音声リストを更新する
        /// </summary>
        /// <returns></returns>
        private async Task<bool> SetVoiceSpeakers()
        {
            try
            {
                // ボイスボックスのキャラクター一覧の最新情報を取得する。
                if (VoiceSpeakers.Count == 0)
                {
                    // The list is fetched only while it is empty, so once loaded it is never
                    // fetched again for this instance. Cast throws if an element does not
                    // implement IVoiceVoxSpeakerInfo, and the catch below handles that.
                    VoiceSpeakers = (await VoicevoxEngineService.GetSpeakersAsync()).Cast<IVoiceVoxSpeakerInfo>().ToList();
                }
                return true;
            }
            catch (Exception ex)
            {
                // On failure the error is logged, a message dialog is shown and false is returned.
                // The speaker list stays empty, so RunSpeak falls back to Voicetext.
                // InitializeAsync discards the result.
                Log.Error(ex);

                // 終了確認ダイアログの表示処理
                IDialogParameters dialogParam = new DialogParameters
                {
                    { "Text", "VOICEVOX ENGINEへのアクセスに失敗しました。\r\nVOICEVOXは使用できません。" },
                    { "Title", "" },
                    { "IconType", 3 },
                    { "ButtonType", (int)DialogButtonType.Ok },
                };
                // With no DialogService, no dialog is shown, but the method still returns false.
                DialogService?.ShowDialog("UcMessage", dialogParam, (ret) => { });

                return false;
            }
        }

        /// <summary>
        /// 棒読みちゃんで発声処理を実施
        /// </summary>
        public async void RunSpeak()
        {
            // 棒読みちゃんのステータスを実行中に変更します。
            SpeakStatus = SpeakStatusType.Run;

            // Voicetextの場合
            if (VoiceSpeakers.Count == 0 || VoiceType == VoiceType.Windows)
            {
                // Voicetextの発声処理
                await SpeechPlayer.PlayAsync(Wording, "+10%", "+10%");
            }
            else
            {
                // Both indexes must be within range of the loaded list and of that speaker's
                // styles. Example: speaker index 2 and style index 0 pick the first style of the
                // third speaker, and that style's id is passed to the player.
                var speakerStyle = VoiceSpeakers[VoiceVoxSpeakerIdx].styles[VoiceVoxSpeakerStyleIdx];

                // VOICEVOXの発声処理
                await VoicevoxService.PlayAsync(Wording, speakerStyle.id);
            }

        }

        #region "コマンド"========
        /// <summary>
        /// 発声ストップボタン
        /// </summary>
        private DelegateCommand speakStopCommand;
        /// <summary>
        /// 発声ストップコマンド符号
        /// </summary>
        public DelegateCommand SpeakStopCommand
        {
            // Created on first use. ObservesProperty re-checks CanExecute whenever SpeakStatus
            // raises PropertyChanged.
            get
            {
                // クリックの実行使用可否設定
                return this.speakStopCommand ?? (this.speakStopCommand = new DelegateCommand(ExecuteSpeakStopCommand, CanExecuteSpeakStopCommand)
                    .ObservesProperty(() => SpeakStatus));  // CanExecuteSpeakStopCommandの中の処理のトリガーにするプロパティを登録。プロパティが変わったら再描画される。
            }
        }

        /// <summary>
        /// お喋りの停止処理
        /// </summary>
        private void ExecuteSpeakStopCommand()
        {
            StopSpeak();
        }
        /// <summary>
        /// 発声ストップのボタンの実施可否
        /// </summary>
        private bool CanExecuteSpeakStopCommand()
        {
            // お喋り中かどうか判定
            if (SpeakStatus == SpeakStatusType.Run)
            {
                // Stopping is allowed only while speech is running.
                return true;
            }
            return false;
        }

        /// <summary>
        /// 発声開始ボタン
        /// </summary>
        private DelegateCommand speakRunCommand;
        /// <summary>
        /// 発声開始コマンド符号
        /// </summary>
        public DelegateCommand SpeakRunCommand
        {
            get
            {
                // クリックの実行使用可否設定
                return this.speakRunCommand ?? (this.speakRunCommand = new DelegateCommand(ExecuteSpeakRunCommand, CanExecuteSpeakRunCommand)
                    .ObservesProperty(() => SpeakStatus));  // CanExecuteSpeakRunCommandの中の処理のトリガーにするプロパティを登録。プロパティが変わったら再描画される。
            }
        }

        /// <summary>
        /// お喋りの開始処理
        /// </summary>
        private void ExecuteSpeakRunCommand()
        {
            // Runs RunSpeak again, which sets Run and voices the whole Wording from the start.
            RunSpeak();
        }
        /// <summary>
        /// 発声ランのボタンの実施可否
        /// </summary>
        private bool CanExecuteSpeakRunCommand()
        {
            // Restarting is allowed only from Stop. Wait entries are started by the view model's
            // loop instead.
            return SpeakStatus == SpeakStatusType.Stop;
        }

        /// <summary>
        /// 発声キャンセルボタン
        /// </summary>
        private DelegateCommand speakCancelCommand;
        /// <summary>
        /// 発声キャンセルコマンド符号
        /// </summary>
        public DelegateCommand SpeakCancelCommand
        {
            get
            {
                // クリックの実行使用可否設定
                // CanExecuteSpeakCancelCommandの中の処理のトリガーにするプロパティを登録。プロパティが変わったら再描画される。
                return this.speakCancelCommand ??
                    (this.speakCancelCommand = new DelegateCommand(ExecuteSpeakCancelCommand, CanExecuteSpeakCancelCommand)
                    .ObservesProperty(() => SpeakStatus));
            }
        }

        /// <summary>
        /// 発声キャンセルの処理
        /// </summary>
        private void ExecuteSpeakCancelCommand()
        {
            // 発声処理のステータスを終了に更新
            SpeakStatus = SpeakStatusType.End;
        }
        /// <summary>
        /// 発声キャンセルの実施可否
        /// </summary>
        private bool CanExecuteSpeakCancelCommand()
        {
            // お喋り中かどうか
            if (SpeakStatus == SpeakStatusType.Run)
            {
                // Cancel is allowed in Wait and Stop and refused in Run and End. Cancelling sets
                // End, which lets the loop drop the entry when it is at the head, or the selection
                // handler drop it when it is selected.
                return false;
            }

            // 終了済みかどうか
            if (SpeakStatus == SpeakStatusType.End)
            {
                return false;
            }

            return true;
        }
        #endregion ===============
    }
}
