/*
 * Prepares the bound data for a report sheet with 16 name slots, 15 line entries and 8 game
 * entries. The injected constructor loads box, player and game-result lists on a thread-pool task
 * and waits for it. It then seeds each bound collection with placeholders in InitValue and lets
 * SetOutputData pass the collections, settings and lists to the print method to fill. A non-print
 * instance keeps listening to the selection object and refills when its display-update flag is set
 * during a change. The parameterless constructor supplies sample values only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Threading.Tasks;
using log4net;
using Prism.Dialogs;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using TMApp.Extentions;
using TMApp.Models;
using Unity;

namespace TMApp.ViewModels.Reports;

/// <summary>
/// Prism removes the view from its region on navigating away, so every return creates a new
/// instance and repeats the load.
/// </summary>
[RegionMemberLifetime(KeepAlive = false)]
public class UcTm8sViewModel : BindableBase, ITmExcelBlock
{
    private readonly IBaseSetting baseSetting;

    private readonly IBoxDataMethod boxDataMethod;

    private readonly IPlayerDataMethod playerDataMethod;
    private readonly ILog log;
    private readonly IDialogService dialogService;
    private readonly IGameResultMethod gameResultMethod;
    private ObservableCollection<IGameResult> gameResults;
    private List<IBoxData> boxDatas;
    private List<IPlayerData> playerDatas;
    private readonly ITmPrintMethod tmPrintMethod;
    /// <summary>
    /// The selection handler attached last. Each visit builds a new sheet (KeepAlive = false),
    /// so the next on-screen sheet detaches the previous one's through this field.
    /// </summary>
    private static System.ComponentModel.PropertyChangedEventHandler selectHandler;

    public ITmSelect TmSelect { get; set; }

    public ObservableCollection<KikenFlag> Kiken { get; } = new();

    public ObservableCollection<string> PlayerName { get; } = new();

    public ObservableCollection<string> HomeName { get; } = new();
    public ObservableCollection<Result> LineBoxResult { get; } = new();
    public ObservableCollection<Result> LineBoxNext { get; } = new();
    public ObservableCollection<Result> LineGameResult { get; } = new();
    public ObservableCollection<FreeSpace> LineFreeSpace { get; } = new();
    public ObservableCollection<int> GameNoDisp { get; } = new();

    public ObservableCollection<int?> Point { get; } = new();

    /// <summary>
    /// Calling it from code is a compile error; it fills 63 sample names after a blank slot 0, 62
    /// alternating Win/Lose lines and points 1000, 1001, then 2 to 14.
    /// </summary>
    [Obsolete("Designer only", true)]
    public UcTm8sViewModel()
    {
        Kaisaibi = $"{DateTime.Now:d} ～ {DateTime.Now:d}";
        HoleName = "テスト会場";
        GameName = "テスト大会";

        PlayerName.Add("");
        PlayerName.Add("選手１　名１");
        PlayerName.Add("選手２　名２");
        PlayerName.Add("選手３　名３");
        PlayerName.Add("選手４　名４");
        PlayerName.Add("選手５　名５");
        PlayerName.Add("選手６　名６");
        PlayerName.Add("選手７　名７");
        PlayerName.Add("選手８　名８");
        PlayerName.Add("選手９　名９");
        for (int i = 10; i <= 63; i++)
        {
            PlayerName.Add($"選手{i} 名{i}");
        }

        HomeName.Add("");
        for (int i = 1; i <= 32; i++)
        {
            HomeName.Add($"所属１２３４５６{i:00}");
        }

        HomeName[1] = "所属１２３４５";

        for (int i = 1; i <= 62; i++)
        {
            if (i % 2 == 1)
            {
                LineBoxResult.Add(Result.Win);
            }
            else
            {
                LineBoxResult.Add(Result.Lose);
            }
        }

        for (int i = 0; i <= 31; i++)
        {
            LineGameResult.Add(Result.Win);
            GameNoDisp.Add(i);
        }

        Point.Add(1000);
        Point.Add(1001);
        Point.Add(2);
        Point.Add(3);
        Point.Add(4);
        Point.Add(5);
        Point.Add(6);
        Point.Add(7);
        Point.Add(8);
        Point.Add(9);
        Point.Add(10);
        Point.Add(11);
        Point.Add(12);
        Point.Add(13);
        Point.Add(14);
    }

    [InjectionConstructor]
    public UcTm8sViewModel(
        ILog log
        , IDialogService dialogService
        , IBaseSetting baseSetting
        , IBoxDataMethod boxDataMethod
        , IPlayerDataMethod playerDataMethod
        , IGameResultMethod gameResultMethod
        , ITmSelect tmSelect
        , ITmPrintMethod tmPrintMethod
        )
    {
        this.log = log;
        this.dialogService = dialogService;
        this.baseSetting = baseSetting;
        this.gameResultMethod = gameResultMethod;
        this.boxDataMethod = boxDataMethod;
        this.playerDataMethod = playerDataMethod;
        TmSelect = tmSelect;
        this.tmPrintMethod = tmPrintMethod;
        // The constructor blocks on the thread-pool read so later steps see the loaded lists;
        // exceptions not caught inside arrive wrapped in an AggregateException.
        Task.Run(GetGameResult).Wait();
        InitValue();
        SetOutputData();

        // Only the on-screen copy tracks group changes; a print instance keeps its snapshot.
        if (TmSelect?.Print == false)
        {
            // Detach the handler the previous visit's sheet attached before attaching this one's,
            // so only the shown sheet is refilled per change.
            TmSelect.PropertyChanged -= selectHandler;
            // The static field belongs to this class alone, so it never detaches a 4s or 32s
            // sheet's handler.
            selectHandler = TmSelect_PropertyChanged;
            TmSelect.PropertyChanged += selectHandler;
        }
    }

    private void TmSelect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Reacts to every property change of the selection object; refilling happens only while
        // the display-update flag is set.
        if (TmSelect.DispUpdateFlag)
        {
            SetOutputData();
        }
    }

    private void GetGameResult()
    {
        try
        {
            // Read in order; a throw in a later call leaves the earlier lists set and the later
            // ones null.
            boxDatas = boxDataMethod.SelectAllData2List();
            playerDatas = playerDataMethod.SelectAllData2List(false);
            gameResults = gameResultMethod.GetGameResult(GetGameType.All
                , boxDatas
                , playerDatas, null, null, null, null, null, null, null, null);
        }
        catch (SQLiteException ex)
        {
            // Logged only, so construction continues and null lists may reach the print method.
            log.Error(ex);
        }
    }

    private void InitValue()
    {
        GameName = baseSetting.GameName;
        // For example, FromDay equal to ToDay shows that one short date; otherwise both dates are
        // joined by ～.
        Kaisaibi = (baseSetting.FromDay == baseSetting.ToDay)
            ? baseSetting.FromDay.ToString("d")
            : $"{baseSetting.FromDay:d} ～ {baseSetting.ToDay:d}";
        HoleName = baseSetting.HoleName;
        Remainings = baseSetting.Remaining.Value;
        RemainingsVisibility = (Remainings > 1);

        // 名前
        for (int index = 0; index <= 15; index++)
        {
            // 16 name slots, indexes 0 to 15, each with a free-space entry and a Kiken flag of
            // Normal.
            PlayerName.Add("");
            LineFreeSpace.Add(FreeSpace.FreeSpace);

            Kiken.Add(KikenFlag.Normal);
        }

        var homeNameMax = baseSetting.GameFormatNum[baseSetting.GameFormat];
        // The count comes from the current format, not from this sheet's 16 slots; a looked-up 16
        // gives 17 entries.
        for (int index = 0; index < homeNameMax + 1; index++)
        {
            HomeName.Add("");
        }

        for (int i = 0; i <= 14; i++)
        {
            // 15 line entries, one fewer than the name slots, NotStart with no point.
            LineBoxResult.Add(Result.NotStart);
            LineBoxNext.Add(Result.NotStart);
            Point.Add(null);
        }

        for (int i = 0; i <= 7; i++)
        {
            // 8 game entries, half the name slots, NotStart with game number 0.
            LineGameResult.Add(Result.NotStart);
            GameNoDisp.Add(0);
        }

    }

    private void SetOutputData()
    {
        Kumi = TmSelect?.Kumi.ToString();
        try
        {
            // Passes the same collection instances on every call; the properties are get-only, so
            // a refill must change their contents rather than replace them.
            tmPrintMethod.SetOutputData(TmSelect
                , baseSetting
                , gameResults
                , PlayerName
                , HomeName
                , Kiken
                , LineBoxResult
                , LineBoxNext
                , LineFreeSpace
                , LineGameResult
                , GameNoDisp
                , Point
                , boxDatas
                , playerDatas
                );
        }
        catch (ArgumentNullException exception)
        {
            // The missing argument is logged and reported through the dialog service rather than
            // thrown out of the constructor or the change handler.
            log.Error(exception);
            dialogService.ShowMessageErr(Properties.Resources.TmPrint_E001);
        }
    }


    /// <summary>
    /// Set once in InitValue and never raise change notification; only Kumi does.
    /// </summary>
    public string GameName { get; set; }
    public string Kaisaibi { get; set; }
    public string HoleName { get; set; }

    private string kumi;
    public string Kumi
    {
        get => kumi;
        set => SetProperty(ref kumi, value);
    }

    /// <summary>
    /// 残り人数
    /// </summary>
    public int Remainings { get; set; }
    public bool RemainingsVisibility { get; set; }
}
