namespace TMApp.ViewModels;

/// <summary>
/// 組の選択肢（Kumi は組番号の文字列、KumiName は表示名）
/// </summary>
public class KumiList {
    public string KumiName { get; set; }
    public string Kumi { get; set; }
}
