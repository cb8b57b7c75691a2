/*
 * Prism module whose OnInitialized step does no work of its own, so loading it adds nothing at
 * startup.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace SpeakCtrl
{
    /// <summary>
    /// SpeakCtrlモジュール
    /// </summary>
    public partial class SpeakCtrlModule : IModule
    {
        public SpeakCtrlModule()
        {
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
