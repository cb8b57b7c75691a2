using System.Collections.ObjectModel;
using Prism.Dialogs;
using Tests.SpeakCtrl;
using TMApp.Models;
using Unity;
using Xunit;

namespace Tests.TMApp;

/// <summary>
/// The tournament jobs on real data files: brackets from tournament.xml for every format and
/// remaining choice, placement, matches, point checks, cancel and the playoff marking.
/// </summary>
public class TournamentTests
{
    public static TheoryData<string, int> RemainingChoices => new()
    {
        { "2S", 1 },
        { "4S", 1 }, { "4S", 2 },
        { "8S", 1 }, { "8S", 2 }, { "8S", 4 },
        { "16S", 1 }, { "16S", 2 }, { "16S", 4 }, { "16S", 8 },
        { "32S", 1 }, { "32S", 2 }, { "32S", 4 }, { "32S", 8 }, { "32S", 16 },
        { "8W", 1 }, { "8W", 2 }, { "8W", 3 }, { "8W", 4 },
        { "16W", 1 }, { "16W", 2 }, { "16W", 3 }, { "16W", 4 }, { "16W", 6 }, { "16W", 8 },
    };

    /// <summary>
    /// Two groups, each with one bye: placed automatically and played until no match is left
    /// (side 1 always wins in group 1, side 2 in group 2). Exactly "remaining" players per group
    /// are still in, the rest are out after one loss (S) or two (W); with 1 left, the champion
    /// sits in the box after the final; the playoff marks exactly those still in.
    /// </summary>
    [Theory]
    [MemberData(nameof(RemainingChoices))]
    public void EveryFormatPlaysToTheEndOrStopsAtTheRemainingChoice(string format, int remaining)
    {
        using var host = new TmAppHost();
        TournamentPlay.Settings(host, format, remaining, groups: 2);
        var size = host.Get<IBaseSetting>().GameFormatNum[format];
        TournamentPlay.MarkBye(host, size);
        TournamentPlay.AddPlayers(host, 2 * (size - 1));
        TournamentPlay.Place(host);

        TournamentPlay.PlayAll(host, game => game.Kumi == 1 ? 0 : 1);

        var playerMethod = host.Get<IPlayerDataMethod>();
        var players = playerMethod.SelectAllData2List();
        var left = players.Where(p => p.WinFlag == WinFlagType.Win).ToList();
        var lossesToGoOut = format.EndsWith('W') ? 2 : 1;
        Assert.Equal(0, host.Get<IGameResultMethod>().RemainingMatches());
        Assert.Equal(2 * remaining, left.Count);
        Assert.All(players.Except(left), p => Assert.Equal(lossesToGoOut, p.LoseCount));
        Assert.All(left, p => Assert.True(p.LoseCount < lossesToGoOut));
        if (remaining == 1)
        {
            var boxes = host.Get<IBoxDataMethod>().SelectAllData2List();
            var champions = boxes.Where(b => b.BoxNo == boxes.Max(x => x.BoxNo)).Select(b => b.PlayerNo);
            Assert.Equal(left.Select(p => p.PlayerNo).Order(), champions.Order());
        }

        playerMethod.SetPlayoff();
        Assert.Equal(left.Count, playerMethod.GetPlayoffTargetCount());
        Assert.Equal(left.Select(p => p.PlayerNo), playerMethod.SelectAllData2List(true).Select(p => p.PlayerNo));
    }

    /// <summary>Two players of each club, one group: no first-round match pairs club mates.</summary>
    [Theory]
    [InlineData("4S")]
    [InlineData("8S")]
    [InlineData("16S")]
    [InlineData("32S")]
    [InlineData("8W")]
    [InlineData("16W")]
    public void BoxAutoSetHomeKeepsClubMatesApartInTheFirstRound(string format)
    {
        using var host = new TmAppHost();
        TournamentPlay.Settings(host, format, 1);
        TournamentPlay.AddPlayers(host, host.Get<IBaseSetting>().GameFormatNum[format], no => $"クラブ{(no + 1) / 2}");

        TournamentPlay.Place(host, keepClubsApart: true);

        var firstRound = host.Get<IBoxDataMethod>().GetW1BoxDataSelect().GroupBy(b => b.NextWinBoxNo);
        Assert.All(firstRound, match => Assert.NotEqual(match.First().HomeName, match.Last().HomeName));
    }

    [Fact]
    public void WithoutClassesTheOtherSideGetsTheWinPointAndEqualPointsAreAnError()
    {
        using var host = new TmAppHost();
        host.Get<IBaseSetting>().UseClass = UseClassStatus.NotUse;
        host.Get<IBaseSetting>().WinPoint = 5;
        var game = host.Get<IGameResult>();
        foreach (var side in game.GameResultDtls)
        {
            side.BoxData = host.Get<IBoxData>();
            side.PlayerData = host.Get<IPlayerData>();
        }

        game.GameResultDtls[0].Point = 2;
        host.Get<IGameResultMethod>().PointCheck(game, 0);
        Assert.Equal(5, game.GameResultDtls[1].Point);

        game.GameResultDtls[0].Point = 5;
        host.Get<IGameResultMethod>().PointCheck(game, 0);
        Assert.NotEmpty(game.Errors.GetErrors(nameof(IGameResult.Point1Monitoring)));
    }

    /// <summary>
    /// Player 1 needs 3 points (class 1), player 2 needs 5 (class 2): 4 points for player 2 fills
    /// in player 1's 3, and player 1 wins with fewer points; both at their class points is an error.
    /// </summary>
    [Fact]
    public void WithClassesTheSideAtItsClassPointWins()
    {
        using var host = new TmAppHost();
        TournamentPlay.Settings(host, "2S", 1, useClass: UseClassStatus.Use);
        var classes = new ObservableCollection<IPlayerLank>();
        foreach (var (name, point) in new[] { ("初段", 3), ("二段", 5) })
        {
            var lank = host.Get<IPlayerLank>();
            lank.ClassName = name;
            lank.Point = point;
            classes.Add(lank);
        }
        host.Get<IPlayerLankMethod>().SaveValue(classes);
        TournamentPlay.AddPlayers(host, 2, playerClass: no => no);
        TournamentPlay.Place(host);
        var method = host.Get<IGameResultMethod>();
        var game = TournamentPlay.Games(host, GetGameType.Yotei).Single();
        var second = game.GameResultDtls.Single(d => d.PlayerData.PlayerNo == 2);
        var first = game.GameResultDtls.Single(d => d != second);

        second.Point = 5;
        first.Point = 3;
        method.PointCheck(game, 0, false);
        Assert.NotEmpty(game.Errors.GetErrors(nameof(IGameResult.Point1Monitoring)));

        second.Point = 4;
        first.Point = null;
        method.PointCheck(game, game.GameResultDtls.IndexOf(second));
        Assert.Equal(3, first.Point);
        game.Status = GameStatus.GameEnd;
        method.SaveValue(game);
        Assert.Equal(1, host.Get<IBoxDataMethod>().SelectValue(1, 3).PlayerNo);
    }

    /// <summary>
    /// A finished first-round 8W match may be cancelled while its next matches have not started:
    /// its winner's and loser's next boxes are emptied. Once the next match has started, it may not.
    /// </summary>
    [Fact]
    public void AFinishedMatchCanBeCancelledUntilItsNextMatchStarts()
    {
        using var host = new TmAppHost();
        TournamentPlay.Settings(host, "8W", 1);
        TournamentPlay.AddPlayers(host, 8);
        TournamentPlay.Place(host);
        var method = host.Get<IGameResultMethod>();
        var boxMethod = host.Get<IBoxDataMethod>();
        var games = TournamentPlay.Games(host, GetGameType.Yotei);

        TournamentPlay.Play(host, games[0], 0);
        var next = games[0].GameResultDtls[0].BoxData;
        Assert.True(method.TorikeshiCheck(1, next.NextWinGameNo, next.NextLoseGameNo));
        Assert.Equal(2, boxMethod.TorikeshiUpdate(1, next.NextWinBoxNo, next.NextLoseBoxNo));
        Assert.Equal(Consts.PlayerNotSet, boxMethod.SelectValue(1, next.NextWinBoxNo).PlayerNo);
        Assert.Equal(Consts.PlayerNotSet, boxMethod.SelectValue(1, next.NextLoseBoxNo).PlayerNo);

        TournamentPlay.Play(host, games[1], 0);
        var started = TournamentPlay.Games(host, GetGameType.Yotei).Single(g => g.GameNo == next.NextWinGameNo);
        started.Status = GameStatus.GameStart;
        method.SaveValue(started);
        var next2 = games[1].GameResultDtls[0].BoxData;
        Assert.False(method.TorikeshiCheck(1, next2.NextWinGameNo, next2.NextLoseGameNo));
    }

    /// <summary>
    /// Each visit to the bracket sheet builds its view model anew on the shared group selection.
    /// When the group changes, only the later sheet is refilled; the earlier one keeps its group.
    /// </summary>
    [Theory]
    [InlineData("2S")]
    [InlineData("4S")]
    [InlineData("8S")]
    [InlineData("16S")]
    [InlineData("32S")]
    [InlineData("8W")]
    [InlineData("16W")]
    public void AnEarlierBracketSheetStopsFollowingTheGroup(string format)
    {
        using var host = new TmAppHost();
        TournamentPlay.Settings(host, format, 1, groups: 2);
        var fill = new CountingFill();
        host.Container.RegisterSingleton<ITmSelect, TmSelect>();
        host.Container.RegisterInstance<ITmPrintMethod>(fill);
        host.Container.RegisterInstance<IDialogService>(new RecordingDialogs());
        host.Get<ITmSelect>().Kumi = 1;
        var type = typeof(Consts).Assembly.GetType($"TMApp.ViewModels.Reports.UcTm{format.ToLowerInvariant()}ViewModel")!;

        var earlier = (ITmExcelBlock)host.Container.Resolve(type);
        var later = (ITmExcelBlock)host.Container.Resolve(type);
        fill.Fills = 0;
        host.Get<ITmSelect>().Kumi = 2;

        Assert.Equal((1, "1", "2"), (fill.Fills, earlier.Kumi, later.Kumi));
    }

    /// <summary>Counts the sheet fills; the real fill sets the wait cursor, which needs WPF.</summary>
    sealed class CountingFill : ITmPrintMethod
    {
        public int Fills { get; set; }

        public void SetOutputData(ITmSelect tmSelect, IBaseSetting baseSetting, ObservableCollection<IGameResult> GameResult,
            ObservableCollection<string> PlayerName, ObservableCollection<string> HomeName, ObservableCollection<KikenFlag> Kiken,
            ObservableCollection<Result> LineBoxResult, ObservableCollection<Result> LineBoxNext,
            ObservableCollection<FreeSpace> LineFreeSpace, ObservableCollection<Result> LineGameResult,
            ObservableCollection<int> GameNoDisp, ObservableCollection<int?> Point, List<IBoxData> boxDatas,
            List<IPlayerData> playerDatas) => Fills++;
    }
}
