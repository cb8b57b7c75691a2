namespace SpeakCtrl.Models
{
    /// <summary>
    /// 音声読み上げ設定ダイアログに渡す発声文章と設定ファイルの場所を表します。
    /// </summary>
    public interface ISpeakCtrlInfo
    {
        /// <summary>
        /// ゲーム開始の発声時の際の発声文章を取得または設定します。
        /// </summary>
        string SpeakGameStart { get; set; }

        /// <summary>
        /// 待機中の発声時の際の発声文章を取得または設定します。
        /// </summary>
        string SpeakStandby { get; set; }

        /// <summary>
        /// ゲーム開始のデフォルトの発声文章を取得または設定します。
        /// </summary>
        string DefSpeakGameStart { get; set; }

        /// <summary>
        /// 待機中のデフォルトの発声文章を取得または設定します。
        /// </summary>
        string DefSpeakStandby { get; set; }

        /// <summary>
        /// json保存の設定ファイルのフォルダ
        /// </summary>
        string SettingPath { get; set; }
    }
}
