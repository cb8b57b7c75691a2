using TMApp.Models;
using Xunit;
using Unity;

namespace Tests.TMApp;

/// <summary>
/// Sets up, places and plays tournaments through TM-APP's models, on a TmAppHost.
/// </summary>
internal static class TournamentPlay
{
    /// <summary>A new data file whose settings are confirmed as "設定完了" does (boxes and matches built).</summary>
    public static void Settings(TmAppHost host, string format, int remaining, int groups = 1,
        UseClassStatus useClass = UseClassStatus.NotUse)
    {
        host.NewFile();
        var setting = host.Get<IBaseSetting>();
        setting.GameFormat = format;
        setting.Remaining = remaining;
        setting.Groups = groups;
        setting.UseClass = useClass;
        setting.WinPoint = 3;
        setting.W1MaxKumiOfNumber = setting.GameFormatNum[format];
        Assert.True(host.Get<IBaseSettingMethod>().SetBaseSettings());
    }

    public static void AddPlayers(TmAppHost host, int count, Func<int, string> club = null, Func<int, int> playerClass = null)
    {
        for (var no = 1; no <= count; no++)
        {
            var player = host.Get<IPlayerData>();
            player.PlayerNo = no;
            player.KanjiSei = $"選手{no}";
            player.KanjiMei = "";
            player.HomeName = club?.Invoke(no) ?? "";
            player.PlayerClass = playerClass?.Invoke(no) ?? 0;
            host.Get<IPlayerDataMethod>().SaveValue(player);
        }
    }

    /// <summary>Marks the first-round box boxNo of every group as a free space (bye).</summary>
    public static void MarkBye(TmAppHost host, int boxNo)
    {
        foreach (var box in host.Get<IBoxDataMethod>().GetW1BoxData().Where(b => b.BoxNo == boxNo))
        {
            box.FreeSpace = FreeSpace.FreeSpace;
            host.Get<IBoxDataMethod>().SaveValue(box);
        }
    }

    /// <summary>
    /// Places every player automatically, then checks what "競技開始" checks: no used
    /// first-round box is left empty.
    /// </summary>
    public static void Place(TmAppHost host, bool keepClubsApart = false)
    {
        var players = host.Get<IPlayerDataMethod>().GetPlayerData();
        var boxes = host.Get<IBoxDataMethod>().GetW1BoxData();
        var numbers = players.Select(p => p.PlayerNo).ToList();
        if (keepClubsApart)
            host.Get<IPlayerDataMethod>().BoxAutoSetHome(players, boxes, numbers);
        else
            host.Get<IPlayerDataMethod>().BoxAutoSet(players, boxes, numbers);
        Assert.DoesNotContain(host.Get<IBoxDataMethod>().GetW1BoxDataSelect(),
            b => b.FreeSpace == FreeSpace.NotFreeSpace && b.PlayerNo == Consts.PlayerNotSet);
    }

    public static List<IGameResult> Games(TmAppHost host, GetGameType type) =>
        host.Get<IGameResultMethod>().GetGameResult(type, host.Get<IBoxDataMethod>().SelectAllData2List(),
            host.Get<IPlayerDataMethod>().SelectAllData2List()).ToList();

    /// <summary>
    /// Plays one match: with a bye or a withdrawn side it ends at once (as the 予定 list does);
    /// otherwise it is started, the loser's point entered and PointCheck fills the winner's.
    /// </summary>
    public static void Play(TmAppHost host, IGameResult game, int winnerSide)
    {
        var method = host.Get<IGameResultMethod>();
        if (game.GameResultDtls.Any(d => d.BoxData.FreeSpaceOrKiken))
        {
            foreach (var d in game.GameResultDtls)
                d.Point = d.BoxData.FreeSpaceOrKiken ? 0 : 1;
        }
        else
        {
            game.Status = GameStatus.GameStart;
            method.SaveValue(game);
            game.GameResultDtls[1 - winnerSide].Point = 1;
            method.PointCheck(game, 1 - winnerSide);
        }
        game.Status = GameStatus.GameEnd;
        method.SaveValue(game);
    }

    /// <summary>Plays, in display order, every scheduled match whose two boxes are set, until none is left.</summary>
    public static void PlayAll(TmAppHost host, Func<IGameResult, int> winnerSide)
    {
        while (Games(host, GetGameType.Yotei).FirstOrDefault(g => g.GameResultDtls.All(
                   d => d.BoxData.FreeSpaceOrKiken || d.BoxData.PlayerNo != Consts.PlayerNotSet)) is { } game)
            Play(host, game, winnerSide(game));
    }
}
