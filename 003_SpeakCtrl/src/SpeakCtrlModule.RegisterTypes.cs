/*
 * What the module's views and models resolve. The call-list state is one shared instance for the
 * speech service and the call list; each call in the list gets its own status and players. ILog and
 * the "UcMessage" dialog are registered by the applications.
 */
using Prism.Ioc;
using SpeakCtrl.Methods;
using SpeakCtrl.Models;
using SpeakCtrl.Views;
using VoiceVoxLibrary;

namespace SpeakCtrl
{
    public partial class SpeakCtrlModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.Register<ISpeakCtrlInfo, SpeakCtrlInfo>();
            containerRegistry.Register<ISpeakCtrlItem, SpeakCtrlItem>();
            containerRegistry.RegisterSingleton<ISpeakCtrlSync, SpeakCtrlSync>();
            containerRegistry.Register<ISpeakCtrlStatus, SpeakCtrlStatus>();
            containerRegistry.Register<ISpeakCtrlSettingsMethod, SpeakCtrlSettingsMethod>();
            containerRegistry.Register<ISpeechPlayer, SpeechPlayer>();
            containerRegistry.Register<ISpeechService, SpeechService>();
            containerRegistry.RegisterSingleton<IVoicevoxEngineService, VoicevoxEngineService>();
            containerRegistry.Register<IVoicevoxService, VoicevoxService>();

            containerRegistry.RegisterDialog<UcSpeakSetting>();
            containerRegistry.RegisterDialog<UcSpeakStatus>();
            containerRegistry.RegisterDialog<UcSpeakPatternName>();
        }
    }
}
