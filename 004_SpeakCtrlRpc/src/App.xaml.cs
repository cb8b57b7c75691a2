/*
 * Starts a Prism/Unity WPF application that allows only one running copy, using a named mutex. The
 * Startup handler either takes that mutex and reads the resident-start flag from the first
 * argument, or shuts this copy down. RegisterTypes puts the configured logger, a ServerSync
 * carrying that flag, the gRPC service singleton and the dialog host and dialog into the
 * container. The catalog adds SpeakCtrlModule, and the shell is a MainWindow resolved from the
 * container.
 */
using log4net;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using log4net.Config;
using log4net.Repository.Hierarchy;
using SpeakCtrl;
using SpeakCtrlRpc.Models;
using SpeakCtrlRpc.Views;
using TMApp.Views.Dialogs;

namespace SpeakCtrlRpc
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// The mutex is created without initial ownership, so the Startup handler can claim it with
        /// a zero-timeout wait; a second copy of the program fails that wait.
        /// </summary>
        private readonly System.Threading.Mutex mutex = new(false, "SpeakCtrlRpc");
        private bool residentStartup;

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance(GetLogger());
            // The Startup handler has run by now, so the resident flag is known.
            containerRegistry.RegisterInstance<IServerSync>(new ServerSync { ResidentStartup = residentStartup });
            // IVoicevoxEngineService, which the main window's view model injects, is SpeakCtrlModule's
            // shared instance: modules register before the shell is made.
            containerRegistry.RegisterSingleton<SpeakCtrlService>();
            containerRegistry.RegisterDialogWindow<CustomDialogWindow>();
            containerRegistry.RegisterDialog<UcMessage>();
        }

        protected override Window CreateShell()
        {
            return Container.Resolve<MainWindow>();
        }

        private void PrismApplication_Startup(object sender, StartupEventArgs e)
        {
            // WaitOne(0) returns at once: true when this process now owns the mutex, false when
            // another copy already holds it.
            if (mutex.WaitOne(0, false))
            {
                if (e.Args.Length != 0)
                {
                    // Only an exact "1" turns resident startup on; any other first argument, or no
                    // argument, leaves it false.
                    residentStartup = e.Args[0] == "1";
                }
            }
            else
            {
                mutex.Close();
                Shutdown();
            }
        }

        private void PrismApplication_Exit(object? sender, ExitEventArgs e)
        {
            mutex?.Close();
        }

        private static ILog GetLogger()
        {
            // The log4net settings come from an XML file beside the executable.
            var logFile = Path.Combine(AppContext.BaseDirectory, "SpeakCtrlRpc_log4net.xml");
            var rep = LogManager.GetRepository(Assembly.GetEntryAssembly());
            XmlConfigurator.Configure(rep, new FileInfo(logFile));
            var logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            // Only a root appender named "FileAppender" that is a FileAppender is moved to
            // SpeakCtrlRpc.log under Consts.LocalAppDirPath(); otherwise the path from the XML
            // stays in effect.
            if (((Hierarchy)logger.Logger.Repository).Root.GetAppender("FileAppender") is log4net.Appender.FileAppender appender)
            {
                appender.File = Path.Combine(Consts.LocalAppDirPath(), "SpeakCtrlRpc.log");
                // ActivateOptions is needed for the changed File value to take effect and reopen
                // the log at the new path.
                appender.ActivateOptions();
            }
            return logger;
        }

        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            base.ConfigureModuleCatalog(moduleCatalog);
            // WhenAvailable initializes the module during application startup rather than on
            // demand.
            moduleCatalog.AddModule<SpeakCtrlModule>(InitializationMode.WhenAvailable);
        }
    }
}
