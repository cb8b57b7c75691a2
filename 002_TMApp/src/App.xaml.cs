/*
 * Starts the WPF application on Prism with Unity. It creates the per-user data directory,
 * configures log4net from an XML file next to the executable and points its file appender into
 * that directory. It then reads the TournamentInfo data from an embedded resource and optional
 * user settings from disk, and registers them in the container together with shared services,
 * per-resolve models, navigable views and dialogs. The startup handler sets Japanese language and
 * Display text rendering defaults, hooks both unhandled-exception paths to log, warn and exit,
 * copies command-line arguments into the shared argument object and launches the speech process.
 * The main window is resolved from the container as the shell.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using SpeakCtrl;
using StepbarUserControl.Models;
using TMApp.Models;
using TMApp.Models.Database;
using TMApp.Models.Print;
using TMApp.Views;
using TMApp.Views.Dialogs;

namespace TMApp;

public partial class App : PrismApplication
{
    protected override Window CreateShell()
    {
        return Container.Resolve<MainWindow>();
    }

    /// <summary>
    /// 画面、ダイアログ、モデルの登録。共有する状態はシングルトン、データ項目は解決ごとに新規。
    /// </summary>
    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // アプリ名はアセンブリの製品名
        Consts.AppName = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>()?.Product;
        // Must come before logging setup and settings reading, because both use this directory; an
        // existing directory is left as it is.
        Directory.CreateDirectory(Consts.LocalAppDirPath());
        // Loads appender definitions from the XML file beside the executable; GetLogger then
        // overrides the log file path.
        log4net.Config.XmlConfigurator.Configure(log4net.LogManager.GetRepository(Assembly.GetEntryAssembly()),
            new FileInfo(Path.Combine(AppContext.BaseDirectory, "TM-APP_log4net.xml")));
        var log = GetLogger();
        // Must run before the registrations below, which read TournamentInfo for its instance and
        // for the database credentials; any failure here stops startup.
        ReadTournamentInfo();

        containerRegistry.RegisterInstance(log);
        // The field object itself is registered, so consumers that resolve IAppArgs see, through
        // that same object, the command-line values the startup handler writes into it.
        containerRegistry.RegisterInstance(appArgs);
        // Falls back to default settings when the file is absent or cannot be read or parsed, so a
        // missing settings file does not block startup.
        containerRegistry.RegisterInstance(ReadSettings(log));
        containerRegistry.RegisterInstance(TournamentInfo);
        // Four step titles in display order; the collection instance is shared by everything that
        // resolves it.
        containerRegistry.RegisterInstance(new ObservableCollection<IStepItem>
        {
            new StepItem { Title = "ファイル" },
            new StepItem { Title = "設定" },
            new StepItem { Title = "試合開始" },
            new StepItem { Title = "試合状況" },
        });
        containerRegistry.RegisterInstance<IAppStatus>(new AppStatus { AppName = Consts.AppName });
        // The credentials come from the embedded tournament resource, not from the user settings
        // file.
        containerRegistry.RegisterInstance<IDbCommon>(new DbCommon
        {
            UserId = TournamentInfo.DbInfo.UserId,
            Passwd = TournamentInfo.DbInfo.Passwd,
        });

        // Singletons: one instance per container, shared by every consumer that resolves the
        // interface.
        containerRegistry.RegisterSingleton<IBaseSetting, BaseSetting>();
        containerRegistry.RegisterSingleton<IDbConnection, DbConnection>();
        containerRegistry.RegisterSingleton<IGameResultMethod, GameResultMethod>();
        containerRegistry.RegisterSingleton<IPlayerDataSync, PlayerDataSync>();
        containerRegistry.RegisterSingleton<ITmSelect, TmSelect>();
        containerRegistry.RegisterSingleton<IGameResultSync, GameResultSync>();
        containerRegistry.RegisterSingleton<IAppStatusMethod, AppStatusMethod>();
        containerRegistry.RegisterSingleton<IBaseSettingMethod, BaseSettingMethod>();
        containerRegistry.RegisterSingleton<IDbVersionMethod, DbVersionMethod>();
        containerRegistry.RegisterSingleton<IBoxDataMethod, BoxDataMethod>();
        containerRegistry.RegisterSingleton<IPlayerDataMethod, PlayerDataMethod>();
        containerRegistry.RegisterSingleton<IPlayerLankMethod, PlayerLankMethod>();
        containerRegistry.RegisterSingleton<ILicenseMethod, LicenseMethod>();
        containerRegistry.RegisterSingleton<ICardPrint, CardPrint>();
        containerRegistry.RegisterSingleton<ITmPrintMethod, TmPrintMethod>();

        // Per-resolve registrations: each resolve builds a new instance, so records and print
        // parameters do not share state.
        containerRegistry.Register<IPlayerData, PlayerData>();
        containerRegistry.Register<IBoxData, BoxData>();
        containerRegistry.Register<IPlayerLank, PlayerLank>();
        containerRegistry.Register<IGameResult, GameResult>();
        containerRegistry.Register<IGameResultDtl, GameResultDtl>();
        containerRegistry.Register<IW1BoxData, W1BoxData>();
        containerRegistry.Register<ITmExcelPrintMethod, TmExcelPrintMethod>();
        containerRegistry.Register<ITmExcelParam, TmExcelParam>();
        containerRegistry.Register<ITmExcelProperty, TmExcelProperty>();
        containerRegistry.Register<IViewToPrint, ViewToPrint>();

        // Views that region navigation can reach by name.
        containerRegistry.RegisterForNavigation<UcBlank>();
        containerRegistry.RegisterForNavigation<UcBaseSetting>();
        containerRegistry.RegisterForNavigation<UcPlayerList>();
        containerRegistry.RegisterForNavigation<UcMatchProgressCardFormatList>();
        containerRegistry.RegisterForNavigation<UcResultList>();
        containerRegistry.RegisterForNavigation<UcTmMain>();

        // Window that hosts each dialog registered below.
        containerRegistry.RegisterDialogWindow<CustomDialogWindow>();
        containerRegistry.RegisterDialog<UcMessage>();
        containerRegistry.RegisterDialog<UcRunning>();
        containerRegistry.RegisterDialog<UcLicense>();
        containerRegistry.RegisterDialog<UcPlayerSelect>();
        containerRegistry.RegisterDialog<UcPlayerAutoPositionSelect>();
        containerRegistry.RegisterDialog<UcPlayerReLocation>();
        containerRegistry.RegisterDialog<UcPlayerInfoCardFormatItemDetail>();
        containerRegistry.RegisterDialog<UcMatchProgressCardFormatItemDetail>();
        containerRegistry.RegisterDialog<UcResultCardFormatItemDetail>();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        base.OnExit(e);
    }
    public TournamentInfo TournamentInfo { get; private set; }
    public string DbDataSource { get; set; } = "";

    private readonly IAppArgs appArgs = new AppArgs();

    private void ReadTournamentInfo()
    {
        try
        {
            // If the resource name does not match, GetManifestResourceStream returns null and the
            // StreamReader constructor throws, which stops startup.
            var assembly = Assembly.GetExecutingAssembly();
            using var sr = new StreamReader(
                assembly.GetManifestResourceStream("TMApp.Resources.tournament.xml"), encoding: System.Text.Encoding.GetEncoding("UTF-8"));
            // With CheckCharacters off, the reader accepts characters outside the XML character
            // range instead of throwing.
            var settings = new System.Xml.XmlReaderSettings
            {
                CheckCharacters = false
            };
            using System.Xml.XmlReader reader = System.Xml.XmlReader.Create(sr, settings);

            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(TournamentInfo));
            TournamentInfo = (TournamentInfo)serializer.Deserialize(reader);
        }
        catch (Exception)
        {
            // A bare rethrow keeps the original stack, so exceptions reach RegisterTypes
            // unchanged.
            throw;
        }
    }

    private static AppSettings ReadSettings(log4net.ILog log)
    {
        try
        {
            var appSettings = new AppSettings();
            var configFile = Path.Combine(Consts.LocalAppDirPath(), "TM-APP-Settings.xml");
            // When no file exists yet, the defaults created above are returned.
            if (File.Exists(configFile))
            {
                using var sr = new StreamReader(configFile);
                var settings = new System.Xml.XmlReaderSettings
                {
                    CheckCharacters = false
                };
                using System.Xml.XmlReader reader = System.Xml.XmlReader.Create(sr, settings);
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(AppSettings));
                appSettings = (AppSettings)serializer.Deserialize(reader);
            }
            return appSettings;
        }
        catch (Exception ex) when (ex is IOException || ex is InvalidOperationException)
        {
            log.Error(ex);
            return new AppSettings();
        }
    }

    /// <summary>
    /// Sets ja-JP as the default Language for TextBlock and Control, so text shaping and font
    /// fallback use Japanese, and sets Display formatting mode, which snaps glyph metrics to
    /// pixels.
    /// </summary>
    private void PrismApplication_Startup(object sender, StartupEventArgs e)
    {
        /// 全体で使用する日本語フォント.
        FrameworkElement.LanguageProperty.OverrideMetadata(typeof(System.Windows.Controls.TextBlock),
                new FrameworkPropertyMetadata(
                        System.Windows.Markup.XmlLanguage.GetLanguage("ja-JP")));

        FrameworkElement.LanguageProperty.OverrideMetadata(typeof(System.Windows.Controls.Control),
                new FrameworkPropertyMetadata(
                        System.Windows.Markup.XmlLanguage.GetLanguage("ja-JP")));

        // 日本語フォント選択肢.
        var f = System.Windows.Media.TextOptions.TextFormattingModeProperty;

        f.OverrideMetadata(typeof(System.Windows.Controls.TextBlock), new FrameworkPropertyMetadata(System.Windows.Media.TextFormattingMode.Display));
        f.OverrideMetadata(typeof(System.Windows.Controls.Control), new FrameworkPropertyMetadata(System.Windows.Media.TextFormattingMode.Display));

        // Exceptions on non-UI threads are logged, shown to the user and end the process with exit
        // code -1.
        AppDomain.CurrentDomain.UnhandledException +=
            new UnhandledExceptionEventHandler(
                (o, eh) =>
                {
                    GetLogger().Error(eh.ExceptionObject);
                    MessageBox.Show("予期せぬ異常が発生したため、ソフトを終了します。",
                        Consts.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                    Environment.Exit(-1);
                });

        // The first argument is the data file name and the second is the start type. Any further
        // arguments are ignored, and with no arguments the AppArgs defaults stay.
        if (e.Args.Length >= 1)
        {
            appArgs.DataFileName = e.Args[0];
        }
        if (e.Args.Length >= 2)
        {
            appArgs.StartType = e.Args[1];
        }

        // 音声再生サービスの起動（TM-APP がなくなると自ら終了する）
        try
        {
            // A missing or unstartable executable raises Win32Exception, which is only logged, so
            // the application still starts.
            System.Diagnostics.Process.Start(Path.Combine(AppContext.BaseDirectory, SpeakCtrlRpc.Models.Consts.ProcPath));
        }
        catch (System.ComponentModel.Win32Exception ex)
        {
            GetLogger().Error(ex);
        }
    }
    /// <summary>
    /// For UI-thread exceptions, setting Handled stops WPF's own crash handling, and the process
    /// then exits with -1 after the message.
    /// </summary>
    private void PrismApplication_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        GetLogger().Error(e.Exception);
        MessageBox.Show("予期せぬ異常が発生したため、処理を中止します。", 
            Consts.AppName, MessageBoxButton.OK, MessageBoxImage.Error);
        e.Handled = true;
        Environment.Exit(-1);
    }
    /// <summary>
    /// Every call sets the root FileAppender's path to the per-user directory and reactivates the
    /// appender, so the first call after configuration redirects the log file.
    /// </summary>
    private static log4net.ILog GetLogger()
    {
        // ロガー获取.
        var log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType!);

        if (((Hierarchy)log.Logger.Repository).Root.GetAppender("FileAppender") is FileAppender fileAppender)
        {
            fileAppender.File = Path.Combine(Consts.LocalAppDirPath(), "TM-App.log");
            fileAppender.ActivateOptions();
        }
        return log;
    }

    /// <summary>
    /// Adds the speech control module to the Prism catalog after the base catalog setup.
    /// </summary>
    protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
    {
        base.ConfigureModuleCatalog(moduleCatalog);
        moduleCatalog.AddModule<SpeakCtrlModule>();
    }
}
