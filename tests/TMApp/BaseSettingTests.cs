using System.ComponentModel;
using Prism.Dialogs;
using Tests.SpeakCtrl;
using TMApp.Models;
using TMApp.ViewModels;
using Unity;
using Xunit;

namespace Tests.TMApp;

public class BaseSettingTests
{
    [Fact]
    public void EditedSettingsAreSavedAndReadBack()
    {
        using var host = new TmAppHost();
        var path = host.NewFile();
        var setting = host.Get<IBaseSetting>();
        setting.GameName = "市民大会";
        setting.HoleName = "市民体育館";
        setting.FromDay = new DateTime(2025, 5, 3);
        setting.ToDay = new DateTime(2025, 5, 4);
        setting.GameFormat = "8S";
        setting.Groups = 3;
        setting.Remaining = 2;
        setting.TablePrefix = "T";
        setting.UseClass = UseClassStatus.Use;
        setting.WinPoint = 11;
        Assert.False(setting.HasErrors);
        host.Get<IBaseSettingMethod>().SaveValue(setting);

        using var reopened = new TmAppHost();
        reopened.Open(path);
        var read = reopened.Get<IBaseSetting>();
        Assert.Equal(("市民大会", "市民体育館", new DateTime(2025, 5, 3), new DateTime(2025, 5, 4)), (read.GameName, read.HoleName, read.FromDay, read.ToDay));
        Assert.Equal(("8S", 3, 2, "T", UseClassStatus.Use, 11), (read.GameFormat, read.Groups, read.Remaining, read.TablePrefix, read.UseClass, read.WinPoint));
    }

    [Theory]
    [InlineData(nameof(IBaseSetting.GameFormat), null, "試合形式を選択してください。")]
    [InlineData(nameof(IBaseSetting.Groups), null, "組数を入力してください。")]
    [InlineData(nameof(IBaseSetting.Groups), 0, "1以上の値を入力してください。")]
    [InlineData(nameof(IBaseSetting.Remaining), null, "残り人数を選択してください。")]
    [InlineData(nameof(IBaseSetting.TablePrefix), "T1", "半角英字のみで入力してください。")]
    [InlineData(nameof(IBaseSetting.WinPoint), 10000, "0～9999までの値を入力してください。")]
    public void AnInvalidValueIsAnErrorOfItsFieldUntilCorrected(string field, object invalid, string message)
    {
        using var host = new TmAppHost();
        var setting = host.Get<IBaseSetting>();
        var property = typeof(IBaseSetting).GetProperty(field)!;
        var valid = property.GetValue(setting);
        var changed = new List<string>();
        setting.ErrorsChanged += (_, e) => changed.Add(e.PropertyName);

        property.SetValue(setting, invalid);
        Assert.True(setting.HasErrors);
        Assert.Equal([message], setting.GetErrors(field).Cast<string>());
        Assert.Equal([field], changed);

        property.SetValue(setting, valid);
        Assert.False(setting.HasErrors);
        Assert.Empty(setting.GetErrors(field));
    }

    /// <summary>A new file, and the licence method and dialogs the settings screen takes, registered as App registers them.</summary>
    static TmAppHost ScreenHost()
    {
        var host = new TmAppHost();
        host.NewFile();
        host.Container.RegisterSingleton<ILicenseMethod, LicenseMethod>();
        host.Container.RegisterInstance<IDialogService>(new RecordingDialogs());
        return host;
    }

    /// <summary>
    /// The licence gate, through the built stand-in library, which refuses every key: unlicensed,
    /// the settings screen offers only the 2S and 4S formats.
    /// </summary>
    [Fact]
    public void UnlicensedTheSettingsScreenOffersOnlyTwoAndFourPlayerFormats()
    {
        using var host = ScreenHost();
        var screen = host.Get<UcBaseSettingViewModel>();
        Assert.Equal(["2S", "4S"], screen.GameFormatLists.Select(x => x.GameFormat));
    }

    /// <summary>
    /// A saved format the screen does not offer (none yet, or 8S unlicensed) selects no format
    /// and no remaining count.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("8S")]
    public void ASavedFormatNotOfferedSelectsNoFormatAndNoRemainingCount(string format)
    {
        using var host = ScreenHost();
        host.Get<IBaseSetting>().GameFormat = format;
        var screen = host.Get<UcBaseSettingViewModel>();
        Assert.Equal((-1, -1), (screen.GameFormatListSelectIndex, screen.NokoriListSelectedIndex));
    }

    /// <summary>
    /// Each visit to the settings screen builds its view model anew. Only the later one follows
    /// the shared settings; the earlier one keeps its class editing off.
    /// </summary>
    [Fact]
    public void AnEarlierSettingsScreenStopsFollowingTheSettings()
    {
        using var host = ScreenHost();

        var earlier = host.Get<UcBaseSettingViewModel>();
        var later = host.Get<UcBaseSettingViewModel>();
        host.Get<IBaseSetting>().UseClass = UseClassStatus.Use;

        Assert.Equal((false, true), (earlier.IsHandyEnabled, later.IsHandyEnabled));
    }
}
