/*
 * Exposes whether class columns show, read from BaseSetting.UseClass on each access; the
 * constructor only stores its dependencies and logs an open message.
 */
using log4net;
using TMApp.Models;

namespace TMApp.ViewModels.Control
{
    public class UcPlayerListViewModel : Prism.Mvvm.BindableBase
    {
        private readonly ILog log;
        private readonly IBaseSetting baseSetting;

        public UcPlayerListViewModel(ILog log, IBaseSetting baseSetting)
        {
            this.log = log;
            this.baseSetting = baseSetting;

            this.log?.Info("UcPlayerReLocation　Open.");
        }

        public bool IsClassVisible => baseSetting.UseClass == UseClassStatus.Use;
    }
}
