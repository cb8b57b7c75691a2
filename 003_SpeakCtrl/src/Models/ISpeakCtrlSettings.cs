namespace SpeakCtrl.Models
{
    /// <summary>
    /// 名前の付いた発声パターン（待機中とゲーム開始の発声）を表します。
    /// </summary>
    public interface ISpeakCtrlSettings
    {
        /// <summary>
        /// コンテンツテンプレート名
        /// </summary>
        string PatternName { get; set; }

        /// <summary>
        /// 待機中の発声情報を取得または設定します。
        /// </summary>
        SpeakCtrlSetting StandbyCall { get; set; }

        /// <summary>
        /// ゲーム開始の発声情報を取得または設定します。
        /// </summary>
        SpeakCtrlSetting GameStartCall { get; set; }

        /// <summary>
        /// インスタンスのクローン（新しいインスタンスとしてコピー）する。
        /// </summary>
        ISpeakCtrlSettings Clone();
    }
}
