using log4net;
using Prism.Mvvm;
using Prism.Ioc;
using TMApp.Models;
using Unity;

namespace TMApp.ViewModels.Control
{
    /// <summary>
    /// 進行表カード 試合情報 ViewModel
    /// </summary>
    internal class UcMatchProgressCardFormatItemViewModel : BindableBase
    {

        /// <summary>
        /// 大会情報
        /// </summary>
        [Dependency]
        public IBaseSetting BaseSetting { get; set; }

        /// <summary>
        /// アプリケーション設定
        /// </summary>
        [Dependency]
        public AppSettings AppSettings { get; set; }

        /// <summary>
        /// ログ
        /// </summary>
        [Dependency]
        public ILog Log { get; set; }

        /// <summary>
        /// DI コンテナ
        /// </summary>
        [Dependency]
        public IContainerProvider Container { get; set; }
    }
}
