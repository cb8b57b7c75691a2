/*
 * Exercises the class table through IPlayerLankMethod: adding, editing and deleting classes,
 * replacing the table with defaults from AppSettings, and the duplicate-name check on a single
 * PlayerLank. Stored reads the table back as (ID, name, points) tuples, so each assertion checks
 * IDs as well as values.
 */
using System.Collections.ObjectModel;
using TMApp.Models;
using Xunit;

namespace Tests.TMApp;

/// <summary>The class table of the base settings, driven as its view model drives it.</summary>
public class PlayerClassTests
{
    private static List<(int, string, int?)> Stored(TmAppHost host)
        => host.Get<IPlayerLankMethod>().GetPlayerLank().Select(x => (x.ID, x.ClassName, x.Point)).ToList();

    [Fact]
    public void ClassesAreAddedEditedAndDeleted()
    {
        using var host = new TmAppHost();
        host.NewFile();
        var method = host.Get<IPlayerLankMethod>();
        var list = method.GetPlayerLank();
        // The list is saved after each add, and the IDs come back as 1, 2 and 3 in the order the
        // classes were added.
        foreach (var (name, point) in new[] { ("A級", 3), ("B級", 2), ("C級", 1) })
        {
            list.Add(new PlayerLank { ClassName = name, Point = point });
            method.SaveValue(list);
        }
        Assert.Equal([(1, "A級", 3), (2, "B級", 2), (3, "C級", 1)], Stored(host));

        // The list is read again so each item carries its stored ID. Editing item 0 keeps ID 1.
        list = method.GetPlayerLank();
        list[0].ClassName = "S級";
        list[0].Point = 5;
        method.SaveValue(list);
        Assert.Equal([(1, "S級", 5), (2, "B級", 2), (3, "C級", 1)], Stored(host));

        // Deleting ID 2 leaves IDs 1 and 3 without renumbering. GetClassName looks a class up by
        // ID, so 3 still names C級.
        method.DeleteValue(list[1]);
        Assert.Equal([(1, "S級", 5), (3, "C級", 1)], Stored(host));
        Assert.Equal("C級", method.GetClassName(3));
    }

    [Fact]
    public void DefaultClassesReplaceTheTableWithIdsFromOne()
    {
        using var host = new TmAppHost();
        host.NewFile();
        var method = host.Get<IPlayerLankMethod>();
        // Two old classes are stored first so the replacement below has rows to remove.
        method.SaveValue([new PlayerLank { ClassName = "旧", Point = 9 }, new PlayerLank { ClassName = "旧2", Point = 8 }]);
        var defaults = host.Get<AppSettings>().DefaultClass.ClassItem;
        defaults.Add(new ClassItem { ClassName = "一般", ClassPoint = 7 });
        defaults.Add(new ClassItem { ClassName = "シニア", ClassPoint = 5 });

        var list = method.GetPlayerLank();
        // Clearing the list and saving the defaults replaces the whole table. The IDs start again
        // from 1 rather than continuing after the old rows.
        list.Clear();
        foreach (var item in defaults)
        {
            var lank = host.Get<IPlayerLank>();
            lank.ClassName = item.ClassName;
            lank.Point = item.ClassPoint;
            list.Add(lank);
        }
        method.SaveValue(list);

        Assert.Equal([(1, "一般", 7), (2, "シニア", 5)], Stored(host));
    }

    [Fact]
    public void AClassNameUsedTwiceIsAnError()
    {
        ObservableCollection<IPlayerLank> list = [new PlayerLank { ID = 1, ClassName = "A級", Point = 3 }];
        // Each check returns true when no item with another ID has the same name or points. They
        // are given to PlayerLank as LankCheckFunc and PointCheckFunc.
        bool LankDoubleCheck(string value, int id) => !list.Any(p => p.ID != id && p.ClassName == value);
        bool PointDoubleCheck(int value, int id) => !list.Any(p => p.ID != id && p.Point == value);

        // The check functions are set before ClassName and Point in the initializer, so the name
        // A級 is checked against the list. Point 2 differs from the listed 3, so only the name
        // error appears.
        var lank = new PlayerLank { ID = 2, LankCheckFunc = LankDoubleCheck, PointCheckFunc = PointDoubleCheck, ClassName = "A級", Point = 2 };

        Assert.True(lank.HasErrors);
        Assert.Equal(["クラスが重複しています。"], lank.GetErrors(nameof(IPlayerLank.ClassName)).Cast<string>());
        lank.ClassName = "B級";
        Assert.False(lank.HasErrors);
    }
}
