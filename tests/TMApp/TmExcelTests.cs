/*
 * Builds bracket blocks the way the view models would fill them, prints them to a workbook in the
 * host's temp folder, and checks the written cells. Block sizes the lists, Won marks one finished
 * game, and Print runs the output with the chosen format and point display. Where finds a cell or
 * line range from the template's comments, and IsWonLine reads a range's borders.
 */
using ClosedXML.Excel;
using TMApp.Models;
using Unity;
using Xunit;

namespace Tests.TMApp;

/// <summary>
/// The bracket's Excel output (TmExcelPrintMethod.ExcelPrint with the templates shipped beside the
/// program), for blocks indexed as the bracket view models fill them through TmPrintMethod
/// (names, clubs, points and box lines by box number, game numbers and game lines by game number),
/// read back from the written workbook. The cells are found by the template's own comments.
/// </summary>
public class TmExcelTests
{
    /// <summary>A block sized as UcTm{format}ViewModel.InitValue sizes it: n first-round boxes, games games.</summary>
    static TmExcelBlock Block(string kumi, int n, int games)
    {
        var block = new TmExcelBlock { Kumi = kumi };
        // PlayerName, Kiken and LineFreeSpace get 2*games+2 entries with index 0 unused, so
        // later-round slots fit after the first round: 8 boxes and 7 games give indices up to 15,
        // and 15 games give up to 31, the champion box used below.
        for (var i = 0; i <= 2 * games + 1; i++)
        {
            block.PlayerName.Add("");
            block.Kiken.Add(KikenFlag.Normal);
            block.LineFreeSpace.Add(FreeSpace.FreeSpace);
        }
        // Clubs exist only for first-round boxes, so HomeName is indexed 1..n.
        for (var i = 0; i <= n; i++) block.HomeName.Add("");
        // These lists are indexed by box number, from 1 to 2*games.
        for (var i = 0; i <= 2 * games; i++)
        {
            block.LineBoxResult.Add(Result.NotStart);
            block.LineBoxNext.Add(Result.NotStart);
            block.Point.Add(null);
        }
        // These lists are indexed by game number, from 1 to games.
        for (var i = 0; i <= games; i++)
        {
            block.LineGameResult.Add(Result.NotStart);
            block.GameNoDisp.Add(0);
        }
        return block;
    }

    /// <summary>Game gameNo ended, box1 (2g-1) beating box2 (2g), as SetOutputData shows it.</summary>
    static void Won(TmExcelBlock block, int gameNo, int point1, int point2)
    {
        // Game g's boxes are 2g-1 and 2g; for game 1 that is boxes 1 and 2.
        int box1 = 2 * gameNo - 1, box2 = 2 * gameNo;
        block.LineBoxResult[box1] = Result.Win;
        block.LineBoxResult[box2] = Result.Lose;
        block.LineBoxNext[box1] = block.LineBoxNext[box2] = Result.Win;
        block.LineGameResult[gameNo] = Result.Win;
        block.GameNoDisp[gameNo] = gameNo;
        block.Point[box1] = point1;
        block.Point[box2] = point2;
    }

    /// <summary>
    /// The settings are written to the shared IBaseSetting singleton before TmExcelPrintMethod is
    /// resolved, so the print reads this format, name, hall and date; TmSelect's PointDisp decides
    /// whether points are printed.
    /// </summary>
    static XLWorkbook Print(TmAppHost host, string format, bool pointDisp, params ITmExcelBlock[] blocks)
    {
        var setting = host.Get<IBaseSetting>();
        setting.GameFormat = format;
        setting.GameName = "市民大会";
        setting.HoleName = "市民体育館";
        setting.FromDay = setting.ToDay = new DateTime(2025, 5, 3);
        host.Container.RegisterType<ITmExcelProperty, TmExcelProperty>();
        host.Container.RegisterInstance<ITmSelect>(new TmSelect { PointDisp = pointDisp });
        var print = host.Container.Resolve<TmExcelPrintMethod>();
        var param = new TmExcelParam();
        param.BlockItems.AddRange(blocks);
        print.TmExcelParam = param;
        print.OutputPath = Path.Combine(host.Folder, "bracket.xlsx");
        print.ExcelPrint();
        // The caller owns the returned workbook and must dispose it.
        return new XLWorkbook(print.OutputPath);
    }

    /// <summary>The range of the template instruction that starts with prefix ("PlayerName,1", "LineBoxResult,B,1"...).</summary>
    static string Where(string format, string prefix)
    {
        using var template = new XLWorkbook(Path.Combine(AppContext.BaseDirectory, "Resources", $"{format}-template.xlsx"));
        // Single throws unless exactly one comment matches; requiring "}" or "," after the prefix
        // keeps "PlayerName,1" from matching "PlayerName,13".
        var cell = template.Worksheet("template").CellsUsed(XLCellsUsedOptions.Comments)
            .Single(c => c.GetComment().Text.Contains("{" + prefix + "}") || c.GetComment().Text.Contains("{" + prefix + ","));
        var text = cell.GetComment().Text;
        var instruction = text[(text.IndexOf("{" + prefix, StringComparison.Ordinal) + 1)..];
        var parts = instruction[..instruction.IndexOf('}')].Split(',');
        // For Line instructions, the last comma field is joined to the comment's cell as the
        // range's far corner; every other instruction names only its own cell.
        return parts[0].StartsWith("Line") ? $"{cell.Address}:{parts[^1]}" : cell.Address.ToString();
    }

    /// <summary>
    /// A won line is drawn as a thick red bottom border on every cell of its range.
    /// </summary>
    static bool IsWonLine(IXLWorksheet sheet, string range) => sheet.Range(range).Cells().All(c =>
        c.Style.Border.BottomBorder == XLBorderStyleValues.Thick && c.Style.Border.BottomBorderColor == XLColor.Red);

    /// <summary>
    /// Two blocks give two sheets, named by Kumi plus "組". Box 9 holds game 1's winner, a withdrawn
    /// box prints in red, and the output keeps no template comment in A1.
    /// </summary>
    [Fact]
    public void SingleEliminationGroupsGetASheetEachWithNamesPointsAndTheWinnersLine()
    {
        using var host = new TmAppHost();
        var group1 = Block("1", 8, 7);
        for (var box = 1; box <= 8; box++)
        {
            group1.PlayerName[box] = $"選手{box}";
            group1.HomeName[box] = $"クラブ{box}";
        }
        Won(group1, 1, 3, 1);
        group1.PlayerName[9] = "選手1";
        group1.Kiken[4] = KikenFlag.Kiken;
        var group2 = Block("2", 8, 7);
        group2.PlayerName[1] = "選手11";

        using var book = Print(host, "8S", true, group1, group2);

        Assert.Equal(new[] { "1組", "2組" }, book.Worksheets.Select(s => s.Name));
        var sheet = book.Worksheet("1組");
        Assert.Equal("市民大会", sheet.Cell(Where("8S", "GameName")).GetString());
        Assert.Equal("1", sheet.Cell(Where("8S", "Kumi")).GetString());
        Assert.Equal("選手1", sheet.Cell(Where("8S", "PlayerName,1")).GetString());
        Assert.Equal("クラブ1", sheet.Cell(Where("8S", "HomeName,1")).GetString());
        Assert.Equal("選手1", sheet.Cell(Where("8S", "PlayerName,9")).GetString());
        Assert.Equal((3, 1), (sheet.Cell(Where("8S", "Point,1")).GetValue<int>(), sheet.Cell(Where("8S", "Point,2")).GetValue<int>()));
        Assert.Equal(1, sheet.Cell(Where("8S", "GameNo,1")).GetValue<int>());
        Assert.True(IsWonLine(sheet, Where("8S", "LineBoxResult,B,1")));
        Assert.False(IsWonLine(sheet, Where("8S", "LineBoxResult,B,2")));
        Assert.Equal(XLColor.Red, sheet.Cell(Where("8S", "PlayerName,4")).Style.Font.FontColor);
        Assert.False(sheet.Cell("A1").HasComment);
        Assert.Equal("選手11", book.Worksheet("2組").Cell(Where("8S", "PlayerName,1")).GetString());
    }

    /// <summary>
    /// With pointDisp false, the Point cell is left empty even though the block holds points.
    /// </summary>
    [Fact]
    public void DoubleEliminationShowsTheLoserInTheLosersBracketTheChampionsLineAndNoPointsWhenHidden()
    {
        using var host = new TmAppHost();
        var block = Block("1", 8, 15);
        block.PlayerName[1] = "選手1";
        block.PlayerName[2] = "選手2";
        Won(block, 1, 3, 1);
        // The first-round loser moves into the losers' bracket (box 13), the final's winner into the champion box.
        block.PlayerName[13] = "選手2";
        block.LineGameResult[15] = Result.Win;
        block.PlayerName[31] = "選手1";

        using var book = Print(host, "8W", false, block);

        var sheet = book.Worksheet("1組");
        Assert.Equal("選手2", sheet.Cell(Where("8W", "PlayerName,13")).GetString());
        Assert.Equal("選手1", sheet.Cell(Where("8W", "PlayerName,31")).GetString());
        Assert.True(IsWonLine(sheet, Where("8W", "LineGameResult,B,15")));
        Assert.True(IsWonLine(sheet, Where("8W", "LineBoxResult,B,1")));
        Assert.True(sheet.Cell(Where("8W", "Point,1")).IsEmpty());
    }
}
