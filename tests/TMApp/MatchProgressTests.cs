using System.Collections.ObjectModel;
using Prism.Dialogs;
using TMApp.Models;
using TMApp.ViewModels.Dialogs;
using Tests.SpeakCtrl;
using Unity;
using Xunit;

namespace Tests.TMApp;

/// <summary>
/// The match-progress jobs' own rules: the automatic referee after a match ends, and when a card
/// may be announced.
/// </summary>
public class MatchProgressTests
{
    /// <summary>
    /// As "試合終了" does with the automatic referee on: the loser of the ended match referees the
    /// first upcoming match without table or referee that does not involve them, at the same table.
    /// </summary>
    [Fact]
    public void AfterAMatchEndsItsLoserRefereesTheNextFreeMatchAtTheSameTable()
    {
        using var host = new TmAppHost();
        TournamentPlay.Settings(host, "4S", 1);
        TournamentPlay.AddPlayers(host, 4);
        TournamentPlay.Place(host);
        var upcoming = new ObservableCollection<IGameResult>(TournamentPlay.Games(host, GetGameType.Yotei));
        var ended = upcoming[0];
        ended.TableNo = "2";

        TournamentPlay.Play(host, ended, 0);
        host.Get<IGameResultMethod>().AutoSetReferee(ended, upcoming);

        var next = TournamentPlay.Games(host, GetGameType.Yotei).Single(g => g.GameNo == upcoming[1].GameNo);
        Assert.Equal(ended.GameResultDtls[1].PlayerNameKanji, next.RefereeName);
        Assert.Equal("2", next.TableNo);
    }

    /// <summary>
    /// A standby call needs two real players who have not withdrawn; a game-start announcement
    /// needs the table as well.
    /// </summary>
    [Fact]
    public void AGameStartIsAnnouncedOnlyWithATableAndNoWithdrawnSide()
    {
        using var host = new TmAppHost();
        TournamentPlay.Settings(host, "2S", 1);
        TournamentPlay.AddPlayers(host, 2);
        TournamentPlay.Place(host);
        var card = (GameResult)TournamentPlay.Games(host, GetGameType.Yotei).Single();

        Assert.True(card.AutoSpeakCommand.CanExecute(GetGameType.Yotei));
        Assert.False(card.AutoSpeakCommand.CanExecute(GetGameType.Running));
        card.TableNo = "1";
        Assert.True(card.AutoSpeakCommand.CanExecute(GetGameType.Running));
        card.GameResultDtls[1].BoxData.KikenFlag = KikenFlag.Kiken;
        Assert.False(card.AutoSpeakCommand.CanExecute(GetGameType.Yotei));
    }

    /// <summary>
    /// The card's detail dialog closed by the window's close button gives the card its own
    /// actions back, so a later print prints.
    /// </summary>
    [Fact]
    public void ACardsDetailDialogClosedByTheWindowGivesTheCardItsActionsBack()
    {
        using var host = new TmAppHost();
        host.Container.RegisterInstance<IDialogService>(new RecordingDialogs());
        TournamentPlay.Settings(host, "2S", 1);
        TournamentPlay.AddPlayers(host, 2);
        TournamentPlay.Place(host);
        var card = TournamentPlay.Games(host, GetGameType.Yotei).Single();
        var prints = 0;
        card.PrintAction = () => prints++;

        var dialog = host.Get<UcMatchProgressCardFormatItemDetailViewModel>();
        dialog.OnDialogOpened(new DialogParameters { { "GameResult", card } });
        dialog.OnDialogClosed();
        card.PrintAction();

        Assert.Equal(1, prints);
    }
    /// <summary>
    /// "試合終了" is re-checked on each entered score, against that score: offered for 1 to 3, not
    /// once both sides have 1.
    /// </summary>
    [Fact]
    public void TheEndButtonIsReCheckedWithTheScoreJustEntered()
    {
        using var host = new TmAppHost();
        TournamentPlay.Settings(host, "2S", 1);
        TournamentPlay.AddPlayers(host, 2);
        TournamentPlay.Place(host);
        var card = (GameResult)TournamentPlay.Games(host, GetGameType.Yotei).Single();
        var canEnd = new List<bool>();
        card.GameEndBtnCommand.CanExecuteChanged += (_, _) => canEnd.Add(card.GameEndBtnCommand.CanExecute());

        card.Point1Monitoring = 1;
        card.Point2Monitoring = 3;
        Assert.True(canEnd.Last());
        card.Point2Monitoring = 1;
        Assert.False(canEnd.Last());
    }
    /// <summary>
    /// Correcting a finished match's points (訂正) saves the points without moving the bracket
    /// again, so its loser keeps a single loss.
    /// </summary>
    [Fact]
    public void CorrectingAFinishedMatchsPointsCountsNoSecondLoss()
    {
        using var host = new TmAppHost();
        TournamentPlay.Settings(host, "8W", 1);
        TournamentPlay.AddPlayers(host, 8);
        TournamentPlay.Place(host);
        var match = TournamentPlay.Games(host, GetGameType.Yotei)[0];
        TournamentPlay.Play(host, match, 0);

        var finished = TournamentPlay.Games(host, GetGameType.End).Single().DeepCloneResult();
        finished.GameResultDtls[1].Point = 2;
        host.Get<IGameResultMethod>().SaveValue(finished, true);

        var corrected = TournamentPlay.Games(host, GetGameType.End).Single();
        Assert.Equal(2, corrected.GameResultDtls[1].Point);
        Assert.Equal(1, host.Get<IPlayerDataMethod>().GetPlayerData(corrected.GameResultDtls[1].PlayerData.PlayerNo).LoseCount);
    }
}
