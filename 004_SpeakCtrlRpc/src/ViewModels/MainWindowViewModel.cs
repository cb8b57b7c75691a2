/*
 * Backs the shell window. Initialize starts a localhost gRPC server hosting SpeakCtrlService,
 * starts the VOICEVOX engine, and subscribes to ServerSync so that a change with DialogVisibility
 * set opens the status dialog once, or only sets Flag on the dialog already open. AppMonitoring
 * polls for host processes and requests shutdown when none remain. WindowCloseStart waits for the
 * dialog to close, releases the engine and closes the window. WindowClose runs Dispose, which
 * stops the server.
 */
using Grpc.Core;
using log4net;
using SpeakCtrl.Models;
using SpeakCtrlRpc.Models;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using SpeakCtrlRpcService;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using VoiceVoxLibrary;
using Unity;
using Prism.Ioc;

namespace SpeakCtrlRpc.ViewModels
{
    public class MainWindowViewModel : BindableBase, IDisposable
    {
        // 必要なオブジェクト情報を定義
        [Dependency] public ILog Log { get; set; }
        [Dependency] public IDialogService DialogService { get; set; }
        [Dependency] public IContainerProvider Container { get; set; }
        [Dependency] public IServerSync ServerSync { get; set; }
        [Dependency] public IVoicevoxEngineService VoicevoxEngineService { get; set; }

        readonly DispatcherTimer dispatcherTimer = new DispatcherTimer();

        /// <summary>
        /// Unity calls an InjectionMethod after filling the Dependency properties, so Log,
        /// Container, ServerSync and the engine service are already set here.
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            Log.Info("SpeakCtrlRpc Start.");

            // 音声合成リモートプロシージャコール サーバー起動
            var speakCtrlService = Container.Resolve<SpeakCtrlService>();

            Server server = new Server();
            server.Services.Add(SpeakCtrlRpcService.SpeakCtrlRpc.BindService(speakCtrlService));
            // The server listens only on localhost at Consts.ServicePortNo without TLS; it is kept
            // in SpeakCtrlServer so that Dispose can shut it down.
            server.Ports.Add(new ServerPort("localhost", Consts.ServicePortNo, ServerCredentials.Insecure));

            this.SpeakCtrlServer = server;
            SpeakCtrlServer.Start();

            // VOICEVOXコアエンジン
            Log.Info("VoiceVoxEngineManager Start.");
            // This task is not awaited, so engine start-up continues in the background after
            // Initialize returns.
            VoicevoxEngineService.InitializeAsync();

            // サーバー状態通知処理イベント設定
            ServerSync.PropertyChanged -= ServerSyncPropertyChanged;
            // Removing the handler before adding it keeps this instance subscribed at most once.
            ServerSync.PropertyChanged += ServerSyncPropertyChanged;
        }

        /// <summary>
        /// This can run on the gRPC thread that set the property, which is why ShowUcSpeakStatus
        /// passes its UI work to the dispatcher.
        /// </summary>
        private void ServerSyncPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Log.Info("ServerSyncPropertyChanged call.");
            ShowUcSpeakStatus();
        }

        /// <summary>
        /// 呼び出し一覧表示
        /// </summary>
        private void ShowUcSpeakStatus()
        {
            // DialogVisibility acts as a one-shot request: it is handled here and then reset to
            // false, right after the UI work is queued.
            if (ServerSync.DialogVisibility)
            {
                Application.Current.Dispatcher.InvokeAsync( () =>
                {
                    var speakCtrlSync = Container.Resolve<SpeakCtrl.Models.ISpeakCtrlSync>();
                    // The dispatcher runs these blocks one at a time on the UI thread. The first
                    // request opens the non-modal dialog; later ones while it is open only set
                    // Flag for it to pick up.
                    if (speakCtrlSync.IsOpenDialog == false)
                    {
                        speakCtrlSync.IsOpenDialog = true;
                        speakCtrlSync.Flag = true;
                        var param = new DialogParameters { { "Title", "呼び出し一覧" }
                    };
                        DialogService.Show("UcSpeakStatus", param, ret => { });
                    }
                    else // 音声合成中の場合は、通知だけ行う
                        speakCtrlSync.Flag = true;
                    return;
                });
            }
            ServerSync.DialogVisibility = false;
        }

        private string _title = "音声再生サービス";
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        private Server SpeakCtrlServer { get; set; }

        private DelegateCommand? appMonitoring;
        public DelegateCommand AppMonitoring =>
            appMonitoring ?? (appMonitoring = new DelegateCommand(ExecuteAppMonitoring));

        /// <summary>
        /// Every 5 seconds, unless the app started resident, a Tick handler on the UI thread checks
        /// whether a process named TM-APP or LM-APP is running; if neither is, it requests
        /// shutdown.
        /// </summary>
        void ExecuteAppMonitoring()
        {
            //タイマー設定
            dispatcherTimer.Interval = TimeSpan.FromSeconds(5);
            dispatcherTimer.Tick += (s, e) =>
            {
                // 常駐起動ではない場合
                if (!ServerSync.ResidentStartup)
                {
                    if (Process.GetProcessesByName("TM-APP").Length == 0 &&
                        Process.GetProcessesByName("LM-APP").Length == 0)
                    {
                        // TournaMonの状態が閉じてる時に終了させる
                        Log.Info("Terminated due to application not running.");
                        ServerSync.ServerShutDown = true;
                    }
                }
            };

            dispatcherTimer.Start();
        }

        private DelegateCommand<ICloseable>? windowCloseStart;
        public DelegateCommand<ICloseable> WindowCloseStart =>
            windowCloseStart ?? (windowCloseStart = new DelegateCommand<ICloseable>(ExecuteWindowCloseStart));

        /// <summary>
        /// A null window is ignored. The loop checks IsOpenDialog every 2 seconds, with the first
        /// check also after a 2-second delay, so an open dialog finishes before the engine is
        /// released.
        /// </summary>
        void ExecuteWindowCloseStart(ICloseable window)
        {
            if (window != null)
            {
                Log.Info("ExecuteWindowCloseStart call.");
                _ = Task.Run( async () =>
                {
                    var speakCtrlSync = Container.Resolve<SpeakCtrl.Models.ISpeakCtrlSync>();
                    while(true)
                    {
                        await Task.Delay(TimeSpan.FromSeconds(2)).ConfigureAwait(false);
                        if (!speakCtrlSync.IsOpenDialog) break;
                    }

                    await VoicevoxEngineService.ReleaseAsync();

                    // After ConfigureAwait(false) this runs on a pool thread, so closing the
                    // window must go through the dispatcher.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        window.Close();
                    });
                });
            }
        }


        private DelegateCommand? windowClose;
        public DelegateCommand WindowClose =>
            windowClose ?? (windowClose = new DelegateCommand(Dispose));

        public void Dispose()
        {
            // This blocks until the gRPC server has finished shutting down; Dispose(bool) only
            // writes a log entry.
            SpeakCtrlServer.ShutdownAsync().Wait();

            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Log.Info("MainWindow Dispose Called!");
            }
        }
    }
}
