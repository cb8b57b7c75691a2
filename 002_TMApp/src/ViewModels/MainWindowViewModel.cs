/*
 * Runs the main window of an app that keeps a competition in a SQLite data file. It tracks the
 * open file's path, moves the "UcArea" region between views and sizes the window for each, and
 * exposes ribbon commands: open, create and copy data files, CSV import and export, completing
 * settings, starting play, playoff setup, printing, license entry and log export. All services
 * arrive by property injection, and the setup work runs afterwards in Initialize. Shared state
 * lives in AppStatus: the data source, the settings flag, the game-start flag and per-view action
 * delegates. Its change events refresh the step bar and re-query command states, and most
 * workflows end in InitMainFrame, which picks the frame from that status.
 */
using log4net.Util;
using Microsoft.WindowsAPICodePack.Dialogs;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using StepbarUserControl.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using TMApp.Extentions;
using TMApp.Models;
using TMApp.Models.Database;
using TMApp.Models.Print;
using TMApp.Properties;
using TMApp.Views;
using Unity;

namespace TMApp.ViewModels
{
    /// <summary>
    /// View model bound to the main window. Through BindableBase it raises change notifications
    /// with SetProperty, and its Dispose closes the shared database connection when the close
    /// command runs.
    /// </summary>
    public class MainWindowViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Every service below is set by the container through property injection after
        /// construction, so none of them can be used from the constructor.
        /// </summary>
        [Dependency]
        public IAppArgs AppArgs { get; set; }

        [Dependency]
        public log4net.ILog Log { get; set; }

        [Dependency]
        public IDbConnection DbConnection { get; set; }

        [Dependency]
        public IDialogService DialogService { get; set; }

        [Dependency]
        public IDbCommon DbCommon { get; set; }

        [Dependency]
        public IAppStatus AppStatus { get; set; }

        [Dependency]
        public IBaseSetting BaseSetting { get; set; }

        [Dependency]
        public IBaseSettingMethod BaseSettingMethod { get; set; }

        [Dependency]
        public IAppStatusMethod AppStatusMethod { get; set; }

        [Dependency]
        public IDbVersionMethod DbVersionMethod { get; set; }

        [Dependency]
        public IBoxDataMethod BoxDataMethod { get; set; }

        [Dependency]
        public IPlayerDataMethod PlayerDataMethod { get; set; }

        [Dependency]
        public IPlayerLankMethod PlayerLankMethod { get; set; }

        [Dependency]
        public IGameResultMethod GameResultMethod { get; set; }

        /// <summary>
        /// Holds the recent-file list that UsedFilesUpdate edits and that Consts.SaveAppSettings
        /// persists after each successful open or create.
        /// </summary>
        [Dependency]
        public AppSettings AppSettings { get; set; }

        [Dependency]
        public IPlayerDataSync PlayerDataSync { get; set; }

        [Dependency]
        public ITmSelect TmSelect { get; set; }

        [Dependency]
        public ICardPrint CardPrint { get; set; }

        [Dependency]
        public IRegionManager RegionManager { get; set; }

        [Dependency]
        public IContainerProvider Container { get; set; }

        [Dependency]
        public ILicenseMethod LicenseMethod { get; set; }

        /// <summary>
        /// Ribbon tabs selected through RibbonTabIdx. InitMainFrame picks MatchProgress once play
        /// has started and Home in every other state; no code here selects History.
        /// </summary>
        public enum RibbonTabType
        {
            Home,
            MatchProgress,
            History,
        }

        #region プロパティ

        private string title;

        private int windowWidth;

        /// <summary>
        /// Visibility and enable flags recomputed by SetMainFrame each time the frame changes.
        /// </summary>
        private bool dataOperationVisibility;

        private bool playerOperationsVisibility;

        private bool cardPrintEnabled;

        private bool printCheckBoxEnabled;

        /// <summary>
        /// Starting width bounds; SetMainFrame replaces them whenever a frame is shown.
        /// </summary>
        private int windowMinWidth = 800;

        private int windowMaxWidth = 700;

        private int windowHeight = 500;

        /// <summary>
        /// Recent-file paths shown in the ribbon. Initialize fills it once, and UsedFilesUpdate
        /// then replaces it with a new collection through the private setter, which raises the
        /// change.
        /// </summary>
        private ObservableCollection<string> filePathList = new ObservableCollection<string>();

        private bool isBtnSettingOkVisibility;

        private bool isBtnGameStartVisibility;

        /// <summary>
        /// Step bar items. AppStatus_PropertyChange indexes entries 0 to 3, so the injected
        /// collection needs at least four items.
        /// </summary>
        [Dependency]
        public ObservableCollection<IStepItem> Steps { get; set; }

        /// <summary>
        /// Key of the frame now shown, always one of the _mainFrameSources keys. The
        /// settings-complete and game-start commands observe it to enable their buttons.
        /// </summary>
        private string mainFrameIndex;

        private RibbonTabType ribbonTabIdx;

        private string dataSource;

        /// <summary>
        /// Used only by SetProperty for change detection. The Settings getter reads AppStatus
        /// instead, and the setter resets this field after each assignment.
        /// </summary>
        private int settings;

        /// <summary>
        /// Maps the frame keys used by SetMainFrame and the ribbon to the view names that are
        /// navigated into the "UcArea" region. SetMainFrame looks its argument up here, so a new
        /// frame needs an entry.
        /// </summary>
        private readonly Dictionary<string, string> _mainFrameSources
            = new()
            {
                ["blank"] = nameof(UcBlank),
                ["base"] = nameof(UcBaseSetting),
                ["player"] = nameof(UcPlayerList),
                ["resultYotei"] = nameof(UcMatchProgressCardFormatList),
                ["endGame"] = nameof(UcResultList),
                ["tmTable"] = nameof(UcTmMain),
            };

        private bool isOpenPopupInfo;

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public int WindowWidth
        {
            get { return windowWidth; }
            set { SetProperty(ref windowWidth, value); }
        }

        public int WindowMinWidth
        {
            get { return windowMinWidth; }
            set { SetProperty(ref windowMinWidth, value); }
        }

        public int WindowMaxWidth
        {
            get { return windowMaxWidth; }
            set { SetProperty(ref windowMaxWidth, value); }
        }

        public int WindowHeight
        {
            get { return windowHeight; }
            set { SetProperty(ref windowHeight, value); }
        }

        /// <summary>
        /// Assigned once in Initialize. As a plain auto-property it raises no change notification,
        /// so a later assignment would not reach bindings that have already been evaluated.
        /// </summary>
        public Brush BackColor { get; private set; }

        public bool DataOperationVisibility
        {
            get { return dataOperationVisibility; }
            set { SetProperty(ref dataOperationVisibility, value); }
        }

        public bool PlayerOperationsVisibility
        {
            get { return playerOperationsVisibility; }
            set { SetProperty(ref playerOperationsVisibility, value); }
        }

        public bool CardPrintEnabled
        {
            get { return cardPrintEnabled; }
            set { SetProperty(ref cardPrintEnabled, value); }
        }

        public bool PrintCheckBoxEnabled
        {
            get { return printCheckBoxEnabled; }
            set { SetProperty(ref printCheckBoxEnabled, value); }
        }

        public ObservableCollection<string> FilePathList
        {
            get { return filePathList; }
            private set { SetProperty(ref filePathList, value); }
        }

        /// <summary> その他ボタン表示フラグ プロパティ </summary>
        public bool IsBtnSettingOkVisibility
        {
            get { return isBtnSettingOkVisibility; }
            set { SetProperty(ref isBtnSettingOkVisibility, value); }
        }

        public bool IsBtnGameStartVisibility
        {
            get { return isBtnGameStartVisibility; }
            set { SetProperty(ref isBtnGameStartVisibility, value); }
        }

        public string MainFrameIndex
        {
            get { return mainFrameIndex; }
            set { SetProperty(ref mainFrameIndex, value); }
        }

        /// <summary>
        /// リボンタグ 現在位置
        /// </summary>
        public RibbonTabType RibbonTabIdx
        {
            get { return ribbonTabIdx; }
            set { SetProperty(ref ribbonTabIdx, value); }
        }

        /// <summary> ファイルパス プロパティ </summary>
        public string DataSource
        {
            get { return dataSource; }
            set
            {
                SetProperty(ref dataSource, value);
                // Mirrors the path into shared AppStatus, where CanSetMainFrame, InitMainFrame and
                // the step bar read it. DbCommon.DataSource is separate, and callers set it
                // themselves.
                AppStatus.DataSource = value;
            }
        }

        /// <summary> テーブル設定完了 プロパティ </summary>
        public int Settings
        {
            // Reads the shared status instead of the backing field, so the value reflects whatever
            // AppStatusMethod.GetValue loaded, even when this setter was never called.
            get { return AppStatus.Settings; }
            set
            {
                SetProperty(ref settings, value);
                AppStatus.Settings = value;
                // Resetting the backing field makes the next assignment differ from it inside
                // SetProperty. Each assignment therefore raises PropertyChanged for Settings and
                // re-queries every command that observes it, unless the new value is -1. Example:
                // two assignments of SettingOK in a row both notify.
                settings = -1;
            }
        }


        #endregion

        /// <summary>
        /// Left empty because the injected services are not set yet at this point.
        /// </summary>
        public MainWindowViewModel()
        {

        }

        /// <summary>
        /// Called by the container after all properties are injected. It fills the recent-file
        /// list, starts on the blank frame and wires the status events. It then opens or creates
        /// the file named on the command line and finally registers the blank view with the
        /// "UcArea" region.
        /// </summary>
        [InjectionMethod]
        public async void Initialize()
        {
            BackColor = new SolidColorBrush(Colors.Azure);

            Title = AppStatus?.AppName;
            // Recent paths from the saved settings are copied into the bound list before any file
            // opens.
            foreach (string path in AppSettings?.UsedFiles.FilePath)
            {
                FilePathList.Add(path);
            }

            MainFrameIndex = "blank";

            // Wired before any file is opened, so the step bar and command states follow the
            // status changes that the open or create makes.
            SetEventHandler();
            if (!string.IsNullOrEmpty(AppArgs?.DataFileName))
            {
                Log?.Info("args file : " + AppArgs?.DataFileName);
                // A StartType of "1" opens the named file. Any other value, null included, builds
                // a fresh database under that name.
                if (AppArgs.StartType == "1")
                {
                    await DataFileOpenRtn(AppArgs?.DataFileName);
                }
                else
                {
                    DataFileNewRtn(AppArgs?.DataFileName);

                }
            }

            //共通処理でリソースが利用できるため、ここに書く
            RegionManager.RegisterViewWithRegion("UcArea", typeof(UcBlank));
        }
        /// <summary>
        /// イベントハンドラのセット。
        /// 値の変更を監視して、画面制御の判定をするため。
        /// </summary>
        private void SetEventHandler()
        {

            // Each of these paired lines removes the handler before adding it, so a repeated call
            // leaves one handler per event instead of stacking duplicates. Removing a handler that
            // was never added does nothing.
            AppStatus.PlayerSelectAction.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(AppStatus_PlayerSelectAction_PropertyChanged);
            AppStatus.PlayerSelectAction.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AppStatus_PlayerSelectAction_PropertyChanged);

            AppStatus.PlayerAllDeleteAction.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(AppStatus_PlayerAllDeleteAction_PropertyChanged);
            AppStatus.PlayerAllDeleteAction.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AppStatus_PlayerAllDeleteAction_PropertyChanged);

            AppStatus.PlayerAutoPositionAction.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(AppStatus_PlayerAutoPositionAction_PropertyChanged);
            AppStatus.PlayerAutoPositionAction.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AppStatus_PlayerAutoPositionAction_PropertyChanged);

            AppStatus.PlayerPositionAllClearAction.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(AppStatus_PlayerPositionAllClearAction_PropertyChanged);
            AppStatus.PlayerPositionAllClearAction.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AppStatus_PlayerPositionAllClearAction_PropertyChanged);

            GameResultMethod.GameResultChange -= new System.EventHandler(GameResultMethod_GameResultChange);
            GameResultMethod.GameResultChange += new System.EventHandler(GameResultMethod_GameResultChange);

            AppStatus.PlayerReLocationAction.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(AppStatus_PlayerRelocationAction_PropertyChanged);
            AppStatus.PlayerReLocationAction.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AppStatus_PlayerRelocationAction_PropertyChanged);
            // Any change on AppStatus recomputes the step bar.
            AppStatus.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(AppStatus_PropertyChange);
            // Raised once by hand with a null property name so the step bar shows the current
            // status before any real change arrives.
            AppStatus_PropertyChange(AppStatus, new System.ComponentModel.PropertyChangedEventArgs(null));
        }

        #region VieModel通知のメソッド

        /// <summary>
        /// Each of these relays re-queries one command. That command's CanExecute depends on the
        /// action object's ActionProc being non-null, so a change on the action object must refresh
        /// the button.
        /// </summary>
        private void AppStatus_PlayerPositionAllClearAction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            PlayerPositionAllClearCommand.RaiseCanExecuteChanged();
        }

        private void AppStatus_PlayerAutoPositionAction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            PlayerAutoPositionCommand.RaiseCanExecuteChanged();
        }

        private void AppStatus_PlayerAllDeleteAction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            PlayerAllDeleteCommand.RaiseCanExecuteChanged();
        }

        private void AppStatus_PlayerSelectAction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            PlayerSelectCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Playoff availability depends on how many matches remain, so every game result change
        /// re-queries PlayoffCommand.
        /// </summary>
        private void GameResultMethod_GameResultChange(object sender, System.EventArgs e)
        {
            PlayoffCommand.RaiseCanExecuteChanged();
        }

        private void AppStatus_PlayerRelocationAction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            playerReLocationCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Recomputes all four steps from scratch. Every step is reset to Pending, then steps are
        /// completed in order and the first unmet one becomes Active. Example: file open, settings
        /// done, play not started gives steps 0 and 1 Completed, step 2 Active, step 3 Pending.
        /// With no file open, only step 0 is Active.
        /// </summary>
        private void AppStatus_PropertyChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // StepbarUserControlの状態を更新
            Steps.ToList().ForEach(
                x => { x.State = StepStateType.Pending; }
                );

            // 1:ファイル設定
            Steps[0].State = StepStateType.Active;

            // ファイルが設定されていない場合は、規定動作
            if (StringExtentions.IsNullOrEmpty(AppStatus.DataSource)) return;

            // [ファイル]⇒"編集中"
            Steps[0].State = StepStateType.Completed;

            // [設定]⇒"入力開始！"
            if (AppStatus.Settings == Consts.SettingNO)
            {
                // Settings are not finished, so the game-start step and later steps stay Pending.
                Steps[1].State = StepStateType.Active;
                return;
            }

            // [設定]⇒"編集中"
            Steps[1].State = StepStateType.Completed;

            // [試合開始]⇒"入力開始！"
            if (AppStatus.GameStart == Consts.NotGameStart)
            {
                // Play has not started, so the progress step stays Pending.
                Steps[2].State = StepStateType.Active;
                return;
            }

            // [試合開始]⇒"編集中"
            Steps[2].State = StepStateType.Completed;

            // [試合状況]⇒"編集中"
            Steps[3].State = StepStateType.Completed;

        }
        #endregion

        #region アプリ情報、問い合わせメールのCommand

        /// <summary> アプリ情報 プロパティ </summary>
        public bool IsOpenPopupInfo
        {
            get { return isOpenPopupInfo; }
            set
            {
                SetProperty(ref isOpenPopupInfo, value);
                // The field goes back to false right after the change is raised. Bindings read
                // true during the notification, and the next assignment of true differs again, so
                // each AppInfoDialog click notifies anew.
                isOpenPopupInfo = false;
            }
        }

        private DelegateCommand mailStartCommand;
        /// <summary>
        /// サポートメールを送信するコマンド
        /// </summary>
        public DelegateCommand MailStartCommand =>
            mailStartCommand ?? (mailStartCommand = new DelegateCommand(ExecuteMailStartCommand));

        void ExecuteMailStartCommand()
        {
            try
            {
                // UseShellExecute hands the mailto URI to the shell's default handler, which
                // Process.Start needs on .NET for a URI. Any failure, such as no handler being
                // registered, is only logged.
                Process.Start(new ProcessStartInfo("mailto:support@contact.example") { UseShellExecute = true });
            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
            }
        }


        #endregion

        #region ライセンスインストール

        private DelegateCommand licenseCommand;
        /// <summary>
        /// ライセンスをインストールするコマンド
        /// </summary>
        public DelegateCommand LicenseCommand =>
            licenseCommand ?? (licenseCommand = new DelegateCommand(ExecuteLicenseCommand));

        /// <summary>
        /// With a valid license, the user is told so. Only when DataSource equals the empty string
        /// may the user clear it by registering an empty license, after which the entry loop opens.
        /// Without a valid license, the entry loop opens at once.
        /// </summary>
        private void ExecuteLicenseCommand()
        {
            if (LicenseMethod.Check())
            {
                DialogService.ShowMessageInfo(Resources.License_Activated);
                if (DataSource == "")
                {
                    if (DialogService.ShowMessageQuestion(Resources.License_Clear).Result == ButtonResult.OK)
                    {
                        LicenseMethod.Regist("");
                        LicenseCheck();
                    }
                }
            }
            else
            {
                LicenseCheck();
            }
        }

        private void LicenseCheck()
        {
            // Shows the license dialog again until the user cancels or enters a key that passes
            // LicenseMethod.Check. Each rejected key shows an error and loops.
            while (true)
            {
                IDialogResult dlgResult = null;
                DialogService.ShowDialog("UcLicense", null, r => dlgResult = r);
                // A null result means the callback never ran. It is treated like a cancel, so the
                // loop cannot spin without user input.
                if (dlgResult == null || dlgResult.Result != ButtonResult.OK)
                {
                    return;
                }
                // The dialog returns the entered key under the parameter name "lic", and it is
                // logged before the check.
                var lic = dlgResult.Parameters.GetValue<string>("lic");
                Log.Info("check License : " + lic);
                if (LicenseMethod.Check(lic))
                {
                    LicenseMethod.Regist(lic);
                    DialogService.ShowMessageInfo(Resources.LicenseOk);
                    return;
                }
                else
                {
                    DialogService.ShowMessageErr(Resources.LicenseError);
                }
            }
        }

        #endregion

        #region フレーム切り替えのコマンド

        /// <summary>
        /// Re-queried when DataSource or Settings raises a change. CanSetMainFrame allows "base"
        /// once a file is open, and allows the result frames only after settings are complete and
        /// play has started. Every other key, "blank" included, needs settings to be complete.
        /// </summary>
        private DelegateCommand<string> _mainFrameChange;
        /// <summary>
        /// フレーム切り替え Command
        /// </summary>
        public DelegateCommand<string> MainFrameChange =>
            _mainFrameChange ?? (_mainFrameChange =
            new DelegateCommand<string>(
                SetMainFrame
                , CanSetMainFrame)
                .ObservesProperty(() => DataSource)
                .ObservesProperty(() => Settings));
        /// <summary>
        /// Navigates "UcArea" to the view for idx, then sets the window size limits and toolbar
        /// flags for that frame. Any frame but "blank" is refused with a message while no file is
        /// open. idx must be a key of _mainFrameSources, because the dictionary indexer throws on
        /// an unknown key.
        /// </summary>
        private void SetMainFrame(string idx)
        {
            if (idx != "blank" && string.IsNullOrEmpty(AppStatus.DataSource))
            {
                DialogService.ShowMessageExclamation(Resources.MainWindow_E002, AppStatus.AppName);
                return;
            }
            // MainFrameIndex is set before navigation, so the commands observing it re-query with
            // the new frame.
            MainFrameIndex = idx;
            RegionManager.RequestNavigate("UcArea", _mainFrameSources[idx]);

            // 印刷ボタン制御
            CardPrintEnabled = true;

            // ウィンドウサイズ制御
            switch (idx)
            {
                // Equal min and max pin the width. Example: "resultYotei" with classes in use gets
                // 1090 for both limits and a height of 800, or 1000 without classes. Only "base"
                // also sets WindowWidth; the other frames change the limits and, in most cases,
                // the height.
                case "base":
                    WindowWidth = 800;
                    WindowMinWidth = 800;
                    WindowMaxWidth = 800;
                    break;
                case "player":
                    WindowMinWidth = 1000;
                    WindowMaxWidth = 1000;
                    WindowHeight = 800;
                    break;
                case "resultYotei":
                    if (BaseSetting.UseClass == UseClassStatus.Use)
                    {
                        WindowMinWidth = 1090;
                        WindowMaxWidth = 1090;
                    }
                    else
                    {
                        WindowMinWidth = 1000;
                        WindowMaxWidth = 1000;
                    }
                    WindowHeight = 800;
                    break;
                case "endGame":
                    if (BaseSetting.UseClass == UseClassStatus.Use)
                    {
                        WindowMinWidth = 990;
                        WindowMaxWidth = 990;
                    }
                    else
                    {
                        WindowMinWidth = 900;
                        WindowMaxWidth = 900;
                    }
                    WindowHeight = 800;
                    break;
                case "tmTable":
                    WindowMinWidth = 800;
                    WindowMaxWidth = 1200;
                    WindowHeight = 800;
                    break;
                // This case and the default leave WindowHeight as it was.
                case "resultRunning":
                    if (BaseSetting.UseClass == UseClassStatus.Use)
                    {
                        WindowMinWidth = 1290;
                        WindowMaxWidth = 1290;
                    }
                    else
                    {
                        WindowMinWidth = 1200;
                        WindowMaxWidth = 1200;
                    }
                    break;
                default:
                    WindowMinWidth = 800;
                    WindowMaxWidth = 800;
                    break;
            }

            //ボタン制御
            DataOperationVisibility = idx == "player";
            // Player data buttons show only on the player list and the print checkbox only on list
            // or table frames. The settings-complete and game-start buttons show only on their own
            // frame while that step is still open.
            PlayerOperationsVisibility = idx == "player";
            PrintCheckBoxEnabled = idx == "resultYotei" || idx == "resultRunning" || idx == "tmTable";
            IsBtnSettingOkVisibility = idx == "base" && AppStatus.Settings == Consts.SettingNO;
            IsBtnGameStartVisibility = idx == "player" && AppStatus.GameStart == Consts.NotGameStart;
        }

        /// <summary>
        /// フレームを移動できるかの判定、原則[ファイル]を開いていれば移動可
        /// </summary>
        private bool CanSetMainFrame(string param) => param switch
        {
            "base"
                => !string.IsNullOrEmpty(AppStatus.DataSource),
            "resultYotei" or "resultRunning" or "endGame"
                => AppStatus.Settings == Consts.SettingOK &&
                    AppStatus.GameStart == Consts.GameStart,
            _
                => AppStatus.Settings == Consts.SettingOK,
        };

        #endregion

        #region その他画面起動のコマンド

        private DelegateCommand speakSettingCommand;
        /// <summary>
        /// スピーク設定画面起動
        /// </summary>
        public DelegateCommand SpeakSettingCommand =>
            speakSettingCommand ?? (speakSettingCommand = new DelegateCommand(ExecuteSpeakSettingCommand, CanExecuteSpeakSettingCommand)
                .ObservesProperty(() => DataSource));


        /// <summary>
        /// Resolves a new ISpeakCtrlInfo on each call and points its settings path at the app's
        /// local data folder before the dialog shows it.
        /// </summary>
        void ExecuteSpeakSettingCommand()
        {
            var speakCtrl = Container.Resolve<SpeakCtrl.Models.ISpeakCtrlInfo>();
            speakCtrl.SettingPath = Consts.LocalAppDirPath();
            DialogService.ShowSpeakInfo(speakCtrl);
        }

        bool CanExecuteSpeakSettingCommand()
        {
            return true;
        }

        #endregion



        #region 設定完了ボタンのコマンド

        private DelegateCommand btnSettingOkCommand;
        /// <summary>
        /// 設定完了ボタンの Command
        /// </summary>
        public DelegateCommand BtnSettingOkCommand =>
            btnSettingOkCommand ?? (btnSettingOkCommand = new DelegateCommand(ExecuteBtnSettingOkCommand, CanExecuteBtnSettingOkCommand)
                .ObservesProperty(() => MainFrameIndex)
                .ObservesProperty(() => Settings));

        /// <summary>
        /// Finishes the base settings. It validates, asks for confirmation, and writes them through
        /// SetBaseSettings under a running dialog. On success it marks settings complete, saves the
        /// status, enables printing and lets InitMainFrame pick the next frame from the updated
        /// status.
        /// </summary>
        void ExecuteBtnSettingOkCommand()
        {
            // Repeats the CanExecute frame rule, so a direct Execute call on another frame does
            // nothing.
            if (MainFrameIndex != "base")
            {
                return;
            }
            if (BaseSetting.HasErrors)
            {
                DialogService.ShowMessageExclamation(Resources.MainWindow_E010, AppStatus.AppName);
                return;
            }

            if (BaseSetting.UseClass == UseClassStatus.Use)
            {
                // クラス設定ありの場合はクラスの必須チェック
                // 選手データがない場合にはクラスエラーを検出しないため、ここで行う
                if (PlayerLankMethod.SelectAllData2List().Count == 0)
                {
                    DialogService.ShowMessageExclamation(Resources.MainWindow_E011, AppStatus.AppName);
                    return;
                }
                // クラスのチェック
                if (BaseSetting.ClassHasError)
                {
                    DialogService.ShowMessageExclamation(Resources.MainWindow_E017, AppStatus.AppName);
                    return;
                }
            }

            if (DialogService.ShowMessageQuestion(Resources.MainWindow_Q001, AppStatus.AppName).Result == ButtonResult.Cancel)
            {
                return;
            }

            // ShowDialogRunning receives SetBaseSettings as a parameterless delegate. The
            // delegate's bool comes back through the SetBaseSettingsReturn field, which is read as
            // soon as the call returns.
            DialogService.ShowDialogRunning(SetBaseSettings);
            if (SetBaseSettingsReturn)
            {
                try
                {
                    // 画面項目制御                
                    Settings = Consts.SettingOK;

                    // 試合状況制御
                    AppStatusMethod.SetValue(AppStatus);

                    // 印刷ボタン制御
                    CardPrintEnabled = true;

                    // Clears the flag that ExecuteNewCopyCommand sets to true.
                    BaseSetting.PlayerInfoLeave = false;

                    DialogService.ShowMessageInfo(Resources.MainWindow_I001, AppStatus.AppName);
                    InitMainFrame();
                }
                catch (SQLiteException)
                {
                    // Only SQLite errors raised while saving the completed status are reported
                    // here; other exceptions propagate.
                    DialogService.ShowMessageErr(Resources.MainWindow_E012, AppStatus.AppName);
                }

            }
            else
            {
                DialogService.ShowMessageErr(Resources.MainWindow_E013, AppStatus.AppName);
            }
        }

        /// <summary>
        /// Enabled only on the base frame, while settings are unfinished and BaseSetting reports no
        /// errors.
        /// </summary>
        bool CanExecuteBtnSettingOkCommand()
        {
            return !BaseSetting.HasErrors && AppStatus.Settings == Consts.SettingNO && MainFrameIndex == "base";
        }

        /// <summary>
        /// Result slot written by SetBaseSettings and read by ExecuteBtnSettingOkCommand.
        /// </summary>
        private bool SetBaseSettingsReturn;
        private void SetBaseSettings()
        {
            SetBaseSettingsReturn = BaseSettingMethod.SetBaseSettings();
        }
        #endregion

        #region 「競技開始」ボタンのコマンド

        private DelegateCommand btnPlaceOkCommand;
        /// <summary>
        /// 競技開始ボタンの Command
        /// </summary>
        public DelegateCommand BtnPlaceOkCommand =>
            btnPlaceOkCommand ?? (btnPlaceOkCommand = new DelegateCommand(ExecuteBtnPlaceOkCommand, CanExecuteBtnPlaceOkCommand)
                .ObservesProperty(() => Settings)
                .ObservesProperty(() => MainFrameIndex));

        /// <summary>
        /// Refuses to start while any box row from GetW1BoxDataSelect that is not a free space
        /// still has no player. It then asks for confirmation, worded for class or no-class use,
        /// and records the start of play.
        /// </summary>
        void ExecuteBtnPlaceOkCommand()
        {
            bool exists = false;
            foreach (var x in BoxDataMethod.GetW1BoxDataSelect())
            {
                if (x.FreeSpace == FreeSpace.NotFreeSpace && x.PlayerNo == Consts.PlayerNotSet)
                {
                    exists = true;
                    break;
                }
            }

            if (exists)
            {
                DialogService.ShowMessageExclamation(Resources.MainWindow_E016, AppStatus.AppName);
                return;
            }

            string txt = (BaseSetting.UseClass == UseClassStatus.Use)
                ? Resources.MainWindow_Q003
                : Resources.MainWindow_Q002;
            if (DialogService.ShowMessageQuestion(txt, AppStatus.AppName).Result == ButtonResult.Cancel)
            {
                return;
            }
            try
            {
                // GameStart is set on the shared status before SetValue, so the saved status
                // includes it. Assigning Settings afterwards notifies every command that observes
                // Settings.
                AppStatus.GameStart = Consts.GameStart;
                AppStatusMethod.SetValue(AppStatus);
                Settings = Consts.GameStart;
                InitMainFrame();
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so it still reaches the caller.
                Log.Error(ex);
                throw;
            }

        }

        /// <summary>
        /// Allowed only on the player list, after settings are complete and before play starts.
        /// </summary>
        bool CanExecuteBtnPlaceOkCommand()
        {
            return AppStatus.Settings == Consts.SettingOK &&
                AppStatus.GameStart == Consts.NotGameStart &&
                MainFrameIndex == "player";
        }

        #endregion

        #region 「再設定する」ボタンのコマンド

        /// <summary>
        /// Observes Settings but not GameStart. It re-queries after play starts only because
        /// ExecuteBtnPlaceOkCommand also assigns Settings.
        /// </summary>
        private DelegateCommand btnReSettingCommand;
        /// <summary>
        /// 再設定するボタンの Command
        /// </summary>
        public DelegateCommand BtnReSettingCommand =>
            btnReSettingCommand ?? (btnReSettingCommand = new DelegateCommand(ExecuteBtnReSettingCommand, CanExecuteBtnReSettingCommand)
                .ObservesProperty(() => Settings));

        /// <summary>
        /// Reopens settings. Assigning SettingNO also writes AppStatus, the status is saved, and
        /// InitMainFrame then returns to the base frame.
        /// </summary>
        void ExecuteBtnReSettingCommand()
        {
            if (DialogService.ShowMessageQuestion(Resources.MainWindow_Q004, AppStatus.AppName).Result == ButtonResult.Cancel)
            {
                return;
            }

            Settings = Consts.SettingNO;

            // 試合状況制御
            AppStatusMethod.SetValue(AppStatus);

            //画面項目制御
            InitMainFrame();
        }

        bool CanExecuteBtnReSettingCommand()
        {
            // 再設定不可は、設定完了且つ試合開始
            return AppStatus.Settings == Consts.SettingOK &&
                    AppStatus.GameStart == Consts.NotGameStart;
        }

        #endregion

        #region リボンCSV出力のコマンド

        private DelegateCommand playerDataCsvOutput;

        /// <summary> リボンメニュー プレイヤーデータ CSV出力 ボタン デリゲート </summary>
        public DelegateCommand PlayerDataCsvOutput =>
            playerDataCsvOutput ?? (playerDataCsvOutput = new DelegateCommand(ExecutePlayerDataCsvOutput));

        /// <summary> リボンメニュー プレイヤーデータ CSV出力 ボタン </summary>
        /// <remarks>プレイヤーデータをCSVに出力します。</remarks>
        void ExecutePlayerDataCsvOutput()
        {

            // 保存ダイアログを表示するインスタンスを生成。
            using CommonOpenFileDialog SaveFileDialog = new CommonOpenFileDialog();
            // ダイアログのタイトルを設定。
            SaveFileDialog.Filters.Add(new CommonFileDialogFilter(Resources.CsvFillterName, Resources.CsvFillter));
            SaveFileDialog.Title = Resources.CsvFileSelectText;
            SaveFileDialog.RestoreDirectory = true;

            // ここから処理 ダイアログを表示
            if (SaveFileDialog.ShowDialog() != CommonFileDialogResult.OK)
                return;
            // An open-file dialog serves as the save picker, so the extension is forced
            // afterwards. Example: "list.txt" becomes "list.csv" and "list" gets ".csv" added,
            // while "LIST.CSV" is kept because the comparison ignores case.
            string fileName = SaveFileDialog.FileName;
            if (!string.Equals(Path.GetExtension(SaveFileDialog.FileName), ".csv", StringComparison.OrdinalIgnoreCase))
            {
                fileName = Path.ChangeExtension(SaveFileDialog.FileName, ".csv");
            }
            Log.Info("PlayerData Output Csv File : " + fileName);
            // CsvOutput reports success as a bool, and a failure shows a fixed error message.
            if (PlayerDataMethod.CsvOutput(fileName, PlayerDataSync.CsvOutputPlayoffSelect))
            {
                DialogService.ShowMessageInfo(Resources.MainWindow_I002, AppStatus.AppName);
            }
            else
            {
                DialogService.ShowMessageErr(Resources.MainWindow_E014, AppStatus.AppName);
            }
        }
        #endregion

        #region リボンCSV読込のコマンド

        private DelegateCommand playerDataCsvInput;

        /// <summary> リボンメニュー プレイヤーデータ CSV読込 ボタン デリゲート </summary>
        public DelegateCommand PlayerDataCsvInput =>
            playerDataCsvInput ?? (playerDataCsvInput = new DelegateCommand(ExecutePlayerDataCsvInput));

        /// <summary> リボンメニュー プレイヤーデータ CSV読込 ボタン </summary>
        /// <remarks>CSVからプレイヤーデータを読込ます。</remarks>
        void ExecutePlayerDataCsvInput()
        {

            // ファイルダイアログを表示するインスタンスを生成。
            using CommonOpenFileDialog OpenFileDialog = new CommonOpenFileDialog();
            // ダイアログのタイトルを設定。
            OpenFileDialog.Filters.Add(new CommonFileDialogFilter(Resources.CsvFillterName, Resources.CsvFillter));
            OpenFileDialog.Title = Resources.CsvFileSelectText;
            OpenFileDialog.RestoreDirectory = true;

            // ここから処理 ダイアログを表示
            if (OpenFileDialog.ShowDialog() != CommonFileDialogResult.OK)
                return;
            string filePath = OpenFileDialog.FileName;
            Log.Info("PlayerData Input Csv File : " + filePath);
            // CsvInput can fill errMessage by reference with its own text. When it leaves the
            // message empty, the fixed resource message is shown instead.
            string errMessage = "";
            if (PlayerDataMethod.CsvInput(filePath, ref errMessage))
            {
                // Set only after a successful import, so a failed import leaves the shared flag as
                // it was.
                PlayerDataSync.DataSync = true;
                DialogService.ShowMessageInfo(Resources.MainWindow_I003, AppStatus.AppName);
            }
            else
            {
                if (errMessage.IsNullOrEmpty())
                {
                    errMessage = Resources.MainWindow_E015;
                }
                DialogService.ShowMessageErr(errMessage, AppStatus.AppName);
            }
        }
        #endregion

        #region 閉じるボタンのコマンド

        /// <summary>
        /// Closing the window runs Dispose, which closes the shared database connection.
        /// </summary>
        private DelegateCommand windowClose;
        public DelegateCommand WindowClose =>
            windowClose ?? (windowClose = new DelegateCommand(Dispose));

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path does work: it logs, then closes the connection before disposing
        /// it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            Log.Info("MainWindow Dispose Called!");
            DbConnection.Close();
            DbConnection.Dispose();
        }
        #endregion

        #region 開くボタンのコマンド

        private DelegateCommand fileOpen;

        /// <summary> リボンメニュー 開く ボタン デリゲート </summary>
        public DelegateCommand FileOpen =>
            fileOpen ?? (fileOpen = new DelegateCommand(DataFileOpen));

        /// <summary> リボンメニュー 開く ボタン </summary>
        /// <remarks>データファイルを開きます。</remarks>
        async void DataFileOpen()
        {

            // ファイルダイアログを表示するインスタンスを生成。
            using CommonOpenFileDialog dialog = new CommonOpenFileDialog();
            // ダイアログのタイトルを設定。
            dialog.Filters.Add(new CommonFileDialogFilter(Resources.DataFillterName, Resources.DataFileFillter));
            dialog.Title = Resources.DataFileSelectText;
            dialog.RestoreDirectory = true;

            // ここから処理 ダイアログを表示
            if (dialog.ShowDialog() != CommonFileDialogResult.OK)
                return;
            string filePath = dialog.FileName;
            Log.Info("select file : " + filePath);

            // The dialog's chosen path goes through the same open routine that the command line
            // and the recent list use.
            await DataFileOpenRtn(filePath);
        }

        /// <summary>
        /// Opens an existing data file. It points DataSource and DbCommon at it, loads the base
        /// settings, applies the license rule on game formats and upgrades an older schema. It then
        /// loads the shared status, records the file as recently used and moves to the frame
        /// InitMainFrame picks. A missing file, an unlicensed format or a refused version leaves
        /// early with a message.
        /// </summary>
        async Task DataFileOpenRtn(string filePath)
        {
            if (!File.Exists(filePath))
            {
                DialogService.ShowMessageErr(Resources.MainWindow_E007, AppStatus.AppName);
                return;
            }
            try
            {
                // 閉じボタンを使う時には接続を閉じる必要がある
                BaseSettingMethod.DatabaseClose();
                // Both paths are set before any database read below. The DataSource setter also
                // updates AppStatus.
                DataSource = filePath;
                DbCommon.DataSource = filePath;

                // Switches to the blank frame before the new file's data is loaded.
                SetMainFrame("blank");

                // 基本設定取得
                BaseSettingMethod.GetBaseSetting(BaseSetting);

                // Without a valid license, only files whose GameFormat is "2S" or "4S" open. Any
                // other format clears every path and the settings status and resets the title,
                // leaving no file open.
                if (!LicenseMethod.Check() &&
                    (BaseSetting.GameFormat != "2S") &&
                    (BaseSetting.GameFormat != "4S"))
                {
                    DialogService.ShowMessageErr(Resources.LicenseNoOpenFile, AppStatus.AppName);

                    DataSource = "";
                    DbCommon.DataSource = "";
                    AppStatus.DataSource = "";
                    AppStatus.Settings = Consts.SettingNO;
                    BaseSetting.GameName = "";
                    Title = AppStatus.AppName + " ";
                    return;
                }

                //DBバージョンチェック
                if (!DbVersionMethod.DbVersionCheck(Consts.DbVersion))
                {
                    // Reached when the stored version does not pass DbVersionCheck against
                    // Consts.DbVersion. If DbVersionCheckBefore accepts it, the embedded alter
                    // script upgrades the tables in place; otherwise the file is refused and the
                    // paths cleared.
                    if (DbVersionMethod.DbVersionCheckBefore(Consts.DbVersion))
                    {
                        // テーブル更新実行
                        using StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("TMApp.Resources.TM-App-TableAlter.sql"), Encoding.GetEncoding("UTF-8"));
                        // The script is a manifest resource of this assembly read as UTF-8.
                        // GetManifestResourceStream returns null when the resource name does not
                        // match, and the StreamReader then throws.
                        string? sql = sr.ReadToEnd();
                        try
                        {
                            // DbAlter returns a success flag and a message, and a failed upgrade
                            // shows that message unchanged.
                            var (isSuccess, message) = DbConnection.DbAlter(sql);
                            if (!isSuccess)
                            {
                                Log.Error(message);
                                DialogService.ShowMessageErr(message);
                                return;
                            }
                        }
                        catch (UnauthorizedAccessException)
                        {
                            DialogService.ShowMessageErr("アクセス権限の無いフォルダです。別のフォルダを指定してください。");
                            return;
                        }
                    }
                    else
                    {
                        DialogService.ShowMessageErr(Resources.MainWindow_E008, AppStatus.AppName);
                        DataSource = "";
                        DbCommon.DataSource = "";
                        return;
                    }
                }

                // The status is read from the opened file after the version handling. Assigning
                // Settings from it then re-queries every command that observes Settings.
                AppStatusMethod.GetValue(AppStatus);

                Settings = AppStatus.Settings;

                // The file moves to the top of the recent list, which is then saved with the app
                // settings.
                UsedFilesUpdate(filePath);

                Consts.SaveAppSettings(Log, AppSettings);

                // The title shows the app name and the file name without its folder.
                Title = AppStatus.AppName + " [ " + Path.GetFileName(filePath) + " ]";

                // 試合状況に応じたフレーム移動
                InitMainFrame();

                Log.Info("DataFileOpenRtn OK.");
            }
            catch (SQLiteException ex)
            {
                // On an SQLite error, both paths are cleared, so the commands that need an open
                // file turn off.
                Log.Error(ex);
                DataSource = "";
                DbCommon.DataSource = "";
                DialogService.ShowMessageErr(Resources.MainWindow_E009, AppStatus.AppName);
            }
            // 認証エラーは無視する
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// データファイルが存在するかの判定を行い、存在する場合は初期フレームを移動する。
        /// </summary>
        private void InitMainFrame()
        {
            // Picks the frame from shared status in this order. With no file it shows blank; with
            // settings open, base; once play has started, the match progress list with its ribbon
            // tab; otherwise, the player list.
            if (StringExtentions.IsNullOrEmpty(AppStatus.DataSource))
            {
                SetMainFrame("blank");
                RibbonTabIdx = RibbonTabType.Home;
            }
            else if (AppStatus.Settings == Consts.SettingNO)
            {
                SetMainFrame("base");
                RibbonTabIdx = RibbonTabType.Home;
            }
            else if (AppStatus.GameStart == Consts.GameStart)
            {
                SetMainFrame("resultYotei");
                RibbonTabIdx = RibbonTabType.MatchProgress;
            }
            else
            {
                SetMainFrame("player");
                RibbonTabIdx = RibbonTabType.Home;
            }
        }

        #endregion

        #region 新規ボタンのコマンド

        private DelegateCommand fileNew;

        /// <summary> リボンメニュー 新規 ボタン デリゲート </summary>
        public DelegateCommand FileNew =>
            fileNew ?? (fileNew = new DelegateCommand(DataFileNew));

        /// <summary> リボンメニュー 新規 ボタン </summary>
        /// <remarks>データファイルを新規に作成します。</remarks>
        void DataFileNew()
        {

            // 保存ダイアログを表示するインスタンスを生成。
            using CommonOpenFileDialog SaveFileDialog = new CommonOpenFileDialog();
            // ダイアログのタイトルを設定。
            SaveFileDialog.Title = Resources.SaveFileDialog_Title;
            SaveFileDialog.DefaultExtension = "tmapp";
            SaveFileDialog.RestoreDirectory = true;

            // ここから処理 ダイアログを表示
            if (SaveFileDialog.ShowDialog() != CommonFileDialogResult.OK)
                return;

            // Pathのリセット処理
            DataSource = "";
            // Every path and the settings status are reset before the new file is created, so
            // nothing still points at the previous file.
            DbCommon.DataSource = "";
            AppStatus.DataSource = "";
            AppStatus.Settings = Consts.SettingNO;
            BaseSetting.GameName = "";
            Title = AppStatus.AppName + " ";

            DataFileNewRtn(SaveFileDialog.FileName);
        }

        /// <summary>
        /// Creates a database at filePath from the embedded create script and loads its status and
        /// base settings. It writes default base settings, records the file as recently used and
        /// moves to the frame InitMainFrame picks. A create failure or a denied folder stops with a
        /// message.
        /// </summary>
        private void DataFileNewRtn(string filePath)
        {
            // 閉じボタンを使う時には接続を閉じる必要がある
            AppStatusMethod.DbClose();

            // 新規ボタンを使う時にもフレームを完了に
            SetMainFrame("blank");

            Log.Info("out file : " + filePath);
            // Paths are set before creation, so they already name the new file when DbCreate and
            // the reads below run.
            DataSource = filePath;
            DbCommon.DataSource = filePath;
            // 新規にデータベースを作成する
            using StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("TMApp.Resources.TM-App-TableCreate.sql"), Encoding.GetEncoding("UTF-8"));
            string? sql = sr.ReadToEnd();
            try
            {
                // DbCreate returns a success flag and a message. An UnauthorizedAccessException
                // from a folder that cannot be written gets its own message.
                var (isSuccess, message) = DbConnection.DbCreate(filePath, sql);
                if (!isSuccess)
                {
                    Log.Error(message);
                    DialogService.ShowMessageErr(message);
                    return;
                }
            }
            catch (UnauthorizedAccessException)
            {
                DialogService.ShowMessageErr("アクセス権限の無いフォルダです。別のフォルダを指定してください。");
                return;
            }

            // Status and base settings are read back from the new database, then the defaults
            // below overwrite the base settings and SaveValue stores them.
            AppStatusMethod.GetValue(AppStatus);

            // 基本設定取得
            BaseSettingMethod.GetBaseSetting(BaseSetting);

            // 初期値をセットしDBに保存する
            // 大会名はブランクがよい
            BaseSetting.GameName = "";

            // ホール名はブランクがよい
            BaseSetting.HoleName = "";

            // 開催日はシステム日付
            BaseSetting.FromDay = DateTime.Now;
            // Both the start and end day default to the current date and time.
            BaseSetting.ToDay = DateTime.Now;

            // 組数は 1 
            BaseSetting.Groups = 1;

            // 試合形式は スクラッチ
            BaseSetting.GameFormat = "2S";

            // 組合せの優先は試合番号順
            BaseSetting.GameMatchOrder = GameMatchOrderPriority.GameNumber;

            // 残り数は1位のみ
            BaseSetting.Remaining = 1;

            // プレイオフ はプレイオフ無し
            BaseSetting.Playoff = PlayoffStatus.No;

            // クラス設定はクラス不使用
            BaseSetting.UseClass = UseClassStatus.NotUse;

            // 競技場名はテーブル
            BaseSetting.PlaceName = "テーブル";

            // 上記の値を保存する
            BaseSettingMethod.SaveValue(BaseSetting);

            // Assigning Settings from the loaded status re-queries the observing commands for the
            // new file.
            Settings = AppStatus.Settings;

            // 最終使用リストを更新する
            UsedFilesUpdate(filePath);
            Consts.SaveAppSettings(Log, AppSettings);

            // 試合状況に応じたフレーム移動
            InitMainFrame();

            // Unlike the open path, the title is set after navigation, but both show the app name
            // and the bare file name.
            Title = AppStatus.AppName + " [ " + Path.GetFileName(filePath) + " ]";

        }


        /// <summary>
        /// Keeps the recent-file list newest first with no duplicates. Example with a maximum of 3:
        /// opening b on [a, b, c] gives [b, a, c], and opening d on [a, b, c] drops c and gives [d,
        /// a, b]. Matching is an exact, case-sensitive string comparison.
        /// </summary>
        void UsedFilesUpdate(string filePath)
        {
            // 最終使用リストの更新
            string exists = AppSettings.UsedFiles.FilePath.FirstOrDefault(x => x == filePath);
            if (exists != null)
            {
                AppSettings.UsedFiles.FilePath.Remove(exists);
            }

            // リストの数が最大数に達していたら末尾を削除してから追加
            if (AppSettings.UsedFiles.FilePath.Count >= Consts.UsedFilesMax)
            {
                AppSettings.UsedFiles.FilePath.RemoveAt(AppSettings.UsedFiles.FilePath.Count - 1);
            }
            AppSettings.UsedFiles.FilePath.Insert(0, filePath);
            // A new collection is assigned instead of editing FilePathList in place, so the bound
            // list is replaced through the setter's change notification.
            FilePathList = new ObservableCollection<string>(AppSettings.UsedFiles.FilePath);
        }

        #endregion

        #region 終了ボタンのコマンド

        private DelegateCommand shutDown;

        /// <summary> リボンメニュー 終了 ボタン デリゲート </summary>
        public DelegateCommand AppShutDown =>
            shutDown ?? (shutDown = new DelegateCommand(ExecuteAppShutDown));

        /// <summary> リボンメニュー 終了 ボタン </summary>
        /// <remarks>アプリケーションを終了します。</remarks>
        void ExecuteAppShutDown()
        {
            Application.Current.Shutdown();
        }
        #endregion

        #region 印刷ボタンのコマンド

        /// <summary> 印刷 プロパティ </summary>
        private DelegateCommand cardPrintCommand;
        public DelegateCommand CardPrintCommand =>
            cardPrintCommand ?? (cardPrintCommand = new DelegateCommand(ExecuteCardPrintCommand));

        /// <summary>
        /// 印刷（プレビュー）ボタン処理
        /// </summary>
        void ExecuteCardPrintCommand()
        {
            // Printing is forced into preview mode. The current preview flag is saved here and
            // restored in finally, whether printing succeeds or fails.
            bool previewFlag = AppStatus.PrintPreview;          // 現状のプレビューフラグを保持
            try
            {
                Log.Info("印刷ボタン　コマンド実行");
                AppStatus.PrintPreview = true;
                CardPrint.CardPrintStart(null);
            }
            catch (Exception)
            {

                // The message depends on the flag as CardPrintStart left it: true means the
                // preview failed, and anything else means printing failed.
                if (AppStatus.PrintPreview)
                {
                    // プレビューが表示できない場合
                    Log.Error(Resources.ResultYotei_PreviewError_001);
                    DialogService.ShowMessageErr(Resources.ResultYotei_PreviewError_002);
                }
                else
                {
                    // 印刷が実行できない場合
                    Log.Error(Resources.ResultYotei_PreviewError_003);
                    DialogService.ShowMessageErr(Resources.ResultYotei_PreviewError_004);
                }
            }
            finally
            {
                AppStatus.PrintPreview = previewFlag;
            }
        }

        #endregion

        #region 競技選手選択のコマンド

        /// <summary>
        /// Each player action command below runs a delegate stored on an AppStatus action object.
        /// Its CanExecute requires that delegate to be set and settings to be complete, and the
        /// relay handlers above re-query it when the action object changes.
        /// </summary>
        private DelegateCommand playerSelectCommand;
        public DelegateCommand PlayerSelectCommand =>
            playerSelectCommand ?? (playerSelectCommand = new DelegateCommand(ExecutePlayerSelectCommand, CanExecutePlayerSelectCommand));


        void ExecutePlayerSelectCommand()
        {

            AppStatus.PlayerSelectAction.ActionProc();
        }

        /// <summary>
        /// Player selection also requires that play has started.
        /// </summary>
        bool CanExecutePlayerSelectCommand()
        {
            return AppStatus.Settings == Consts.SettingOK &&
                   AppStatus.GameStart == Consts.GameStart &&
                   AppStatus.PlayerSelectAction.ActionProc != null;

        }
        #endregion

        #region 選手データ全選択削除のコマンド

        private DelegateCommand playerAllDeleteCommand;
        public DelegateCommand PlayerAllDeleteCommand =>
            playerAllDeleteCommand ?? (playerAllDeleteCommand = new DelegateCommand(ExecutePlayerAllDeleteCommand, CanExecutePlayerAllDeleteCommand));


        void ExecutePlayerAllDeleteCommand()
        {
            AppStatus.PlayerAllDeleteAction.ActionProc();
        }

        bool CanExecutePlayerAllDeleteCommand()
        {
            return AppStatus.Settings == Consts.SettingOK &&
                   AppStatus.PlayerAllDeleteAction.ActionProc != null;
        }

        #endregion

        #region 選手位置自動配置のコマンド

        private DelegateCommand playerAutoPositionCommand;
        public DelegateCommand PlayerAutoPositionCommand =>
            playerAutoPositionCommand ?? (playerAutoPositionCommand = new DelegateCommand(ExecutePlayerAutoPositionCommand, CanExecutePlayerAutoPositionCommand));


        void ExecutePlayerAutoPositionCommand()
        {
            AppStatus.PlayerAutoPositionAction.ActionProc();
        }

        bool CanExecutePlayerAutoPositionCommand()
        {
            return AppStatus.Settings == Consts.SettingOK &&
                   AppStatus.PlayerAutoPositionAction.ActionProc != null;
        }

        #endregion

        #region 選手位置再配置のコマンド

        private DelegateCommand playerReLocationCommand;
        public DelegateCommand PlayerReLocationCommand =>
            playerReLocationCommand ?? (playerReLocationCommand = new DelegateCommand(ExecutePlayerReLocationCommand, CanExecutePlayerReLocationCommand));


        void ExecutePlayerReLocationCommand()
        {
            AppStatus.PlayerReLocationAction.ActionProc();
        }

        bool CanExecutePlayerReLocationCommand()
        {
            return AppStatus.Settings == Consts.SettingOK &&
                     AppStatus.PlayerReLocationAction.ActionProc != null;
        }

        #endregion

        #region 選手位置全解除のコマンド

        private DelegateCommand playerPositionAllClearCommand;
        public DelegateCommand PlayerPositionAllClearCommand =>
            playerPositionAllClearCommand ?? (playerPositionAllClearCommand = new DelegateCommand(ExecutePlayerPositionAllClearCommand, CanExecutePlayerPositionAllClearCommand));


        void ExecutePlayerPositionAllClearCommand()
        {
            AppStatus.PlayerPositionAllClearAction.ActionProc();
        }

        bool CanExecutePlayerPositionAllClearCommand()
        {
            return AppStatus.Settings == Consts.SettingOK &&
                        AppStatus.PlayerPositionAllClearAction.ActionProc != null;
        }

        #endregion

        #region プレイオフ設定のコマンド

        /// <summary>
        /// Re-queried when Settings changes and, through GameResultMethod_GameResultChange,
        /// whenever a game result changes.
        /// </summary>
        private DelegateCommand playoffCommand;
        public DelegateCommand PlayoffCommand =>
            playoffCommand ?? (playoffCommand = new DelegateCommand(ExecutePlayoffCommand, CanExecutePlayoffCommand).
                    ObservesProperty(() => Settings));


        /// <summary>
        /// Builds a playoff file. It copies the current data file to a chosen name, opens the copy
        /// and rewrites its base settings for a playoff. It then reopens settings, clears player
        /// positions, keeps only playoff players and moves to the frame InitMainFrame picks. The
        /// source file is only read by the copy.
        /// </summary>
        async void ExecutePlayoffCommand()
        {
            // 保存ダイアログを表示するインスタンスを生成。
            using CommonOpenFileDialog SaveFileDialog = new CommonOpenFileDialog();
            // ダイアログのタイトルを設定。
            SaveFileDialog.Title = Resources.SaveFileDialog_Title;
            SaveFileDialog.DefaultExtension = "tmapp";
            SaveFileDialog.RestoreDirectory = true;

            // ここから処理 ダイアログを表示
            if (SaveFileDialog.ShowDialog() != CommonFileDialogResult.OK)
                return;

            // 閉じボタンを使う時には接続を閉じる必要がある
            AppStatusMethod.DbClose();

            string filePath = SaveFileDialog.FileName;
            Log.Info("Playoff file : " + filePath);
            // File.Copy with overwrite replaces any existing target file, and the paths are then
            // switched to the copy.
            try
            {
                // filePathのファイルを現在有効なデータファイルで上書きする
                File.Copy(DataSource, filePath, true);

                // 有効なデータファイルを変更する
                DataSource = filePath;
                // The paths are switched before DataFileOpenRtn, which sets them again itself.
                DbCommon.DataSource = filePath;

                //　ファイルを開く
                await DataFileOpenRtn(filePath);

                // プレイオフ用に基本設定を変更
                BaseSetting.Groups = 1;
                // Applied after the open, so they overwrite the copy's own values: one group, one
                // remaining, format "2S" and playoff on. SaveValue then persists them.
                BaseSetting.Remaining = 1;
                BaseSetting.GameFormat = "2S";

                // プレイオフ設定をしておく
                BaseSetting.Playoff = PlayoffStatus.Yes;

                // 基本設定保存
                BaseSettingMethod.SaveValue(BaseSetting);

                //これが無いとクリア後に基本設定が活性化しないため Issue532
                Settings = Consts.SettingNO;
                // Settings open and play not started are saved together, so InitMainFrame sends
                // the user to the base frame of the playoff file.
                AppStatus.GameStart = Consts.NotGameStart;
                AppStatusMethod.SetValue(AppStatus);

                //Issue541 選手データの位置は全クリアしない
                PlayerDataMethod.ClearPosition();

                // 選手データをプレイオフ出場者のみにする
                PlayerDataMethod.SetPlayoff();

                // リボンタブの起動位置と画面位置を合わせる
                InitMainFrame();

                DialogService.ShowMessageInfo(Resources.MainWindow_PlayoffSetupEnd);
            }
            catch (ArgumentNullException argex)
            {
                // Catch order matters here. PathTooLongException derives from IOException and must
                // come first, and ArgumentNullException is taken before the filtered clause, which
                // therefore sees only other argument errors and NotSupportedException. Anything
                // else is logged and rethrown.
                Log.Error(argex);
                DialogService.ShowMessageErr(Resources.MainWindow_E006);
            }
            catch (InvalidOperationException invaopex)
            {
                Log.Error(invaopex);
                DialogService.ShowMessageErr(Resources.MainWindow_E006);
            }
            catch (UnauthorizedAccessException unauthex)
            {
                Log.Error(unauthex);
                DialogService.ShowMessageErr(Resources.MainWindow_E003);
            }
            catch (PathTooLongException pathex)
            {
                Log.Error(pathex);
                DialogService.ShowMessageErr(Resources.MainWindow_E005);
            }
            catch (IOException ioex)
            {
                Log.Error(ioex);
                DialogService.ShowMessageErr(Resources.MainWindow_E004);
            }
            catch (Exception ex) when (ex is NotSupportedException ||
                                       ex is ArgumentException)
            {
                // Path format errors show the save-dialog message without being logged.
                DialogService.ShowMessageErr(Resources.SaveFileDialog_Ex);
                return;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// Offered only after play has started, when no matches remain and at least two players
        /// qualify. An InvalidOperationException from those queries shows an error and disables the
        /// command.
        /// </summary>
        bool CanExecutePlayoffCommand()
        {
            try
            {
                return AppStatus.GameStart == Consts.GameStart &&
                       GameResultMethod.RemainingMatches() <= 0 &&
                       PlayerDataMethod.GetPlayoffTargetCount() >= 2;
            }
            catch (InvalidOperationException)
            {
                DialogService.ShowMessageErr(Resources.MainWindow_E001);
                return false;
            }
        }
        #endregion

        #region 使用リストのコマンド

        private DelegateCommand<string> usedFileSelectCommand;
        public DelegateCommand<string> UsedFileSelectCommand =>
            usedFileSelectCommand ?? (usedFileSelectCommand = new DelegateCommand<string>(ExecuteUsedFileSelectCommand));

        /// <summary>
        /// A path picked from the recent list goes through the normal open routine, so a file that
        /// no longer exists gets the missing-file message.
        /// </summary>
        async void ExecuteUsedFileSelectCommand(string path)
        {
            await DataFileOpenRtn(path);
        }
        #endregion

        #region 新規コピーのコマンド

        /// <summary>
        /// Re-queried when DataSource changes, and CanExecute only needs a file to be open.
        /// </summary>
        private DelegateCommand newCopyCommand;
        public DelegateCommand NewCopyCommand =>
            newCopyCommand ?? (newCopyCommand = new DelegateCommand(ExecuteNewCopyCommand, CanExecuteNewCopyCommand).
                    ObservesProperty(() => DataSource));

        //Issue541 選手データは削除しない
        async void ExecuteNewCopyCommand()
        {
            // 保存ダイアログを表示するインスタンスを生成。
            using CommonOpenFileDialog SaveFileDialog = new CommonOpenFileDialog();
            // ダイアログのタイトルを設定。
            SaveFileDialog.Title = Resources.SaveFileDialog_Title;
            SaveFileDialog.DefaultExtension = "tmapp";
            SaveFileDialog.RestoreDirectory = true;

            // ここから処理 ダイアログを表示
            if (SaveFileDialog.ShowDialog() != CommonFileDialogResult.OK)
                return;

            // 閉じボタンを使う時には接続を閉じる必要がある
            AppStatusMethod.DbClose();

            // Makes a fresh start from the current file. It copies the file to the chosen name,
            // opens it and turns playoff off. It then reopens settings, cleans the player data,
            // empties the box and game result tables, flags that base information must be entered
            // and shows the base frame.
            string filePath = SaveFileDialog.FileName;
            Log.Info("Playoff file : " + filePath);
            try
            {
                // File.Copy cannot copy a file onto itself. Choosing the current file therefore
                // skips the copy and resets that file in place.
                if (filePath != DataSource)
                {
                    // filePathのファイルを現在有効なデータファイルで上書きする
                    File.Copy(DataSource, filePath, true);

                    // 有効なデータファイルを変更する
                    DataSource = filePath;
                    DbCommon.DataSource = filePath;
                }

                //　ファイルを開く
                await DataFileOpenRtn(filePath);

                //通常通りに設定する
                BaseSetting.Playoff = PlayoffStatus.No;
                BaseSettingMethod.SaveValue(BaseSetting);

                //Issue714 新規保存・上書き保存選択時に選手の配置データが残るのでこの位置でクリアする
                Settings = Consts.SettingNO;
                // The status is saved as settings open and play not started before the tables are
                // emptied.
                AppStatus.GameStart = Consts.NotGameStart;
                AppStatusMethod.SetValue(AppStatus);
                PlayerDataMethod.Cleaning();
                BoxDataMethod.TruncateTable();
                // After both truncations the file keeps no box data and no game results.
                GameResultMethod.TruncateTable();

                //新規画面で強制的に基本情報を設定してもらう
                BaseSetting.PlayerInfoLeave = true;

                // 「基本情報」画面に遷移
                SetMainFrame("base");
            }
            catch (ArgumentNullException argex)
            {
                Log.Error(argex);
                DialogService.ShowMessageErr(Resources.MainWindow_E006);
            }
            catch (InvalidOperationException invaopex)
            {
                Log.Error(invaopex);
                DialogService.ShowMessageErr(Resources.MainWindow_E006);
            }
            catch (UnauthorizedAccessException unauthex)
            {
                Log.Error(unauthex);
                DialogService.ShowMessageErr(Resources.MainWindow_E003);
            }
            catch (PathTooLongException pathex)
            {
                Log.Error(pathex);
                DialogService.ShowMessageErr(Resources.MainWindow_E005);
            }
            catch (IOException ioex)
            {
                Log.Error(ioex);
                DialogService.ShowMessageErr(Resources.MainWindow_E004);
            }
            catch (Exception ex) when (ex is NotSupportedException ||
                                       ex is ArgumentException)
            {
                DialogService.ShowMessageErr(Resources.SaveFileDialog_Ex);
                return;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                throw;
            }
        }

        bool CanExecuteNewCopyCommand()
        {
            try
            {
                // Only checks that the shared status holds a non-empty path.
                return !StringExtentions.IsNullOrEmpty(AppStatus.DataSource);
            }
            catch (InvalidOperationException)
            {
                DialogService.ShowMessageErr(Resources.MainWindow_E001);
                return false;
            }
        }
        #endregion

        #region アプリ情報

        private DelegateCommand appInfoDialog;

        /// <summary> アプリ情報の表示フラグのセット </summary>
        public DelegateCommand AppInfoDialog =>
            appInfoDialog ?? (appInfoDialog = new DelegateCommand(ExecuteAppInfoDialog));

        /// <summary> アプリ情報の表示フラグのセット </summary>
        /// <remarks>アプリ情報の表示フラグのセットを行います。</remarks>
        void ExecuteAppInfoDialog()
        {
            // Assigning true reopens the info popup on each click, through the IsOpenPopupInfo
            // setter.
            IsOpenPopupInfo = true;
        }

        #endregion

        #region 手順書コマンド

        private DelegateCommand openManual;

        public DelegateCommand OpenManual =>
            openManual ?? (openManual = new DelegateCommand(ExecuteOpenManual));

        void ExecuteOpenManual()
        {
            // The manual is reached through a shortcut file beside the executable and launched
            // through the shell. A missing shortcut shows an error instead.
            string manualPath = Path.Combine(AppContext.BaseDirectory, "manual.lnk");

            if (File.Exists(manualPath))
            {
                Process.Start(new ProcessStartInfo(manualPath) { UseShellExecute = true });
            }
            else
            {
                DialogService.ShowMessageErr("手順書ショートカットが見つかりません。");
            }
        }

        #endregion
        #region ログ提出のコマンド

        private DelegateCommand exportSurveyFileCommand;
        public DelegateCommand ExportSurveyFileCommand =>
            exportSurveyFileCommand ?? (exportSurveyFileCommand = new DelegateCommand(ExecuteExportSurveyFileCommand));


        /// <summary>
        /// Packs the log and, when a file is open, a copy of the data file into TmApp.zip inside a
        /// chosen folder. Both files are first copied into a temporary folder, and the zip entries
        /// use the bare file names.
        /// </summary>
        void ExecuteExportSurveyFileCommand()
        {
            Log.MethodStart(nameof(ExecuteExportSurveyFileCommand));
            using CommonOpenFileDialog dlg = new CommonOpenFileDialog
            {
                Title = Resources.SaveFolderSelectText,
                IsFolderPicker = true,
            };
            if (dlg.ShowDialog() == CommonFileDialogResult.OK)
            {
                Log.Info("CommonFileDialogResult ok");
                string outputFolder = dlg.FileName;                                                     //選択したフォルダ
                string outputFile = Path.Combine(outputFolder, "TmApp.zip");                            //圧縮ファイル
                // The log is read from the app's local data folder under a fixed name.
                string logPath = Path.Combine(Consts.LocalAppDirPath(), "TM-App.log");                  //ログパス
                // The copies go to a folder of their own, so no file of the user's folder is
                // overwritten or deleted.
                string tempFolder = Directory.CreateTempSubdirectory().FullName;                      //一時フォルダ
                string logPathForSave = Path.Combine(tempFolder, "TM-App.log");                         //保存用のログパス
                // Empty when no data file is open, and the zip then holds the log alone.
                string dataPathForSave = StringExtentions.IsNullOrEmpty(DataSource) ? ""
                    : Path.Combine(tempFolder, Path.GetFileName(DataSource));                           //保存用の試合データパス
                try
                {
                    // ログファイルはファイルがのコピーをしてから圧縮する
                    if (!IsSamePath(logPath, logPathForSave))
                    {
                        // The same-path check prevents copying a file onto itself.
                        File.Copy(logPath, logPathForSave, true);
                    }
                    // Files to pack, starting with the log copy.
                    var files = new List<string>(1) { logPathForSave };
                    if (!StringExtentions.IsNullOrEmpty(dataPathForSave))
                    {
                        //ファイルが書き込み禁止の場合に対応するため、コピーをしてから圧縮する
                        if (!IsSamePath(DataSource, dataPathForSave))
                        {
                            File.Copy(DataSource, dataPathForSave, true);
                        }
                        files.Add(dataPathForSave);
                    }
                    //出力パスが存在していたら、削除しておく
                    if (System.IO.File.Exists(outputFile))
                    {
                        // ZipFile.Open in Create mode fails when the target already exists, so an
                        // earlier TmApp.zip is deleted first.
                        File.Delete(outputFile);
                    }

                    using (var archive = ZipFile.Open(outputFile, ZipArchiveMode.Create))
                    {
                        foreach (var srcPath in files)
                        {
                            // Each entry is named by file name alone, so the zip holds no folder
                            // structure.
                            archive.CreateEntryFromFile(srcPath, Path.GetFileName(srcPath));
                        }
                        DialogService.ShowMessageInfo(Resources.SaveLogInfo);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while copying or packing is logged and reported with one
                    // message, and the cleanup below still runs.
                    Log.ErrorExt(ex);
                    DialogService.ShowMessageErr(Resources.SaveLogError);
                }
                finally
                {
                    //一時的につくったファイルは削除する
                    if (Path.Exists(logPathForSave) && !IsSamePath(logPath, logPathForSave))
                    {
                        // Temporary copies are removed whether packing succeeded or not. Each path
                        // is checked first because the exception may have come before its copy
                        // existed, and an empty dataPathForSave never exists.
                        File.Delete(logPathForSave);
                    }
                    if (Path.Exists(dataPathForSave) && !IsSamePath(DataSource, dataPathForSave))
                    {
                        File.Delete(dataPathForSave);
                    }
                    // Directory.Delete without the recursive flag needs an empty folder, which
                    // holds once both copies are gone.
                    Directory.Delete(tempFolder);
                }
            }
            else
            {
                Log.Info("CommonFileDialogResult cancel");
            }
        }

        private static bool IsSamePath(string path1, string path2)
        {
            // Paths are compared after GetFullPath and without regard to case, so a relative and
            // an absolute spelling of the same file match. It is a string comparison only and does
            // not resolve links.
            return string.Equals(Path.GetFullPath(path1), Path.GetFullPath(path2), StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
