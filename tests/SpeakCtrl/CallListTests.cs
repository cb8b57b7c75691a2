using SpeakCtrl.Models;
using SpeakCtrl.ViewModels;
using Xunit;

namespace Tests.SpeakCtrl;

/// <summary>
/// The call list as the speech service feeds it: a request is written into the shared
/// ISpeakCtrlSync and Flag raised. The list's loop (start the head call, drop ended calls, close
/// when empty) goes through the WPF dispatcher: without WPF its task ends at once, unrun.
/// </summary>
public class CallListTests
{
    /// <summary>Writes a request and raises Flag; the open list, if given, queues it.</summary>
    private static async Task Request(ISpeakCtrlSync sync, SpeakType type, int gameNo, string wording = "{1}{2}さん", UcSpeakStatusViewModel list = null)
    {
        var queued = list?.SpeakLists.Count + 1;
        sync.SpeakType = type;
        sync.GameNo = gameNo;
        sync.Wording = wording;
        sync.VoiceType = VoiceType.Windows;
        sync.Flag = true;
        if (list != null) await SpeakCtrlHost.Until(() => list.SpeakLists.Count == queued);
    }

    [Fact]
    public async Task ACallIsWordedFromItsTemplateAndNames()
    {
        using var host = new SpeakCtrlHost();
        var sync = host.Get<ISpeakCtrlSync>();
        sync.Item.TeamName[0] = "チームＡ";
        sync.Item.LastName[0] = "ヤマダ";
        sync.Item.FirstName[0] = "タロウ";
        sync.Item.LastName[1] = "タナカ";
        sync.Item.FirstName[1] = "イチロウ";
        sync.Item.Place = "1";
        sync.Item.PlaceName = "テーブル";
        sync.SpeakType = SpeakType.GameStart;
        sync.Wording = "{0}{1}{2}/{3}{4}{5}/{7}{6}";
        sync.Flag = true;
        var list = host.Get<UcSpeakStatusViewModel>();
        await SpeakCtrlHost.Until(() => list.SpeakLists.Count > 0);

        var call = Assert.Single(list.SpeakLists);
        Assert.Equal(("チームＡ、ヤマダタロウ/タナカイチロウ/テーブル1", SpeakStatusType.Wait), (call.Wording, call.SpeakStatus));
    }

    [Fact]
    public async Task StandbyCallsGoBeforeWaitingGameStartsBehindTheHead()
    {
        using var host = new SpeakCtrlHost();
        var sync = host.Get<ISpeakCtrlSync>();
        // As the speech service does, the first request is raised before the list opens.
        await Request(sync, SpeakType.GameStart, 10);
        var list = host.Get<UcSpeakStatusViewModel>();
        await SpeakCtrlHost.Until(() => list.SpeakLists.Count == 1);
        await Request(sync, SpeakType.GameStart, 11, list: list);
        await Request(sync, SpeakType.StandBy, 21, list: list);
        await Request(sync, SpeakType.GameStart, 12, list: list);
        await Request(sync, SpeakType.StandBy, 22, list: list);
        await Request(sync, SpeakType.StandBy, 23, "");

        Assert.Equal([10, 21, 22, 11, 12], list.SpeakLists.Select(x => x.GameNo));
    }

    [Fact]
    public async Task ARequestRaisedWhileTheListStillTakesThePreviousOneIsQueuedToo()
    {
        using var host = new SpeakCtrlHost();
        var sync = host.Get<ISpeakCtrlSync>();
        var list = host.Get<UcSpeakStatusViewModel>();
        await Request(sync, SpeakType.GameStart, 10);
        await Request(sync, SpeakType.GameStart, 11);

        await SpeakCtrlHost.Until(() => list.SpeakLists.Count == 2);
        Assert.Equal([10, 11], list.SpeakLists.Select(x => x.GameNo).Order());
    }
}
