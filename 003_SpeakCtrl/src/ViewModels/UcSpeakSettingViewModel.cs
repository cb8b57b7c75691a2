/*
 * Backs the speech-settings dialog: it loads named call patterns from the settings file when the
 * dialog opens and shows the selected pattern's start and next-match texts, voice types, and
 * VOICEVOX speaker and style. Every edit is written straight back into that pattern. Adding,
 * renaming and deleting patterns keep the pattern list and the name list paired by index, and the
 * first pattern serves as the template and the source of the default texts. Test playback fills
 * the placeholders from two sample items and waits until the chosen player stops. Saving checks
 * the current pattern's two texts, writes all patterns and closes the dialog with OK.
 */
using log4net;

using NAudio.Wave;

using Prism.Commands;
using Prism.Dialogs;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation.Regions;

using SpeakCtrl.Extentions;
using SpeakCtrl.Methods;
using SpeakCtrl.Models;
using SpeakCtrl.Properties;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection.Metadata;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Unity;

using VoiceVoxLibrary;

namespace SpeakCtrl.ViewModels
{
    /// <summary>
    /// 音声読み上げ設定の View Model クラスです。
    /// </summary>
    [SupportedOSPlatform("windows")]
    [RegionMemberLifetime(KeepAlive = false)]
    public class UcSpeakSettingViewModel : BindableBase, IDialogAware, IDisposable
    {
        /// <summary>
        /// Patterns read from the settings file. Entry i always belongs to PatternNames[i], and
        /// entry 0 is the template for new patterns and the source of the default texts.
        /// </summary>
        private readonly List<ISpeakCtrlSettings> speakCtrlSettings = new();
        private ISpeakCtrlInfo speakInfo;
        /// <summary>
        /// Stays empty unless OnDialogOpened receives an Info parameter, in which case it takes
        /// that object's SettingPath; the same path is used for reading and for saving.
        /// </summary>
        private string settingPath = "";

        /// <summary>
        /// Set in OnDialogOpened so that the first speaker-change run for the start call keeps the
        /// loaded style index instead of resetting it to 0; that run clears it again.
        /// </summary>
        private bool initGameStartFlag;
        /// <summary>
        /// Same role as initGameStartFlag, for the next-match call.
        /// </summary>
        private bool initStandbyFlag;

        /// <summary>
        /// ログを操作するオブジェクトを取得・設定します。
        /// </summary>
        [Dependency]
        public ILog Log { get; set; }

        /// <summary>
        /// コンテナを取得・設定します。
        /// </summary>
        public IContainerProvider Container { get; set; }

        /// <summary>
        /// ダイアログを操作するオブジェクトを取得・設定します。
        /// </summary>
        [Dependency]
        public IDialogService DialogService { get; set; }

        /// <summary>
        /// 読み上げテスト用の項目リストを取得・設定します。
        /// </summary>
        public ObservableCollection<ISpeakCtrlItem> SpeakCtrlItems { get; set; } = new();

        /// <summary>
        /// Filled by Unity property injection before Initialize runs; reads and writes the whole
        /// pattern list.
        /// </summary>
        [Dependency]
        public ISpeakCtrlSettingsMethod SpeakCtrlSettingsMethod { get; set; }

        /// <summary>
        /// Supplies the speaker list and tells OnDialogOpened whether the engine manager is
        /// running.
        /// </summary>
        [Dependency]
        public IVoicevoxEngineService VoicevoxEngineService { get; set; }

        /// <summary>
        /// Plays VOICEVOX test audio and exposes the playback state that SpeakTest polls.
        /// </summary>
        [Dependency]
        public IVoicevoxService VoicevoxService { get; set; }

        /// <summary>
        /// Plays Windows speech for tests and exposes the playback state that SpeakTest polls.
        /// </summary>
        [Dependency]
        public ISpeechPlayer SpeechPlayer { get; set; }

        /// <summary>
        /// Unity calls this after construction and property injection, so Log and the services are
        /// already set. Init is not awaited, so this returns at Init's first await and
        /// IsVoiceVoxAvailable is set once the speaker request finishes.
        /// </summary>
        [InjectionMethod]
        /// <summary>
        /// コンストラクタ注入した型の初期処理
        /// </summary>
        public void Initialize()
        {
            Log.Debug($"Method Call Injection : Initialize Called.");
            Init();
        }

        private ObservableCollection<string> items = new();
        /// <summary>
        /// アイテムのリストを取得・設定します。
        /// </summary>
        public ObservableCollection<string> Items
        {
            get { return items; }
            private set { SetProperty(ref items, value); }
        }

        private ObservableCollection<string> patternNames;
        /// <summary>
        /// パターン名リストを取得設定します。
        /// </summary>
        public ObservableCollection<string> PatternNames
        {
            get => patternNames;
            set => SetProperty(ref patternNames, value);
        }

        /// <summary>
        /// Index into both speakCtrlSettings and PatternNames. Every write-through setter below
        /// uses it, so it must point at the pattern being edited before those setters run.
        /// </summary>
        private int patternSelectIdx;
        /// <summary>
        /// 選択されているパターンのインデックスを取得設定します。
        /// </summary>
        public int PatternSelectIdx
        {
            get => patternSelectIdx;
            set => SetProperty(ref patternSelectIdx, value);
        }

        private string speakGameStart;
        /// <summary>
        /// 試合前開始アナウンステキストを取得設定します。
        /// </summary>
        public string SpeakGameStart
        {
            get => speakGameStart;
            set
            {
                // Write-through: the edit goes into the selected pattern before the view is
                // notified, so switching patterns needs no separate copy-back step. This requires
                // speakCtrlSettings to hold an entry at PatternSelectIdx.
                speakCtrlSettings[PatternSelectIdx].GameStartCall.TextFormat = value;
                SetProperty(ref speakGameStart, value);
            }
        }

        private string speakStandby;
        /// <summary>
        /// 次回試合アナウンステキストを取得設定します。
        /// </summary>
        public string SpeakStandby
        {
            get => speakStandby;
            set
            {
                // Same write-through as SpeakGameStart, into the next-match call of the selected
                // pattern.
                speakCtrlSettings[PatternSelectIdx].StandbyCall.TextFormat = value;
                SetProperty(ref speakStandby, value);
            }
        }

        private VoiceType voiceTypeGameStart;
        /// <summary>
        /// 試合前開始アナウンス音声種類を取得設定します。
        /// </summary>
        public VoiceType VoiceTypeGameStart
        {
            get => voiceTypeGameStart;
            set
            {
                // Stored per call, so test playback and saving choose Windows speech or VOICEVOX
                // for each call independently.
                speakCtrlSettings[PatternSelectIdx].GameStartCall.VoiceType = value;
                SetProperty(ref voiceTypeGameStart, value);
            }
        }

        private VoiceType voiceTypeStandbay;
        /// <summary>
        /// 次回試合アナウンス音声種類を取得設定します。
        /// </summary>
        public VoiceType VoiceTypeStandbay
        {
            get => voiceTypeStandbay;
            set
            {
                speakCtrlSettings[PatternSelectIdx].StandbyCall.VoiceType = value;
                SetProperty(ref voiceTypeStandbay, value);
            }
        }

        /// <summary>
        /// The engine's speakers. SetVoiceSpeakers replaces the whole collection, and both speaker
        /// indexes point into it.
        /// </summary>
        private ObservableCollection<IVoiceVoxSpeakerInfo> voiceSpeakers = new();
        /// <summary>
        /// ボイスキャラクターリストを取得・設定します。
        /// </summary>
        public ObservableCollection<IVoiceVoxSpeakerInfo> VoiceSpeakers
        {
            get => voiceSpeakers;
            set => SetProperty(ref voiceSpeakers, value);
        }

        private int voiceSpeakerGameStartIdx;
        /// <summary>
        /// 試合前開始アナウンス音声話者を取得・設定します。
        /// </summary>
        public int VoiceSpeakerGameStartIdx
        {
            get => voiceSpeakerGameStartIdx;
            set
            {
                // Only the index is stored, so a saved value refers to the position in the order
                // the engine returns its speakers.
                speakCtrlSettings[PatternSelectIdx].GameStartCall.VoiceVoxSpeakerIdx = value;
                SetProperty(ref voiceSpeakerGameStartIdx, value);
            }
        }

        /// <summary>
        /// Refilled in place by ExecuteVoiceSpeakerChange, so the bound collection instance never
        /// changes.
        /// </summary>
        private ObservableCollection<string> voiceSpeakerGameStartStyle = new();
        /// <summary>
        /// 試合前開始アナウンス音声スタイルリストを取得・設定します。
        /// </summary>
        public ObservableCollection<string> VoiceSpeakerGameStartStyle
        {
            get => voiceSpeakerGameStartStyle;
            set => SetProperty(ref voiceSpeakerGameStartStyle, value);
        }
        
        private int voiceSpeakerGameStartStyleIdx;
        /// <summary>
        /// 試合前開始アナウンス音声スタイルを取得・設定します。
        /// </summary>
        public int VoiceSpeakerGameStartStyleIdx
        {
            get => voiceSpeakerGameStartStyleIdx;
            set
            {
                // Indexes the styles of the speaker at VoiceSpeakerGameStartIdx, not a list of all
                // styles.
                speakCtrlSettings[PatternSelectIdx].GameStartCall.VoiceVoxSpeakerStyleIdx = value;
                SetProperty(ref voiceSpeakerGameStartStyleIdx, value);
            }
        }

        private int voiceSpeakerStandbyIdx;
        /// <summary>
        /// 次回試合アナウンス音声話者を取得・設定します。
        /// </summary>
        public int VoiceSpeakerStandbyIdx
        {
            get => voiceSpeakerStandbyIdx;
            set
            {
                speakCtrlSettings[PatternSelectIdx].StandbyCall.VoiceVoxSpeakerIdx = value;
                SetProperty(ref voiceSpeakerStandbyIdx, value);
            }
        }

        private ObservableCollection<string> voiceSpeakerStandbyStyle = new();
        /// <summary>
        /// 次回試合アナウンス音声スタイルリストを取得・設定します。
        /// </summary>
        public ObservableCollection<string> VoiceSpeakerStandbyStyle
        {
            get => voiceSpeakerStandbyStyle;
            set => SetProperty(ref voiceSpeakerStandbyStyle, value);
        }
        
        private int voiceSpeakerStandbyStyleIdx;
        /// <summary>
        /// 次回試合アナウンス音声スタイルを取得・設定します。
        /// </summary>
        public int VoiceSpeakerStandbyStyleIdx
        {
            get => voiceSpeakerStandbyStyleIdx;
            set
            {
                speakCtrlSettings[PatternSelectIdx].StandbyCall.VoiceVoxSpeakerStyleIdx = value;
                SetProperty(ref voiceSpeakerStandbyStyleIdx, value);
            }
        }

        private bool isVoiceVoxAvailable;
        /// <summary>
        /// ボイスボックスが利用可能かどうかを取得・設定します。
        /// </summary>
        public bool IsVoiceVoxAvailable
        {
            get => isVoiceVoxAvailable;
            set => SetProperty(ref isVoiceVoxAvailable, value);
        }

        /// <summary>
        /// Drives TestSpeak's CanExecute, so a second test can't start while one is playing.
        /// </summary>
        private bool isSpeaking;
        /// <summary>
        /// テスト発話中かどうかを取得・設定します。
        /// </summary>
        public bool IsSpeaking
        {
            get => isSpeaking;
            set => SetProperty(ref isSpeaking, value);
        }

        /// <summary>
        /// Shows missing sample data found during a test; SpeakTest clears it at the start of each
        /// run.
        /// </summary>
        private string errorMsg;
        /// <summary>
        /// エラー内容を取得・設定します。
        /// </summary>
        public string ErrorMsg
        {
            get => errorMsg;
            set => SetProperty(ref errorMsg, value);
        }

        /// <summary>
        /// 試合前開始の音声種類変更コマンドを取得します。
        /// </summary>
        private DelegateCommand voiceSpeakerGameStartChange;
        /// <summary>
        /// Created on first access and cached, like every command in this class.
        /// </summary>
        public DelegateCommand VoiceSpeakerGameStartChange =>
            voiceSpeakerGameStartChange ?? (voiceSpeakerGameStartChange = new DelegateCommand(ExecuteVoiceSpeakerGameStartChange));

        /// <summary>
        /// 試合前開始の音声種類変更コマンド発動時の処理を行います。
        /// </summary>
        private void ExecuteVoiceSpeakerGameStartChange()
        {
            // Refills the style list for the new speaker first, then selects style 0, because the
            // old style index may not exist for another speaker. Right after opening, the flag is
            // true and the loaded style index is kept; the flag is cleared in either case, so only
            // that first run is exempt.
            ExecuteVoiceSpeakerChange(VoiceSpeakerGameStartStyle, VoiceSpeakerGameStartIdx);
            if (!initGameStartFlag)
            {
                VoiceSpeakerGameStartStyleIdx = 0;
            }
            initGameStartFlag = false;
        }

        /// <summary>
        /// 次回試合の音声種類変更コマンドを取得します。
        /// </summary>
        private DelegateCommand voiceSpeakerStandbyChange;
        public DelegateCommand VoiceSpeakerStandbyChange =>
            voiceSpeakerStandbyChange ?? (voiceSpeakerStandbyChange = new DelegateCommand(ExecuteVoiceSpeakerStandbyChange));

        /// <summary>
        /// 次回試合の音声種類変更コマンド発動時の処理を行います。
        /// </summary>
        private void ExecuteVoiceSpeakerStandbyChange()
        {
            // Same flow as the start-call handler, using the next-match style list, index and
            // flag.
            ExecuteVoiceSpeakerChange(VoiceSpeakerStandbyStyle, VoiceSpeakerStandbyIdx);
            if (!initStandbyFlag)
            {
                VoiceSpeakerStandbyStyleIdx = 0;
            }
            initStandbyFlag = false;
        }
        /// <summary>
        /// 音声話者変更コマンド発動時の処理を行います。
        /// </summary>
        /// <param name="speakerStyles">音声種類リストです。</param>
        /// <param name="speakerIdx">音声話者インデックスです。</param>
        private void ExecuteVoiceSpeakerChange(ObservableCollection<string> speakerStyles, int speakerIdx)
        {
            // A negative index means no speaker is selected; the style list is then left as it
            // was.
            if (speakerIdx < 0)
            {
                return;
            }
            // Example: for a speaker with styles A and B, the list ends up as exactly A, B in the
            // engine's order, matching the style indexes stored in the pattern.
            speakerStyles.Clear();
            foreach (var style in VoiceSpeakers[speakerIdx].styles)
            {
                speakerStyles.Add(style.name);
            }
        }

        /// <summary>
        /// デフォルトテキスト挿入コマンドコマンドを取得します。
        /// </summary>
        private DelegateCommand<object> defaultSpeak;
        public DelegateCommand<object> DefaultSpeak =>
            defaultSpeak ?? (defaultSpeak = new DelegateCommand<object>(ExecuteDefaultSpeak));

        /// <summary>
        /// デフォルトテキスト挿入コマンド発動時の処理を行います。
        /// </summary>
        /// <param name="parameter">パラメータ</param>
        private void ExecuteDefaultSpeak(object parameter)
        {
            // A parameter that isn't a SpeakType does nothing. The defaults are the first
            // pattern's texts as they were read when the dialog opened.
            if (parameter is SpeakType speakType)
            {
                if (speakType == SpeakType.GameStart)
                {
                    // Assigning through the property also writes the default text into the
                    // selected pattern.
                    SpeakGameStart = speakInfo.DefSpeakGameStart;
                }
                else
                {
                    SpeakStandby = speakInfo.DefSpeakStandby;
                }
            }
        }

        /// <summary>
        /// テスト発話コマンドを取得します。
        /// </summary>
        private DelegateCommand<object> testSpeak;
        /// <summary>
        /// The returned task is discarded, and ExecuteTestSpeak catches its own exceptions.
        /// ObservesProperty re-queries CanExecute whenever IsSpeaking changes, so the command is
        /// disabled during playback.
        /// </summary>
        public DelegateCommand<object> TestSpeak =>
            testSpeak ?? (testSpeak = new DelegateCommand<object>((param) => ExecuteTestSpeak(param).ConfigureAwait(false), (param) => CanExecuteTestSpeak()).ObservesProperty(() => IsSpeaking));

        /// <summary>
        /// テスト発話コマンド発動時の処理を行います。
        /// </summary>
        /// <param name="parameter">パラメータ</param>
        private async Task ExecuteTestSpeak(object parameter)
        {
            if (parameter is SpeakType speakType)
            {
                try
                {
                    // Set before the await and reset in finally, so the command becomes available
                    // again after success, after an early return for missing data, or after a
                    // failure.
                    IsSpeaking = true;
                    await SpeakTest(speakType);
                }
                catch (Exception ex)
                {
                    // Playback errors are logged and reported in a message dialog instead of
                    // propagating.
                    Log.Error(ex);
                    DialogParameters mbpa = new DialogParameters();
                    mbpa.Add("Text", "音声の再生に失敗しました。");
                    mbpa.Add("Title", Title);
                    mbpa.Add("IconType", 3);
                    mbpa.Add("ButtonType", (int)DialogButtonType.Ok);
                    DialogService?.ShowDialog("UcMessage", mbpa, (ret) => { });
                }
                finally
                {
                    IsSpeaking = false;
                }
            }
        }

        /// <summary>
        /// テスト発話コマンドが発動可能かどうかを判断します。
        /// </summary>
        /// <returns>テスト発話コマンドが発動可能な場合は true。それ以外は false。</returns>
        private bool CanExecuteTestSpeak()
        {
            return !IsSpeaking;
        }

        /// <summary>
        /// パターン変更コマンドを取得します。
        /// </summary>
        private DelegateCommand patternNameChangeCommand;
        /// <summary>
        /// Runs SetItem so the newly selected pattern's values are loaded into the fields.
        /// </summary>
        public DelegateCommand PatternNameChangeCommand =>
            patternNameChangeCommand ?? (patternNameChangeCommand = new DelegateCommand(ExecutePatternNameChangeCommand, CanExecutePatternNameChangeCommand));

        /// <summary>
        /// パターン変更コマンド発動時の処理を行います。
        /// </summary>
        private void ExecutePatternNameChangeCommand()
        {
            SetItem();
        }

        /// <summary>
        /// パターン変更コマンドが発動可能かどうかを判断します。
        /// </summary>
        /// <returns>パターン変更コマンドが発動可能な場合は true。それ以外は false。</returns>
        private bool CanExecutePatternNameChangeCommand()
        {
            return true;
        }


        /// <summary>
        /// パターン名 追加コマンドを取得します。
        /// </summary>
        private DelegateCommand patternNameAddCommand;
        public DelegateCommand PatternNameAddCommand =>
            patternNameAddCommand ?? (patternNameAddCommand = new DelegateCommand(ExecutePatternNameAddCommand, CanExecutePatternNameAddCommand));

        /// <summary>
        /// パターン名 追加コマンド発動時の処理を行います。
        /// </summary>
        private void ExecutePatternNameAddCommand()
        {
            DialogParameters mbpa = new DialogParameters();
            mbpa.Add("PatternName", "");
            DialogService.ShowDialog("UcSpeakPatternName", mbpa, (ret) => 
            {
                if (ret.Result == ButtonResult.OK)
                {
                    var name = ret.Parameters.GetValue<string>("PatternName");
                    // A new pattern copies the first pattern, not the current one. The entered
                    // name is not compared with existing names, so duplicates are accepted.
                    var pattern = speakCtrlSettings[0].Clone();
                    pattern.PatternName = name;
                    // Both lists receive the new entry at the same position, which keeps the index
                    // pairing.
                    speakCtrlSettings.Add(pattern);
                    PatternNames.Add(name);
                    // Selects the appended entry; for example, with three patterns the new one
                    // gets index 3.
                    PatternSelectIdx = PatternNames.Count - 1;
                }
            });
        }

        /// <summary>
        /// パターン名 追加コマンドが発動可能かどうかを判断します。
        /// </summary>
        /// <returns>パターン名 追加コマンドが発動可能な場合は true。それ以外は false。</returns>
        private bool CanExecutePatternNameAddCommand()
        {
            return true;
        }

        /// <summary>
        /// パターン名 更新コマンドを取得します。
        /// </summary>
        private DelegateCommand patternNameUpdateCommand;
        public DelegateCommand PatternNameUpdateCommand =>
            patternNameUpdateCommand ?? (patternNameUpdateCommand = new DelegateCommand(ExecutePatternNameUpdateCommand, CanExecutePatternNameUpdateCommand).ObservesProperty(()=> PatternSelectIdx));

        /// <summary>
        /// パターン名 更新コマンド発動時の処理を行います。
        /// </summary>
        private void ExecutePatternNameUpdateCommand()
        {
            DialogParameters mbpa = new DialogParameters();
            // Pre-fills the name dialog with the current name.
            mbpa.Add("PatternName", PatternNames[PatternSelectIdx]);
            DialogService.ShowDialog("UcSpeakPatternName", mbpa, (ret) =>
            {
                if (ret.Result == ButtonResult.OK)
                {
                    var name = ret.Parameters.GetValue<string>("PatternName");
                    speakCtrlSettings[PatternSelectIdx].PatternName = name;
                    // The index is kept before the name entry is replaced and assigned again
                    // afterwards, so the selection points at the renamed entry after the
                    // collection raises its replace notification.
                    var idx = PatternSelectIdx;
                    PatternNames[PatternSelectIdx] = name;
                    PatternSelectIdx = idx;
                }
            });
        }

        /// <summary>
        /// パターン名 更新コマンドが発動可能かどうかを判断します。
        /// </summary>
        /// <returns>パターン名 更新コマンドが発動可能な場合は true。それ以外は false。</returns>
        private bool CanExecutePatternNameUpdateCommand()
        {
            // The first pattern can't be renamed or deleted, so the template used by Add and the
            // default texts always exist. ObservesProperty re-evaluates this rule whenever the
            // selection changes.
            return PatternSelectIdx > 0;
        }

        /// <summary>
        /// パターン名 削除コマンドを取得します。
        /// </summary>
        private DelegateCommand patternNameDeleteCommand;
        public DelegateCommand PatternNameDeleteCommand =>
            patternNameDeleteCommand ?? (patternNameDeleteCommand = new DelegateCommand(ExecutePatternNameDeleteCommand, CanExecutePatternNameDeleteCommand).ObservesProperty(() => PatternSelectIdx));

        /// <summary>
        /// パターン名 削除コマンド発動時の処理を行います。
        /// </summary>
        private void ExecutePatternNameDeleteCommand()
        {
            var text = "パターン名「" + PatternNames[PatternSelectIdx] + "」を削除します。\nよろしいですか？";
            DialogParameters mbpa = new DialogParameters();
            mbpa.Add("Text", text);
            mbpa.Add("Title", Title);
            mbpa.Add("IconType", 2);
            mbpa.Add("ButtonType", (int)DialogButtonType.OkCancel);
            DialogService?.ShowDialog("UcMessage", mbpa, (ret) =>
            {
                if (ret.Result == ButtonResult.OK)
                {
                    // Removes the same index from both lists to keep them paired, then falls back
                    // to the first pattern, which the CanExecute rule guarantees is still there.
                    speakCtrlSettings.RemoveAt(PatternSelectIdx);
                    PatternNames.RemoveAt(PatternSelectIdx);
                    PatternSelectIdx = 0;
                }
            });
        }

        /// <summary>
        /// パターン名 削除コマンドが発動可能かどうかを判断します。
        /// </summary>
        /// <returns>パターン名 削除コマンドが発動可能な場合は true。それ以外は false。</returns>
        private bool CanExecutePatternNameDeleteCommand()
        {
            return PatternSelectIdx > 0;
        }

        /// <summary>
        /// 保存ボタンクリックコマンド
        /// </summary>
        private DelegateCommand btnClick;
        public DelegateCommand BtnClick =>
            btnClick ?? (btnClick = new DelegateCommand(ExecuteBtnClick));

        /// <summary>
        /// 保存コマンド発動時の処理を行います。
        /// </summary>
        private void ExecuteBtnClick()
        {
            // Checks only the fields of the selected pattern; the other patterns are saved as they
            // are.
            if (!InputCheck())
            {
                return;
            }

            // All patterns are written, including any that were switched to Windows speech when
            // the dialog opened.
            SpeakCtrlSettingsMethod.SaveSettings(settingPath, speakCtrlSettings);

            // Closes with OK only after the check and the save have both run.
            RequestClose.Invoke(new DialogResult(ButtonResult.OK));
        }

        /// <summary>
        /// 入力チェック処理
        /// </summary>
        private bool InputCheck()
        {
            // The && stops at the first empty text, so at most one message is shown, with the
            // next-match text checked first.
            return InputCheck(SpeakStandby, Resources.NotInputSpeakStandby)
                    && InputCheck(SpeakGameStart, Resources.NotInputSpeakGameStart);
        }

        /// <summary>
        /// 入力チェック処理
        /// </summary>
        /// <param name="value">入力値</param>
        /// <param name="errMsg">エラーメッセージ</param>
        private bool InputCheck(string value, string errMsg)
        {
            // Null and empty values fail; a text of only spaces passes.
            if (string.IsNullOrEmpty(value))
            {
                DialogParameters mbpa = new DialogParameters();
                mbpa.Add("Text", errMsg);
                mbpa.Add("Title", Title);
                mbpa.Add("IconType", 3);
                mbpa.Add("ButtonType", (int)DialogButtonType.Ok);
                DialogService?.ShowDialog("UcMessage", mbpa, (ret) => { });
                return false;
            }
            return true;
        }

        /// <summary>
        /// 閉じるコマンドを取得します。
        /// </summary>
        private DelegateCommand closeCommand;
        public DelegateCommand CloseCommand =>
            closeCommand ?? (closeCommand = new DelegateCommand(ExecuteCloseCommand));

        /// <summary>
        /// 閉じるコマンド発動時の処理を行います。
        /// </summary>
        private void ExecuteCloseCommand()
        {
            // Cancel closes without saving; edits remain only in this instance's pattern list.
            RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        public UcSpeakSettingViewModel()
        {
        }

        public UcSpeakSettingViewModel(IContainerProvider Container)
        {
            this.Container = Container;
            // Placeholder legend for the view, numbered to match the replacements in SpeakTest.
            // Items and items refer to the same collection.
            Items.Add("{0} : チーム名1");
            items.Add("{1} : 選手名1（姓・カナ）");
            items.Add("{2} : 選手名1（名・カナ）");
            Items.Add("{3} : チーム名2");
            items.Add("{4} : 選手名2（姓・カナ）");
            items.Add("{5} : 選手名2（名・カナ）");
            items.Add("{6} : 場所");
            items.Add("{7} : 場所名称");

            // Needs Container, so it must run after the assignment above.
            SetTestSpeakDefValue();
        }

        private async Task Init()
        {
            // OnDialogOpened may later replace this object with the Info parameter.
            speakInfo = Container.Resolve<ISpeakCtrlInfo>();

            // False both when the engine returns no speakers and when the request fails.
            IsVoiceVoxAvailable = await SetVoiceSpeakers();
            SetAction();
        }

        /// <summary>
        /// ボイスボックス話者リストを作成します。
        /// 作成に失敗した場合は false を返却します。
        /// </summary>
        private async Task<bool> SetVoiceSpeakers()
        {
            try
            {
                // Speakers are fetched only while the list is empty, so a later call reuses them.
                if (VoiceSpeakers.Count == 0)
                {
                    var vvSpeakers = await VoicevoxEngineService.GetSpeakersAsync();
                    if (vvSpeakers.Count == 0)
                    {
                        return false;
                    }
                    // Replacing the collection raises a change notification for VoiceSpeakers.
                    VoiceSpeakers = new ObservableCollection<IVoiceVoxSpeakerInfo>(vvSpeakers);
                }
                return true;
            }
            catch (Exception ex)
            {
                // The failure is logged and reported once, and VOICEVOX stays unavailable for this
                // dialog.
                Log.Error(ex);
                DialogParameters mbpa = new DialogParameters();
                mbpa.Add("Text", "VOICEVOX ENGINEへのアクセスに失敗しました。\r\nVOICEVOXは使用できません。");
                mbpa.Add("Title", Title);
                mbpa.Add("IconType", 3);
                mbpa.Add("ButtonType", (int)DialogButtonType.Ok);
                DialogService?.ShowDialog("UcMessage", mbpa, (ret) => { });

                return false;
            }
        }

        /// <summary>
        /// 読み上げテストのデフォルト値をセットします。
        /// </summary>
        private void SetTestSpeakDefValue()
        {
            SpeakCtrlItems.Clear();
            // Two sample items: index 0 feeds the start-call test and index 1 the next-match test,
            // as SpeakTest selects them.
            for (int i = 0; i < 2; i++)
            {
                var item = Container.Resolve<ISpeakCtrlItem>();
                item.TeamName[0] = "チームＡ";
                item.TeamName[1] = "チームＢ";
                item.LastName[0] = "ヤマダ";
                item.FirstName[0] = "タロウ";
                item.LastName[1] = "タナカ";
                item.FirstName[1] = "イチロウ";
                item.PlaceName = "テーブル";
                item.Place = "1";
                SpeakCtrlItems.Add(item);
            }
        }

        /// <summary>
        /// 選択されたパターンの設定値を各項目にセットします。
        /// </summary>
        private void SetItem()
        {
            // An out-of-range selection, such as 5 with three patterns or -1 with nothing
            // selected, falls back to the first pattern. An empty pattern list would still fail
            // below.
            if(speakCtrlSettings.Count <= PatternSelectIdx || PatternSelectIdx < 0)
            {
                PatternSelectIdx = 0;
            }

            var settingsStandby = speakCtrlSettings[PatternSelectIdx].StandbyCall;
            var settingsGameStart = speakCtrlSettings[PatternSelectIdx].GameStartCall;
            // The style indexes are kept first: setting a speaker refills its style list, which
            // writes over the pattern's style index before it would be read below.
            var standbyStyleIdx = settingsStandby.VoiceVoxSpeakerStyleIdx;
            var gameStartStyleIdx = settingsGameStart.VoiceVoxSpeakerStyleIdx;

            // Each assignment goes through a write-through setter, so it also writes the same
            // value back into the same pattern. PatternSelectIdx must already be final at this
            // point.
            SpeakStandby = settingsStandby.TextFormat;
            VoiceTypeStandbay = settingsStandby.VoiceType;
            VoiceSpeakerStandbyIdx = settingsStandby.VoiceVoxSpeakerIdx;
            VoiceSpeakerStandbyStyleIdx = standbyStyleIdx;

            SpeakGameStart = settingsGameStart.TextFormat;
            VoiceTypeGameStart = settingsGameStart.VoiceType;
            VoiceSpeakerGameStartIdx = settingsGameStart.VoiceVoxSpeakerIdx;
            VoiceSpeakerGameStartStyleIdx = gameStartStyleIdx;
        }


#pragma warning disable CA1822  // メンバーを static に設定できる
        /// <summary>
        /// 音声を再生します。
        /// </summary>
        /// <param name="speakType">アナウンスの種類</param>
        private async Task SpeakTest(SpeakType speakType)
        {
            var speakTest = "";
            ErrorMsg = "";
            // Sample 0 is used for the start call and sample 1 for the next-match call.
            var speakCtrlItem = SpeakCtrlItems[speakType == SpeakType.GameStart ? 0 : 1];

            // Every last name in the sample must be filled, and the start call also needs a place.
            // Either gap sets ErrorMsg and returns without playing; first names are not checked,
            // so an empty one just drops its placeholder.
            if (speakCtrlItem.LastName.Any(x => x.IsNullOrEmpty()))
            {
                ErrorMsg = Resources.NameNullError;
                return;
            }
            if (speakType == SpeakType.GameStart)
            {
                if (speakCtrlItem.Place.IsNullOrEmpty())
                {
                    ErrorMsg = Resources.PlaceNullError;
                    return;
                }
                speakTest = SpeakGameStart.Trim();
            }
            else
            {
                speakTest = SpeakStandby.Trim();
            }
            
            // Team names get a trailing separator only when present, so an empty team removes its
            // placeholder without leaving a stray separator. Example: '{0}{1}{2}' with チームＡ, ヤマダ,
            // タロウ becomes 'チームＡ、ヤマダタロウ'.
            speakTest = speakTest.Replace("{0}", speakCtrlItem.TeamName[0].IsNullOrEmpty() ? "" : speakCtrlItem.TeamName[0] + "、",  StringComparison.CurrentCultureIgnoreCase);
            speakTest = speakTest.Replace("{1}", speakCtrlItem.LastName[0], StringComparison.CurrentCultureIgnoreCase);
            speakTest = speakTest.Replace("{2}", speakCtrlItem.FirstName[0], StringComparison.CurrentCultureIgnoreCase);
            speakTest = speakTest.Replace("{3}", speakCtrlItem.TeamName[1].IsNullOrEmpty() ? "" : speakCtrlItem.TeamName[1] + "、", StringComparison.CurrentCultureIgnoreCase);
            speakTest = speakTest.Replace("{4}", speakCtrlItem.LastName[1], StringComparison.CurrentCultureIgnoreCase);
            speakTest = speakTest.Replace("{5}", speakCtrlItem.FirstName[1], StringComparison.CurrentCultureIgnoreCase);
            speakTest = speakTest.Replace("{6}", speakCtrlItem.Place, StringComparison.CurrentCultureIgnoreCase);
            speakTest = speakTest.Replace("{7}", speakCtrlItem.PlaceName, StringComparison.CurrentCultureIgnoreCase);
            // The player is chosen by the voice type of the call being tested.
            if (speakType == SpeakType.GameStart ? VoiceTypeGameStart == VoiceType.Windows : VoiceTypeStandbay == VoiceType.Windows)
            {
                // After PlayAsync completes, the state is polled every 300 ms until it reports
                // Stopped, so SpeakTest, and with it IsSpeaking, lasts until playback ends. The
                // do-while always waits at least once.
                await SpeechPlayer.PlayAsync(speakTest, "+10%", "+10%");
                do
                {
                    await Task.Delay(300);
                } while (SpeechPlayer.PlaybackState != PlaybackState.Stopped);
            }
            else
            {
                // The stored speaker and style indexes select the style, and that style's id is
                // what VOICEVOX receives.
                var speaker = speakType == SpeakType.GameStart ? VoiceSpeakers[VoiceSpeakerGameStartIdx] : VoiceSpeakers[VoiceSpeakerStandbyIdx];
                var speakerStyle = speakType == SpeakType.GameStart ? speaker.styles[VoiceSpeakerGameStartStyleIdx] : speaker.styles[VoiceSpeakerStandbyStyleIdx];
                await VoicevoxService.PlayAsync(speakTest, speakerStyle.id);
                do
                {
                    await Task.Delay(300);
                } while (VoicevoxService.PlaybackState != PlaybackState.Stopped);
            }
        }
#pragma warning restore CA1822  // メンバーを static に設定できる


        /// <summary>
        /// デバッグログを出力します。
        /// </summary>
        private void SetAction()
        {
            // Writes an empty debug entry once the speaker list has been loaded.
            Log.Debug("");
        }

        /// <summary>
        /// 終了のコマンドを取得・設定します。
        /// </summary>
        private DelegateCommand windowClose;
        /// <summary>
        /// Calls Dispose, which only logs.
        /// </summary>
        public DelegateCommand WindowClose =>
            windowClose ?? (windowClose = new DelegateCommand(Dispose));

        /// <summary>
        /// リソースを解放します。
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// リソースを解放します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true。アンマネージ リソースのみが破棄される場合は false。</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only logs, and only when disposing is true.
            if (disposing)
            {
                Log.Info($"{nameof(UcSpeakSettingViewModel)} Dispose Called!");
            }
        }
        private string title;
        /// <summary>
        /// タイトルを取得設定します。
        /// </summary>
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        /// <summary>
        /// ダイアログが実行された際のイベントを取得・設定します。
        /// </summary>
        public DialogCloseListener RequestClose { get; }

        /// <summary>
        /// ダイアログを閉じて良いかを判断します。
        /// </summary>
        /// <returns>ダイアログが閉じれる場合はtrue。それ以外はfalse。</returns>
        public bool CanCloseDialog()
        {
            // Closing is never blocked, including during a test playback.
            return true;
        }

        /// <summary>
        /// ダイアログ終了時の処理を行います。
        /// </summary>
        public void OnDialogClosed()
        {
        }

        /// <summary>
        /// ダイアログ開始時の処理を行います。
        /// </summary>
        /// <param name="parameters">パラメータ</param>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Defaults to empty; the title is used as the caption of every message dialog.
            Title = "";
            if (parameters?.ContainsKey("Title") == true)
            {
                Title = parameters.GetValue<string>("Title");
            }
            // Without Info, settingPath stays empty and speakInfo remains the object resolved from
            // the container.
            if (parameters?.ContainsKey("Info") == true)
            {
                speakInfo = parameters.GetValue<ISpeakCtrlInfo>("Info");
                settingPath = speakInfo.SettingPath;
            }
            // The patterns that were read are appended to the list.
            speakCtrlSettings.AddRange(SpeakCtrlSettingsMethod.ReadSettings(settingPath));

            // When the VOICEVOX engine manager is not running, every pattern is switched to
            // Windows speech in memory; saving then writes that change to the file.
            if(!VoicevoxEngineService.IsEngineManagerRunning())
            {
                foreach (var settings in speakCtrlSettings)
                {
                    settings.StandbyCall.VoiceType = VoiceType.Windows;
                    settings.GameStartCall.VoiceType = VoiceType.Windows;
                }
            }

            // Set right before SetItem so that the first speaker-change run of each call keeps the
            // stored style index.
            initGameStartFlag = true;
            initStandbyFlag = true;
            // Names are built from the patterns in the same order, which sets up the index
            // pairing.
            PatternNames = new ObservableCollection<string>(speakCtrlSettings.Select(x => x.PatternName));
            // The defaults come from the first pattern, so reading the settings must yield at
            // least one pattern.
            speakInfo.DefSpeakStandby = speakCtrlSettings[0].StandbyCall.TextFormat;
            speakInfo.DefSpeakGameStart = speakCtrlSettings[0].GameStartCall.TextFormat;

            // Loads the selected pattern last, after both lists exist, because the setters index
            // into speakCtrlSettings.
            SetItem();
        }

    }
}
