namespace SpeakCtrl.Models
{
    /// <summary>
    /// SpeakCtrlInfo クラスで使用し、棒読みちゃん制御の設定を保持します。
    /// </summary>
    public class SpeakCtrlInfo : ISpeakCtrlInfo
    {
        /// <summary>
        /// ゲーム開始の発声時の際の発声文章を取得または設定します。
        /// </summary>
        public string SpeakGameStart { get; set; }

        /// <summary>
        /// 待機中の発声時の際の発声文章を取得または設定します。
        /// </summary>
        public string SpeakStandby { get; set; }

        /// <summary>
        /// ゲーム開始のデフォルトの発声文章を取得または設定します。
        /// </summary>
        public string DefSpeakGameStart { get; set; }

        /// <summary>
        /// 待機中のデフォルトの発声文章を取得または設定します。
        /// </summary>
        public string DefSpeakStandby { get; set; }

        /// <summary>
        /// json保存の設定ファイルのパス
        /// </summary>
        public string SettingPath { get; set; }

    }
}
