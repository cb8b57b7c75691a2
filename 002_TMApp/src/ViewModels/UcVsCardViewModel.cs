/*
 * Holds the base settings and the game-result sync object for its view to bind to, each raising
 * change notification. The two-argument constructor receives them, while calling the parameterless
 * one from code is a compile error.
 */
namespace TMApp.ViewModels;

[RegionMemberLifetime(KeepAlive = false)]
public class UcVsCardViewModel : BindableBase {
    /// <summary>
    /// Obsolete with error true leaves this constructor only for the designer.
    /// </summary>
    [Obsolete("Designer only", true)]
    public UcVsCardViewModel() { }

    public UcVsCardViewModel(
        IBaseSetting baseSetting,
        IGameResultSync gameResultSync) {
        BaseSetting = baseSetting;
        GameResultSync = gameResultSync;
    }

    #region プロパティ

    private IBaseSetting? baseSetting;
    public IBaseSetting? BaseSetting {
        get => baseSetting;
        set => SetProperty(ref baseSetting, value);
    }

    private IGameResultSync? gameResultSync;
    /// <summary>
    /// 試合結果情報
    /// </summary>
    public IGameResultSync? GameResultSync {
        get => gameResultSync;
        set => SetProperty(ref gameResultSync, value);
    }

    #endregion
}
