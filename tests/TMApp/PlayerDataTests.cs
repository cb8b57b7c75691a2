/*
 * Checks player records: registering, editing and deleting through IPlayerDataMethod, the field
 * errors the player dialog shows, club-aware box placing and the Shift-JIS CSV export. Register
 * creates players as the players screen does, and Errors reads one field's errors through
 * INotifyDataErrorInfo. Several tests first store classes through IPlayerLankMethod so players can
 * refer to them.
 */
using System.ComponentModel;
using System.Text;
using TMApp.Models;
using Xunit;

namespace Tests.TMApp;

public class PlayerDataTests
{
    /// <summary>
    /// Shift-JIS needs the code-pages provider on .NET Core and later, so it is registered once for
    /// the class before any test reads the CSV back.
    /// </summary>
    static PlayerDataTests() => Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

    /// <summary>A new player as the players screen makes one: resolved, given the class setting, numbered max + 1.</summary>
    private static IPlayerData Register(TmAppHost host, string sei, string mei, string home, int playerClass = 0, PlayoffStatus playoff = PlayoffStatus.No)
    {
        // Players are read before the new one is created, so its number is the current maximum
        // plus one, or 1 in an empty file. Two registrations therefore get numbers 1 and 2.
        var players = host.Get<IPlayerDataMethod>().GetPlayerData();
        var player = host.Get<IPlayerData>();
        // The player takes UseClass from the base settings, so its class validation follows the
        // file's setting.
        player.UseClass = host.Get<IBaseSetting>().UseClass;
        (player.KanjiSei, player.KanjiMei, player.KanaSei, player.KanaMei, player.HomeName, player.HomeNameKana) = (sei, mei, "セイ", "メイ", home, "ショゾク");
        player.PlayerClass = playerClass;
        player.Playoff = playoff;
        player.PlayerNo = players.Count > 0 ? players.Max(x => x.PlayerNo) + 1 : 1;
        host.Get<IPlayerDataMethod>().SaveValue(player);
        return player;
    }

    /// <summary>The errors the player dialog shows beside one field.</summary>
    private static IEnumerable<string> Errors(IPlayerData player, string field)
        => ((INotifyDataErrorInfo)player).GetErrors(field).Cast<string>();

    [Fact]
    public void APlayerIsRegisteredEditedAndDeleted()
    {
        using var host = new TmAppHost();
        host.NewFile();
        // The single stored class takes ID 1, so playerClass 1 links the first player to A級. The
        // second player, with class 0, has no PlayerLank.
        host.Get<IPlayerLankMethod>().SaveValue([new PlayerLank { ClassName = "A級", Point = 3 }]);
        var method = host.Get<IPlayerDataMethod>();
        Register(host, "山田", "太郎", "東京クラブ", playerClass: 1);
        Register(host, "鈴木", "花子", "大阪クラブ");

        var player = method.GetPlayerData(2);
        Assert.Equal(("鈴木", "花子", "大阪クラブ", null), (player.KanjiSei, player.KanjiMei, player.HomeName, player.PlayerLank));
        player.HomeName = "京都クラブ";
        method.SaveValue(player);
        Assert.Equal("京都クラブ", method.GetPlayerData(2).HomeName);
        Assert.Equal("A級", method.GetPlayerData(1).PlayerLank.ClassName);

        // Deleting player 1 leaves only player number 2.
        method.DeleteValue(method.GetPlayerData(1));
        Assert.Equal([2], method.GetPlayerData().Select(x => x.PlayerNo));
    }

    [Fact]
    public void TheSurnameIsRequired()
    {
        using var host = new TmAppHost();
        var player = host.Get<IPlayerData>();
        // A surname made of a single space counts as missing.
        player.KanjiSei = " ";
        Assert.Equal(["漢字（姓）は必須入力です。"], Errors(player, nameof(IPlayerData.KanjiSei)));
        player.KanjiSei = "山田";
        Assert.False(player.HasErrors);
    }

    /// <summary>
    /// A class of 0 (none chosen) is an error only when classes are in use.
    /// </summary>
    [Theory]
    [InlineData(UseClassStatus.Use, 0, true)]
    [InlineData(UseClassStatus.Use, 1, false)]
    [InlineData(UseClassStatus.NotUse, 0, false)]
    public void AClassMustBeChosenOnlyWhenClassesAreUsed(UseClassStatus useClass, int playerClass, bool error)
    {
        using var host = new TmAppHost();
        var player = host.Get<IPlayerData>();
        player.UseClass = useClass;
        player.PlayerClass = playerClass;
        Assert.Equal(error, player.HasErrors);
    }

    [Fact]
    public void GroupAndPositionMustLieWithinTheTournament()
    {
        using var host = new TmAppHost();
        var player = host.Get<IPlayerData>();
        (player.MaxKumiNumber, player.MaxKumiOfNumber) = (2, 8);
        player.Kumi = 3;
        player.KumiOfNumber = 9;
        Assert.Equal(["1から2までの数値を入力してください。"], Errors(player, nameof(IPlayerData.Kumi)));
        Assert.Equal(["1から8までの数値を入力してください。"], Errors(player, nameof(IPlayerData.KumiOfNumber)));
        Assert.False(player.BoxSetOK);

        player.Kumi = 2;
        player.KumiOfNumber = 8;
        Assert.True(player.BoxSetOK);
    }

    /// <summary>Club-aware placing of 6 players without a club into 4 boxes: the boxes fill, the rest wait, no temporary club name is left.</summary>
    [Fact]
    public void ClubAwarePlacingWithMorePlayersThanBoxesFillsTheBoxesAndClearsTheTemporaryClubNames()
    {
        using var host = new TmAppHost();
        TournamentPlay.Settings(host, "4S", 1);
        TournamentPlay.AddPlayers(host, 6);
        var method = host.Get<IPlayerDataMethod>();
        var players = method.GetPlayerData();

        // GetW1BoxData supplies the boxes, and every player's number is passed as the list to
        // place.
        method.BoxAutoSetHome(players, host.Get<IBoxDataMethod>().GetW1BoxData(), players.Select(p => p.PlayerNo).ToList());

        // Four of the six players end up with a box, and the other two stay unplaced.
        Assert.Equal(4, method.GetPlayerData().Count(p => p.BoxSetOK));
        // Both the stored records and the in-memory list end with an empty HomeName, so no
        // temporary club name remains in either.
        Assert.All(method.GetPlayerData().Concat(players), p => Assert.Equal("", p.HomeName));
    }

    [Theory]
    [InlineData(false, 2)]
    [InlineData(true, 1)]
    public void PlayersAreExportedToShiftJisCsv(bool playoffOnly, int rows)
    {
        using var host = new TmAppHost();
        host.NewFile();
        host.Get<IPlayerLankMethod>().SaveValue([new PlayerLank { ClassName = "A級", Point = 3 }]);
        Register(host, "山田", "太郎", "東京クラブ", playerClass: 1, playoff: PlayoffStatus.Yes);
        Register(host, "鈴木", "花子", "大阪クラブ");
        var csv = Path.Combine(host.Folder, "players.csv");

        Assert.True(host.Get<IPlayerDataMethod>().CsvOutput(csv, playoffOnly));

        var lines = File.ReadAllLines(csv, Encoding.GetEncoding("shift-jis"));
        Assert.Equal("漢字_姓,漢字_名,カナ_姓,カナ_名,所属名,所属名カナ,クラス", lines[0]);
        // The class column holds the class name rather than its ID.
        Assert.Equal("山田,太郎,セイ,メイ,東京クラブ,ショゾク,A級", lines[1]);
        Assert.Equal(rows + 1, lines.Length);
    }
}
