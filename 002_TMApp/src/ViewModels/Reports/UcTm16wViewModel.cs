/*
 * Builds the bound display data for one 64-player sheet block. The constructor loads every box
 * record, player record and game result before doing anything else. InitValue creates 64 player
 * slots, 63 individual-bout slots and 32 team-game slots, plus affiliation slots sized by the game
 * format. SetOutputData passes those instances with the loaded lists and TmSelect to
 * tmPrintMethod.SetOutputData. When the block is not built for printing, it attaches to TmSelect
 * through a static handler field so that only the latest sheet refills itself, and it refills only
 * on changes that arrive with DispUpdateFlag set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Globalization;
using System.Threading.Tasks;

using log4net;

using Prism.Dialogs;
using Prism.Mvvm;
using Prism.Navigation.Regions;

using TMApp.Extentions;
using TMApp.Models;
using TMApp.Properties;

using Unity;

namespace TMApp.ViewModels.Reports;
[RegionMemberLifetime(KeepAlive = false)]
public class UcTm16wViewModel : BindableBase, ITmExcelBlock
{
    private readonly IBaseSetting baseSetting;

    private readonly IBoxDataMethod boxDataMethod;

    private readonly IPlayerDataMethod playerDataMethod;

    private readonly ILog log;

    private readonly IDialogService dialogService;

    private readonly IGameResultMethod gameResultMethod;

    /// <summary>
    /// Target of SetOutputData, which receives every bound collection together with the setting,
    /// selection and loaded data.
    /// </summary>
    private readonly ITmPrintMethod tmPrintMethod;
    /// <summary>
    /// The selection handler attached last. Each visit builds a new sheet (KeepAlive = false),
    /// so the next on-screen sheet detaches the previous one's through this field.
    /// </summary>
    private static System.ComponentModel.PropertyChangedEventHandler selectHandler;

    /// <summary>
    /// 全権取得終了後保存用
    /// ・任意の1回戦までの取得でstatic化する
    /// </summary>
    private ObservableCollection<IGameResult> gameResults;

    /// <summary>
    /// 全BOXデータ
    /// </summary>
    private List<IBoxData> boxDatas;

    /// <summary>
    /// 全選手データ
    /// </summary>
    private List<IPlayerData> playerDatas;

    /// <summary>
    /// 選択情報
    /// </summary>
    public ITmSelect TmSelect { get; set; }

    /// <summary>
    /// 棄権フラグ
    /// </summary>
    public ObservableCollection<KikenFlag> Kiken { get; } = [];

    /// <summary>
    /// 選手氏名
    /// </summary>
    public ObservableCollection<string> PlayerName { get; } = [];

    /// <summary>
    /// 所属名
    /// </summary>
    public ObservableCollection<string> HomeName { get; } = [];

    /// <summary>
    /// 個人戦の勝敗
    /// </summary>
    public ObservableCollection<Result> LineBoxResult { get; } = [];

    /// <summary>
    /// 個人戦の勝敗＆次戦
    /// ・個人戦枚数「63」
    /// </summary>
    public ObservableCollection<Result> LineBoxNext { get; } = [];

    /// <summary>
    /// 団体戦の勝敗
    /// ・団体試合の数 32
    /// </summary>
    public ObservableCollection<Result> LineGameResult { get; } = [];

    /// <summary>
    /// 試合クリよけ判定用
    /// </summary>
    public ObservableCollection<FreeSpace> LineFreeSpace { get; } = [];

    /// <summary>
    /// 試合No
    /// </summary>
    public ObservableCollection<int> GameNoDisp { get; } = [];

    /// <summary>
    /// 点数
    /// </summary>
    public ObservableCollection<int?> Point { get; } = [];

    #region デザイン用コンストラクタ
    /// <summary>
    /// 非推奨：デザイン用コンストラクタ
    /// </summary>
    [Obsolete("Designer only", true)]
    public UcTm16wViewModel()
    {

        // Designer sample data only; the Obsolete error flag stops code from compiling a call to
        // this constructor. The longer GameName shows how a wide title lays out.
        Kaisaibi = $"{DateTime.Now:d} ～ {DateTime.Now:d}";
        HoleName = "テスト会場";
        GameName = "テスト大会１２３４５１２３４５";

        // Index 0 is empty and names 1 to 9 contain a U+3000 separator; the loop to 63 brings the
        // list to 64 entries.
        PlayerName.Add("");
        PlayerName.Add("選手１" + new string((char)0x3000, 1) + "名１");
        PlayerName.Add("選手２" + new string((char)0x3000, 1) + "名２");
        PlayerName.Add("選手３" + new string((char)0x3000, 1) + "名３");
        PlayerName.Add("選手４" + new string((char)0x3000, 1) + "名４");
        PlayerName.Add("選手５" + new string((char)0x3000, 1) + "名５");
        PlayerName.Add("選手６" + new string((char)0x3000, 1) + "名６");
        PlayerName.Add("選手７" + new string((char)0x3000, 1) + "名７");
        PlayerName.Add("選手８" + new string((char)0x3000, 1) + "名８");
        PlayerName.Add("選手９" + new string((char)0x3000, 1) + "名９");
        for (int i = 10; i <= 63; i++)
        {
            PlayerName.Add($"選手{i} 名{i}");
        }
        HomeName.Add("");
        for (int i = 1; i <= 32; i++)
        {
            HomeName.Add($"所属１２３４５６{i:00}");
        }
        // Overwritten after the loop so one shorter affiliation appears among the 32 generated
        // ones.
        HomeName[1] = "所属１２３４５";

        // Adds 62 box results alternating Win for odd i and Lose for even i.
        for (int i = 1; i <= 62; i++)
        {
            if (i % 2 == 1)
            {
                LineBoxResult.Add(Models.Result.Win);
            }
            else
            {
                LineBoxResult.Add(Models.Result.Lose);
            }
            // Points are added in the same loop, giving 62 values from 1000 at i = 1 up to 1061.
            Point.Add(i - 1 + 1000);
        }
        // Adds 32 team results, all Win, with game numbers 0 to 31.
        for (int i = 0; i <= 31; i++)
        {
            LineGameResult.Add(Models.Result.Win);
            GameNoDisp.Add(i);
        }
        // Entry 1 becomes 123 after the loop, so one three-digit game number appears among the
        // others.
        GameNoDisp[1] = 123;
    }

    #endregion
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="log">ログ</param>
    /// <param name="dialogService">ダイアログサービス</param>
    /// <param name="tmSelect">選択情報</param>
    [InjectionConstructor]
    public UcTm16wViewModel(
        ILog log, IDialogService dialogService,
        IBaseSetting baseSetting,
        IBoxDataMethod boxDataMethod,
        IPlayerDataMethod playerDataMethod,
        IGameResultMethod gameResultMethod,
        ITmPrintMethod tmPrintMethod,
        ITmSelect tmSelect)
    {
        this.log = log;
        this.dialogService = dialogService;
        this.baseSetting = baseSetting;
        this.gameResultMethod = gameResultMethod;
        this.boxDataMethod = boxDataMethod;
        this.playerDataMethod = playerDataMethod;
        this.tmPrintMethod = tmPrintMethod;
        TmSelect = tmSelect;

        // 非同期で開始してawaitすると
        // コードビハインドでViewModel(XamlReader.Parse)するとき
        // 下記メッセージでエラーとなるため、これを回避
        //System.InvalidOperationException:
        //'An object or context is expected to be created and marshaled
        //without external synchronization. Type: System.Object; Context: Any context.'
        Task.Run(() => GetGameResult()).Wait();
        // Sizing and filling follow the finished load, so they see the loaded lists or the nulls
        // left after a caught database error.
        InitValue();
        SetOutputData();
        // A missing TmSelect gives false here, so it attaches no handler, in the same way as a
        // print run.
        if (TmSelect?.Print == false)
        {
            // Detach the handler the previous visit's sheet attached before attaching this one's,
            // so only the shown sheet is refilled per change.
            TmSelect.PropertyChanged -= selectHandler;
            selectHandler = TmSelect_PropertyChanged;
            TmSelect.PropertyChanged += selectHandler;
        }
    }
    /// <summary>
    /// DBデータ変更によるイベント
    /// </summary>
    private void TmSelect_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // The handler ignores the property name; every change refills the sheet while
        // DispUpdateFlag is true and is skipped otherwise.
        if (TmSelect.DispUpdateFlag)
        {
            SetOutputData();
        }
    }

    /// <summary>
    /// 予想結果データ取得
    /// </summary>
    private void GetGameResult()
    {
        try
        {
            // Box and player lists come first because the game result query takes both, along with
            // GetGameType.All and eight null arguments.
            boxDatas = boxDataMethod.SelectAllData2List();
            playerDatas = playerDataMethod.SelectAllData2List(false);
            gameResults = gameResultMethod.GetGameResult(GetGameType.All, boxDatas, playerDatas,
                null, null, null, null, null, null, null, null);
        }
        catch (SQLiteException e)
        {
            // On a database error only the log is written; boxDatas, playerDatas and gameResults
            // stay null for SetOutputData.
            log.Error(e);
        }
    }

    /// <summary>
    /// 初期値設定
    /// </summary>
    private void InitValue()
    {

        GameName = baseSetting.GameName;
        // Example: a one-day event shows a single current-culture short date, and a two-day event
        // shows FromDay and ToDay joined by " ～ ".
        Kaisaibi =
            baseSetting.FromDay == baseSetting.ToDay
            ? baseSetting.FromDay.ToString("d", CultureInfo.CurrentCulture)
            : $"{baseSetting.FromDay:d} ～ {baseSetting.ToDay:d}";
        HoleName = baseSetting.HoleName;
        // A null Remaining makes this cast throw InvalidOperationException; the ! suppresses only
        // the compiler warning.
        Remainings = (int)baseSetting.Remaining!;
        // Visible only when at least 2 remain.
        RemainingsVisibility = Remainings > 1;

        // 64 player slots, indexes 0 to 63, with a FreeSpace value and a Normal Kiken flag at each
        // index.
        for (int i = 0; i <= 63; i++)
        {
            PlayerName.Add("");
            LineFreeSpace.Add(FreeSpace.FreeSpace);
            Kiken.Add(KikenFlag.Normal);
        }

        // Affiliation slot count is homeNameMax + 1; for example 8 gives 9 entries.
        int homeNameMax = baseSetting.GameFormatNum[baseSetting.GameFormat];
        for (int i = 0; i < homeNameMax + 1; i++)
        {
            HomeName.Add("");
        }

        // 63 individual-bout slots, indexes 0 to 62, in LineBoxResult, LineBoxNext and Point,
        // starting as NotStart or null.
        for (int i = 0; i <= 62; i++)
        {
            LineBoxResult.Add(Models.Result.NotStart);
            LineBoxNext.Add(Models.Result.NotStart);

            Point.Add(null);
        }

        // 32 team-game slots, indexes 0 to 31, each NotStart with game number 0.
        for (int i = 0; i <= 31; i++)
        {
            LineGameResult.Add(Models.Result.NotStart);
            GameNoDisp.Add(0);
        }

    }

    /// <summary>
    /// 組番号以外の表示値を設定
    /// ・選手・BOX
    /// ・団体戦
    /// </summary>
    private void SetOutputData()
    {
        // 組番号
        Kumi = TmSelect?.Kumi.ToString(CultureInfo.CurrentCulture);
        // Kumi is set before the fill on every call and notifies the view, so a new selection
        // shows at once; with no TmSelect it is null.
        try
        {
#pragma warning disable IDE0305 // コレクションの初期化簡素化
            // Passes the view-bound collection instances themselves, so values written into them
            // appear through the collections' notifications without reassigning any property.
            tmPrintMethod.SetOutputData(
                                    this.TmSelect,
                                    baseSetting,
                                    gameResults,
                                    PlayerName,
                                    HomeName,
                                    Kiken,
                                    LineBoxResult,
                                    LineBoxNext,
                                    LineFreeSpace,
                                    LineGameResult,
                                    GameNoDisp,
                                    Point,
                                    boxDatas,
                                    playerDatas);
        }
        catch (ArgumentNullException ex)
        {
            // Only ArgumentNullException is handled: it is logged and reported with the
            // TmPrint_E001 error dialog, and the collections are left as they were.
            log.Error(ex);
            dialogService.ShowMessageErr(Resources.TmPrint_E001);
        }
#pragma warning restore IDE0305 // コレクションの初期化簡素化
    }

    /// <summary>
    /// These header values are set once in InitValue and raise no change notification; Kumi is the
    /// only property here that notifies.
    /// </summary>
    public string GameName { get; set; }
    public string Kaisaibi { get; set; }
    public string HoleName { get; set; }
    private string kumi;
    public string Kumi { get => kumi; set => SetProperty(ref kumi, value); }
    public int Remainings { get; set; }
    public bool RemainingsVisibility { get; set; }
}
