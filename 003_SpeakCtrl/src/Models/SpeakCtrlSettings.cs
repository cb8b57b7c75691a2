/*
 * Groups the standby and game-start call settings under one pattern name. Initialize, run by Unity
 * after injection, resolves a separate SpeakCtrlSetting for each call type from the container.
 * Clone copies the pattern together with its StandbyCall and GameStartCall, so editing the clone
 * leaves the original as it was.
 */
using Prism.Ioc;
using Unity;

namespace SpeakCtrl.Models
{
    /// <summary>
    /// SpeakCtrlSettings クラスで使用し、棒読みちゃん制御の設定を保持します。
    /// </summary>
    public class SpeakCtrlSettings : ISpeakCtrlSettings
    {
        /// <summary>
        /// ログ用
        /// </summary>
        [Dependency]
        public log4net.ILog Log { get; set; }

        /// <summary>
        /// Containerプロバイダ
        /// </summary>
        [Dependency]
        public IContainerProvider Container { get; set; }

        /// <summary>
        /// クラスの変数の初期化を行います。
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            // Log and Container are injected before this method runs, so both are available for
            // the resolves below.
            Log.Debug("Method Call Injection : Initialize Called.");

            // new を使うと、呼び出し元でnewした結果のインスタンスを依存性プロパティを経由せず、
            // 直でnewするため、依存性プロパティのnullエラーになる。
            StandbyCall = Container.Resolve<SpeakCtrlSetting>();
            GameStartCall = Container.Resolve<SpeakCtrlSetting>();
        }

        /// <summary>
        /// コンテンツテンプレート名
        /// </summary>
        public string PatternName { get; set; }

        /// <summary>
        /// 待機中の発声情報を取得または設定します。
        /// </summary>
        public SpeakCtrlSetting StandbyCall { get; set; }

        /// <summary>
        /// ゲーム開始の発声情報を取得または設定します。
        /// </summary>
        public SpeakCtrlSetting GameStartCall { get; set; }

        /// <summary>
        /// インスタンスのクローン（新しいインスタンスとしてコピー）する。
        /// </summary>
        /// <returns></returns>
        public ISpeakCtrlSettings Clone()
        {
            // クローンインスタンス生成
            var clone = (SpeakCtrlSettings)MemberwiseClone();
            clone.StandbyCall = StandbyCall.Clone();
            clone.GameStartCall = GameStartCall.Clone();
            return clone;
        }
    }
}
