using System.Reflection;
using Prism.Dialogs;
using TMApp.Models;
using TMApp.Models.Database;
using TMApp.ViewModels;
using TMApp.ViewModels.Dialogs;
using Tests.SpeakCtrl;
using Unity;
using Xunit;

namespace Tests.TMApp;

/// <summary>
/// The players screen's dialogs (their view models; the list itself and drag and drop need WPF):
/// the player card's Save button, and the choice of players for automatic placement; and the older
/// players screen's view model, which shares the list's numbering, placing and clearing.
/// </summary>
public class PlayerDialogTests
{
    /// <summary>Hands the dialog view model the close listener, as the dialog service does; its results land in the returned list.</summary>
    static List<IDialogResult> Closes(IDialogAware dialog)
    {
        var closes = new List<IDialogResult>();
        var listener = Activator.CreateInstance(typeof(DialogCloseListener), BindingFlags.Instance | BindingFlags.NonPublic, null,
            [(Action<IDialogResult>)closes.Add], null);
        dialog.GetType().GetField("<RequestClose>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(dialog, listener);
        return closes;
    }

    static TmAppHost Host(out RecordingDialogs dialogs)
    {
        var host = new TmAppHost();
        dialogs = new RecordingDialogs();
        host.Container.RegisterInstance<IDialogService>(dialogs);
        return host;
    }

    /// <summary>
    /// The buttons bind before the player is passed; afterwards Save is offered exactly while the
    /// player has no error, each time the button is re-queried, and it answers Update.
    /// </summary>
    [Fact]
    public void SaveFollowsTheSurnameAndAnswersUpdate()
    {
        using var host = Host(out _);
        host.NewFile();
        var dialog = host.Get<UcPlayerInfoCardFormatItemDetailViewModel>();
        var closes = Closes(dialog);
        Assert.False(dialog.SaveCommand.CanExecute(null));
        bool? offered = null;
        dialog.SaveCommand.CanExecuteChanged += (_, _) => offered = dialog.SaveCommand.CanExecute(null);

        var player = host.Get<IPlayerData>();
        player.UseClass = UseClassStatus.NotUse;
        dialog.OnDialogOpened(new DialogParameters { { "PlayerData", player }, { "ModeType", DisplayModeType.New } });
        Assert.False(offered);
        player.KanjiSei = "山田";
        Assert.True(offered);
        player.KanjiSei = " ";
        Assert.False(offered);
        player.KanjiSei = "鈴木";
        dialog.SaveCommand.Execute();

        Assert.Equal(ButtonResult.OK, closes.Single().Result);
        Assert.Equal(InputModeType.Update, closes.Single().Parameters.GetValue<InputModeType>(nameof(InputModeType)));
    }

    /// <summary>The Delete button binds before the mode is passed; opening in Update mode shows it.</summary>
    [Fact]
    public void OpeningInUpdateModeShowsDelete()
    {
        using var host = Host(out _);
        host.NewFile();
        var dialog = host.Get<UcPlayerInfoCardFormatItemDetailViewModel>();
        var changed = new List<string>();
        dialog.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        dialog.OnDialogOpened(new DialogParameters { { "PlayerData", host.Get<IPlayerData>() }, { "ModeType", DisplayModeType.Update } });

        Assert.Contains(nameof(dialog.IsDeleteButtonVisible), changed);
        Assert.True(dialog.IsDeleteButtonVisible);
    }

    /// <summary>
    /// Automatic placement offers the players not yet placed and without errors (in a playoff,
    /// only its players), and takes no more than there are open boxes.
    /// </summary>
    [Fact]
    public void AutoPlacementOffersUnplacedPlayersUpToTheOpenBoxes()
    {
        using var host = Host(out var dialogs);
        TournamentPlay.Settings(host, "4S", 1);
        TournamentPlay.MarkBye(host, 4);
        TournamentPlay.AddPlayers(host, 5);
        var players = host.Get<IPlayerDataMethod>();
        var noName = players.GetPlayerData(5);
        noName.KanjiSei = "";
        players.SaveValue(noName);
        var box = host.Get<IBoxDataMethod>().GetW1BoxData().First(b => b.BoxNo == 1);
        box.PlayerNo = 1;
        host.Get<IBoxDataMethod>().SaveValue(box);

        var select = host.Get<UcPlayerSelectViewModel>();
        var closes = Closes(select);
        select.OnDialogOpened(new DialogParameters { { "SelectMode", Consts.PlayerSelectType.AutoSet } });
        Assert.Equal([2, 3, 4], select.PlayerDatas.Select(p => p.PlayerNo));
        Assert.Equal(2, select.SelectMax);

        select.IsAllSelected = true;
        select.AllSelectCommand.Execute();
        select.OkCommand.Execute();
        Assert.Equal(["選択可能人数を超えています。"], dialogs.Shown.Where(s => s.Name == "UcMessage").Select(s => s.Parameters.GetValue<string>("Text")));
        Assert.Empty(closes);
        select.PlayerDatas.Last().PlayerSelect = false;
        select.OkCommand.Execute();
        Assert.Equal([2, 3], closes.Single().Parameters.GetValue<List<int>>("selectPlayers"));

        var playoffPlayer = players.GetPlayerData(3);
        playoffPlayer.Playoff = PlayoffStatus.Yes;
        players.SaveValue(playoffPlayer);
        host.Get<IBaseSetting>().Playoff = PlayoffStatus.Yes;
        select.OnDialogOpened(new DialogParameters { { "SelectMode", Consts.PlayerSelectType.AutoSet } });
        Assert.Equal([3], select.PlayerDatas.Select(p => p.PlayerNo));
    }

    /// <summary>
    /// Choosing one player (the referee) offers those not in a running match, also when a player
    /// is in two of them, narrowed by a name also where the kana are left empty; a failed read of
    /// the boxes ends the dialog with Abort after a message.
    /// </summary>
    [Fact]
    public void ChoosingOneLeavesOutThePlayersOfRunningMatches()
    {
        using var host = Host(out var dialogs);
        TournamentPlay.Settings(host, "4S", 1);
        TournamentPlay.AddPlayers(host, 4);
        TournamentPlay.Place(host);
        var method = host.Get<IGameResultMethod>();
        foreach (var game in TournamentPlay.Games(host, GetGameType.Yotei).Take(2))
            TournamentPlay.Play(host, game, 0);
        foreach (var game in TournamentPlay.Games(host, GetGameType.All).Where(g => g.GameNo != 2))
        {
            game.Status = GameStatus.GameStart;
            method.SaveValue(game);
        }
        var running = TournamentPlay.Games(host, GetGameType.Running).SelectMany(g => g.GameResultDtls).Select(d => d.BoxData.PlayerNo);

        var select = host.Get<UcPlayerSelectViewModel>();
        var closes = Closes(select);
        select.OnDialogOpened(new DialogParameters { { "SelectMode", Consts.PlayerSelectType.One } });
        Assert.Equal(Enumerable.Range(1, 4).Except(running), select.PlayerDatas.Select(p => p.PlayerNo));
        select.FillterValue = "選手";
        select.FillterCommand.Execute();
        Assert.Equal(Enumerable.Range(1, 4).Except(running), select.PlayerDatas.Select(p => p.PlayerNo));
        select.FillterValue = "鈴木";
        select.FillterCommand.Execute();
        Assert.Empty(select.PlayerDatas);

        host.Get<IDbConnection>().ExecQuery("drop table BoxInfo;");
        select.OnDialogOpened(new DialogParameters { { "SelectMode", Consts.PlayerSelectType.One } });
        Assert.Equal(ButtonResult.Abort, closes.Single().Result);
        Assert.Single(dialogs.Shown, s => s.Name == "UcMessage");
    }

    /// <summary>
    /// The older players screen (UcPlayerRegist) with the playoff filter hiding placed players 2
    /// and 3: a new player is numbered past them, taking a hidden player's box moves that player
    /// out, and clearing the positions clears the hidden players too.
    /// </summary>
    [Fact]
    public void ThePlayersScreenKeepsThePlayersTheFilterHides()
    {
        using var host = Host(out _);
        TournamentPlay.Settings(host, "4S", 1);
        TournamentPlay.AddPlayers(host, 3);
        var players = host.Get<IPlayerDataMethod>();
        var boxes = host.Get<IBoxDataMethod>();
        foreach (var no in new[] { 2, 3 })
        {
            var player = players.GetPlayerData(no);
            (player.Kumi, player.KumiOfNumber) = (1, no);
            players.SaveValue(player);
            var box = boxes.GetW1BoxData().First(b => b.BoxNo == no);
            box.PlayerNo = no;
            boxes.SaveValue(box);
        }
        var playoffPlayer = players.GetPlayerData(1);
        playoffPlayer.Playoff = PlayoffStatus.Yes;
        players.SaveValue(playoffPlayer);
        host.Get<IBaseSetting>().Playoff = PlayoffStatus.Yes;
        host.Container.RegisterSingleton<IPlayerDataSync, PlayerDataSync>();
        var screen = host.Get<UcPlayerRegistViewModel>();

        screen.NewPlayerKanjiSei = "山田";
        screen.PlayerDataAddCommand.Execute();
        Assert.Equal([1, 2, 3, 4], players.GetPlayerData().Select(p => p.PlayerNo));
        Assert.Equal("選手3", players.GetPlayerData(3).KanjiSei);

        screen.SelectPlayerData = screen.PlayerDatas.First(p => p.PlayerNo == 1);
        (screen.SelectPlayerData.Kumi, screen.SelectPlayerData.KumiOfNumber) = (1, 2);
        screen.DgPlayerRowEditEnding.Execute();
        Assert.Equal(1, boxes.GetW1BoxData().First(b => b.BoxNo == 2).PlayerNo);
        Assert.Null(players.GetPlayerData(2).KumiOfNumber);

        host.Get<IAppStatus>().PlayerPositionAllClearAction.ActionProc();
        Assert.All(players.GetPlayerData(), p => Assert.Null(p.KumiOfNumber));
        Assert.All(boxes.GetW1BoxData(), b => Assert.Equal(Consts.PlayerNotSet, b.PlayerNo));
    }

    /// <summary>
    /// Once a later visit opens the older players screen again, the screen of the earlier visit no
    /// longer reloads when the player data changes.
    /// </summary>
    [Fact]
    public void AnEarlierPlayersScreenStopsFollowingTheData()
    {
        using var host = Host(out _);
        TournamentPlay.Settings(host, "4S", 1);
        host.Container.RegisterSingleton<IPlayerDataSync, PlayerDataSync>();
        var earlier = host.Get<UcPlayerRegistViewModel>();
        var later = host.Get<UcPlayerRegistViewModel>();
        var (earlierList, laterList) = (earlier.PlayerDatas, later.PlayerDatas);

        host.Get<IPlayerDataSync>().DataSync = true;

        Assert.Same(earlierList, earlier.PlayerDatas);
        Assert.NotSame(laterList, later.PlayerDatas);
    }
}
