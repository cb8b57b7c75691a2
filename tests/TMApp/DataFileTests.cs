/*
 * Checks the data file's lifecycle: a new file's defaults, the upgrade of an older file when it is
 * opened, and the version check that sorts files into current, older and newer. Tests write SQL
 * through IDbConnection to put the Version table into the state under test, then reopen the file
 * or run the check.
 */
using System.Data.SQLite;
using TMApp.Models;
using TMApp.Models.Database;
using Xunit;

namespace Tests.TMApp;

public class DataFileTests
{
    [Fact]
    public void NewFileHasTheCurrentSchemaAndTheDefaultSettings()
    {
        using var host = new TmAppHost();
        var path = host.NewFile();

        using var reopened = new TmAppHost();
        Assert.True(reopened.Open(path));
        var setting = reopened.Get<IBaseSetting>();
        // A new file opens with format 2S, one group, one remaining, place name テーブル, classes
        // unused, settings not yet done and no players.
        Assert.Equal(("2S", 1, 1, "テーブル", UseClassStatus.NotUse), (setting.GameFormat, setting.Groups, setting.Remaining, setting.PlaceName, setting.UseClass));
        Assert.Equal(Consts.SettingNO, reopened.Get<IAppStatus>().Settings);
        Assert.Empty(reopened.Get<IPlayerDataMethod>().GetPlayerData());
    }

    [Fact]
    public void OpeningAnOlderFileUpgradesItToTheCurrentVersion()
    {
        using var host = new TmAppHost();
        var path = host.NewFile();
        // Dropping GameResult and setting the version to 1.0 makes the file look older. After Open
        // the version check passes and AllGameCount reads an empty GameResult again.
        host.Get<IDbConnection>().ExecQuery("drop table GameResult; update Version set version = '1.0';");

        Assert.True(host.Open(path));

        Assert.True(host.Get<IDbVersionMethod>().DbVersionCheck(Consts.DbVersion));
        Assert.Equal(0, host.Get<IGameResultMethod>().AllGameCount());
    }

    /// <summary>
    /// Each case pairs a Version row with the two checks against Consts.DbVersion. The 2.1 row
    /// counts as current, while 1.0 and a missing row count as older. The 9.9 row fails both
    /// checks.
    /// </summary>
    [Theory]
    [InlineData("2.1", true, false)]
    [InlineData("1.0", false, true)]
    [InlineData(null, false, true)]
    [InlineData("9.9", false, false)]
    public void TheVersionCheckTellsCurrentOlderAndNewerFilesApart(string version, bool current, bool older)
    {
        using var host = new TmAppHost();
        host.NewFile();
        host.Get<IDbConnection>().ExecQuery("delete from Version;");
        if (version != null)
        {
            host.Get<IDbConnection>().ExecQuery("insert into Version(version) values(@v);", [new SQLiteParameter("@v", version)]);
        }

        var check = host.Get<IDbVersionMethod>();
        Assert.Equal(current, check.DbVersionCheck(Consts.DbVersion));
        Assert.Equal(older, check.DbVersionCheckBefore(Consts.DbVersion));
    }
}
