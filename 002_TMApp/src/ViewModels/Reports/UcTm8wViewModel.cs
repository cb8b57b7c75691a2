/*
 * Backs a printable tournament sheet built from the game results, players and boxes, plus header
 * values from the base settings. The injected constructor loads the data, sizes the bound
 * collections with placeholder entries, then lets tmPrintMethod fill them for the current
 * TmSelect. An on-screen instance subscribes to TmSelect and refills whenever a property changes
 * while DispUpdateFlag is set. A parameterless constructor, marked so that calling it from code is
 * an error, supplies sample values for the designer.
 */
#pragma warning disable CS8625

using Prism.Mvvm;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Navigation.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TMApp;
using TMApp.Models;

using log4net;
using System.Threading.Tasks;
using System.Linq;
using TMApp.Extentions;
using ClosedXML.Excel;
using Unity;

namespace TMApp.ViewModels.Reports
{
    #pragma warning disable IDE1006 // スタイル規則への違反
    [RegionMemberLifetime(KeepAlive = false)]
    #pragma warning restore IDE1006 // スタイル規則への違反

    public class UcTm8wViewModel : BindableBase, ITmExcelBlock  
    {

        #region コンストラクタ

        readonly IBaseSetting baseSetting;
        readonly IBoxDataMethod boxDataMethod;
        readonly IPlayerDataMethod playerDataMethod;

        private readonly ILog log;
        readonly Prism.Dialogs.IDialogService dialogService;
        readonly IGameResultMethod gameResultMethod;

        ObservableCollection<IGameResult> gameResults;
        List<IBoxData> boxDatas;
        List<IPlayerData> playerDatas;
        readonly ITmPrintMethod tmPrintMethod;
        /// <summary>
        /// The selection handler attached last. Each visit builds a new sheet (KeepAlive =
        /// false), so the next on-screen sheet detaches the previous one's through this field.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventHandler selectHandler;

        public ITmSelect TmSelect { get; set; }


        /// <summary>
        /// デザイナー用のコンストラクタ
        /// </summary>
        [Obsolete("Designer only", true)]
        public UcTm8wViewModel()
        {
            // Sample header text for the designer; Kaisaibi shows today's date as both ends of the
            // range.
            Kaisaibi = $"{DateTime.Now:d} ～ {DateTime.Now:d}";
            HoleName = "テスト会場";
            GameName = "テスト大会";

            // Fills 64 names: an empty entry at index 0, then players 1 to 63.
            this.PlayerName.Add("");
            this.PlayerName.Add("選手１　名１");
            this.PlayerName.Add("選手２　名２");
            this.PlayerName.Add("選手３　名３");
            this.PlayerName.Add("選手４　名４");
            this.PlayerName.Add("選手５　名５");
            this.PlayerName.Add("選手６　名６");
            this.PlayerName.Add("選手７　名７");
            this.PlayerName.Add("選手８　名８");
            this.PlayerName.Add("選手９　名９");
            for (int i = 10; i <= 63; i++)
            {
                this.PlayerName.Add($"選手{i} 名{i}");
            }

            // HomeName gets 33 entries, an empty one plus 32 affiliations, and index 1 is then
            // replaced to preview a shorter name.
            HomeName.Add("");
            for (int i = 1; i <= 32; i++)
            {
                HomeName.Add($"所属１２３４５６{i:00}");
            }
            HomeName[1] = "所属１２３４５";

            // 62 box results alternating Win for odd i and Lose for even i, so the list starts
            // Win, Lose.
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

            // 32 entries each; Point runs from 1000 to 1031.
            for (int i = 0; i <= 31; i++)
            {
                LineGameResult.Add(Result.Win);
                GameNoDisp.Add(i);
                Point.Add(i + 1000);
            }
        }

        [InjectionConstructor]
        public UcTm8wViewModel(ILog log, IDialogService dialogService, IBaseSetting baseSetting,
            IBoxDataMethod boxDataMethod, IPlayerDataMethod playerDataMethod, IGameResultMethod gameResultMethod,
            ITmSelect tmSelect, ITmPrintMethod tmPrintMethod)
        {

            this.log = log;
            this.dialogService = dialogService;
            this.baseSetting = baseSetting;
            this.gameResultMethod = gameResultMethod;
            this.boxDataMethod = boxDataMethod;
            this.playerDataMethod = playerDataMethod;
            TmSelect = tmSelect;
            this.tmPrintMethod = tmPrintMethod;

            // Loads the data on a thread-pool thread and blocks until it ends, so InitValue and
            // SetOutputData run only after the lists are read; an exception other than
            // SQLiteException surfaces from Wait wrapped in an AggregateException.
            Task.Run(() =>
            {
                GetGameResult();

            }).Wait();

            // InitValue must run before SetOutputData because it adds the placeholder entries the
            // print method receives; it appends, so it runs once per instance.
            InitValue();
            SetOutputData();

            // Only the on-screen copy subscribes; the print copy draws once.
            if (TmSelect?.Print == false)
            {
                // Detach the handler the previous visit's sheet attached before attaching this
                // one's, so only the shown sheet is refilled per change.
                TmSelect.PropertyChanged -= selectHandler;
                selectHandler = TmSelect_PropertyChanged;
                TmSelect.PropertyChanged += selectHandler;
            }

        }

        /// <summary>
        /// Reacts to a change of any TmSelect property, but refills only while DispUpdateFlag is
        /// true, so that flag gates redrawing.
        /// </summary>
        private void TmSelect_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (TmSelect.DispUpdateFlag)
            {
                SetOutputData();
            }
        }

        /// <summary>
        /// 対戦表全体の情報を取得する
        /// </summary>
        void GetGameResult()
        {

            // On a SQLite error the failure is only logged, so gameResults and the lists stay null
            // and reach SetOutputData unset.
            try
            {
                // Boxes and players are read first because the result list is built from these two
                // lists, and the same lists are later passed to the print method.
                boxDatas = boxDataMethod.SelectAllData2List();                
                playerDatas = playerDataMethod.SelectAllData2List(false);

                gameResults = gameResultMethod.GetGameResult(GetGameType.All, boxDatas, playerDatas);

            }
            catch (System.Data.SQLite.SQLiteException dbex)
            {
                log.Error(dbex);
            }

        }

        void InitValue()
        {

            GameName = baseSetting.GameName;
            // A one-day event shows a single short date; otherwise both short dates are joined by
            // ～.
            Kaisaibi = baseSetting.FromDay == baseSetting.ToDay
                            ? baseSetting.FromDay.ToString("d", System.Globalization.CultureInfo.CurrentCulture)
                            : $"{baseSetting.FromDay:d} ～ {baseSetting.ToDay:d}";
            HoleName = baseSetting.HoleName;

            Remainings = (int)baseSetting.Remaining!;
            // Shown only from 2 upward: a remaining count of 1 or 0 hides it.
            RemainingsVisibility = Remainings > 1;

            // Placeholder sizes: 32 slots for player names, free-space flags and withdrawal flags,
            // 31 for the box lines and points, and 16 for game results and game numbers.
            for (int i = 0; i <= 31; i++)
            {
                PlayerName.Add("");
                LineFreeSpace.Add(FreeSpace.FreeSpace);
                Kiken.Add(KikenFlag.Normal);
            }

            // One more entry than the number looked up for the current game format; a value of 8,
            // for example, gives 9 entries.
            var homeNameMax = baseSetting.GameFormatNum[baseSetting.GameFormat];
            for (int i = 0; i < homeNameMax + 1; i++)
            {
                HomeName.Add("");
            }

            for (int i = 0; i <= 30; i++)
            {
                LineBoxResult.Add(Result.NotStart);
                LineBoxNext.Add(Result.NotStart);
                Point.Add(null);
            }

            for (int i = 0; i <= 15; i++)
            {
                LineGameResult.Add(Result.NotStart);
                GameNoDisp.Add(0);
            }
        }

        void SetOutputData()
        {

            // With a null TmSelect, Kumi becomes null, and the constructor also skips the
            // subscription because null is not equal to false.
            Kumi = TmSelect?.Kumi.ToString(System.Globalization.CultureInfo.CurrentCulture);

            try
            {
                // Fills the bound collections for the current selection; an ArgumentNullException
                // thrown inside is logged and reported in an error message instead of stopping the
                // view.
                tmPrintMethod.SetOutputData(TmSelect, baseSetting, gameResults,
                    PlayerName, HomeName, Kiken, LineBoxResult, LineBoxNext, LineFreeSpace, LineGameResult, GameNoDisp, Point,
                    boxDatas, playerDatas
                );
            }
            catch (ArgumentNullException aex)
            {
                this.log.Error(aex);
                dialogService.ShowMessageErr(Properties.Resources.TmPrint_E001);
            }
        }

        #endregion 

        /// <summary>
        /// 出力部のタイトルテキスト
        /// </summary>
        public string GameName { get; set; }

        /// <summary>
        /// 出力部の開催日時
        /// </summary>
        public string Kaisaibi { get; set; }

        /// <summary>
        /// 出力部の会場名
        /// </summary>
        public string HoleName { get; set; }

        /// <summary>
        /// Kumi is the only header value that raises change notification, so it can refresh on each
        /// redraw; GameName, Kaisaibi, HoleName, Remainings and RemainingsVisibility are plain
        /// properties set once in the constructor.
        /// </summary>
        private string kumi = "";
        /// <summary>
        /// 出力部の組の名称
        /// </summary>
        public string Kumi
        {
            get => kumi;
            set => SetProperty(ref kumi, value);
        }

        /// <summary>
        /// 出力部の残り回数
        /// </summary>
        public int Remainings { get; set; }

        /// <summary>
        /// 残り回数を表示するか
        /// </summary>
        public bool RemainingsVisibility { get; set; }

        /// <summary>
        /// 選手が棄権か
        /// </summary>
        public ObservableCollection<KikenFlag> Kiken { get; } = new();
        /// <summary>
        /// 選手名称
        /// </summary>
        public ObservableCollection<string> PlayerName { get; } = new();

        /// <summary>
        /// 所属名称
        /// </summary>
        public ObservableCollection<string> HomeName { get; } = new();

        /// <summary>
        ///  ボックスの結果
        /// </summary>
        public ObservableCollection<Result> LineBoxResult { get; } = new();

        /// <summary>
        /// 次の結果
        /// </summary>
        public ObservableCollection<Result> LineBoxNext { get; } = new();

        /// <summary>
        /// ゲームの結果
        /// </summary>
        public ObservableCollection<Result> LineGameResult { get; } = new();

        /// <summary>
        /// フリースペースかどうか
        /// </summary>
        public ObservableCollection<FreeSpace> LineFreeSpace { get; } = new();

        /// <summary>
        /// ゲーム回数（表示）
        /// </summary>
        public ObservableCollection<int> GameNoDisp { get; } = new();


        /// <summary>
        /// 得点
        /// </summary>
        public ObservableCollection<int?> Point { get; } = new();

    }



}
