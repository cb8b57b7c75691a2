/*
 * Plays a whole four-player tournament and copies the closed data file. It applies the main
 * window's clearing steps to the copy, then reopens it. The checks confirm the players survive
 * while the settings state, positions, results, boxes and games are reset.
 */
using TMApp.Models;
using Xunit;

namespace Tests.TMApp;

/// <summary>
/// "新規コピー": a copy of a played file keeps its players but starts over, as the main window
/// clears it (settings reopened, players' positions and results cleared, boxes and games emptied).
/// </summary>
public class NewCopyTests
{
    [Fact]
    public void NewCopyKeepsThePlayersAndClearsTheirPlacesBoxesAndResults()
    {
        using var host = new TmAppHost();
        TournamentPlay.Settings(host, "4S", 1);
        TournamentPlay.AddPlayers(host, 4);
        TournamentPlay.Place(host);
        host.Get<IAppStatus>().GameStart = Consts.GameStart;
        host.Get<IAppStatusMethod>().SetValue(host.Get<IAppStatus>());
        // Every match is played with the `_ => 0` chooser, so the copy starts from a fully played
        // file.
        TournamentPlay.PlayAll(host, _ => 0);

        var copy = Path.Combine(host.Folder, "copy.tmapp");
        // DbClose runs before File.Copy, so the copy is taken with no connection open on the
        // source.
        host.Get<IAppStatusMethod>().DbClose();
        File.Copy(host.Get<global::TMApp.Models.Database.IDbCommon>().DataSource, copy, true);
        Assert.True(host.Open(copy));
        var setting = host.Get<IBaseSetting>();
        // The clearing follows the main window's order: playoff off, status back to
        // settings-not-done and not-started, players cleaned, then the box and game tables
        // emptied.
        setting.Playoff = PlayoffStatus.No;
        host.Get<IBaseSettingMethod>().SaveValue(setting);
        var status = host.Get<IAppStatus>();
        status.Settings = Consts.SettingNO;
        status.GameStart = Consts.NotGameStart;
        host.Get<IAppStatusMethod>().SetValue(status);
        host.Get<IPlayerDataMethod>().Cleaning();
        host.Get<IBoxDataMethod>().TruncateTable();
        host.Get<IGameResultMethod>().TruncateTable();

        // Reopening the copy shows the clearing was written to the file, not only held in memory.
        Assert.True(host.Open(copy));
        Assert.Equal(Consts.SettingNO, host.Get<IAppStatus>().Settings);
        Assert.Equal(Consts.NotGameStart, host.Get<IAppStatus>().GameStart);
        var players = host.Get<IPlayerDataMethod>().SelectAllData2List();
        Assert.Equal(4, players.Count);
        Assert.All(players, p =>
        {
            Assert.Null(p.Kumi);
            Assert.Equal(0, p.LoseCount);
            Assert.Equal(WinFlagType.Invalid, p.WinFlag);
        });
        Assert.Empty(host.Get<IBoxDataMethod>().SelectAllData2List());
        Assert.Equal(0, host.Get<IGameResultMethod>().AllGameCount());
    }
}
