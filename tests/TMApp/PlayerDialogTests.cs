using System.Reflection;
using Prism.Dialogs;
using TMApp.Models;
using TMApp.ViewModels;
using TMApp.ViewModels.Dialogs;
using Tests.SpeakCtrl;
using Unity;
using Xunit;

namespace Tests.TMApp;

/// <summary>
/// The players screen's dialogs (their view models; the list itself and drag and drop need WPF):
/// the player card's Save button, and the choice of players for automatic placement.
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
}
