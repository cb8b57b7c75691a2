/*
 * Runs a player-picking dialog. OnDialogOpened reads an optional title and select mode. Init then
 * loads the players, trims the list by mode, and sets SelectMax and the filter's visibility. The
 * user ticks rows by click, by the Space key or with select-all, but only
 * PlayerSelectChangeCommand and AllSelectCommand recount SelectCounts. The filter command reruns
 * Init and keeps the players whose name parts or HomeName contain the typed text. OK checks that
 * between 1 and SelectMax rows are ticked and returns their PlayerNo values under "selectPlayers";
 * Cancel returns Cancel, and a SQLite error while loading closes the dialog with Abort.
 */
using log4net;
using Prism.Commands;
using Prism.Common;
using Prism.Dialogs;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TMApp.Extentions;
using TMApp.Models;
using static TMApp.Models.Consts;
using Unity;

namespace TMApp.ViewModels.Dialogs
{
    /// <summary>
    /// 選手選択ダイアログ ViewModel
    /// </summary>
    public class UcPlayerSelectViewModel : BindableBase, IDialogAware
    {
        #region Properties
        private string title;
        /// <summary>
        /// Upper bound for the OK check. Init sets it only in the One and AutoSet modes; otherwise
        /// it keeps its previous value, which is 0 on a new instance.
        /// </summary>
        private int selectMax;
        /// <summary>
        /// Count of ticked rows. Only ExecutePlayerSelectChangeCommand recounts it, so a click or
        /// Space toggle leaves it stale until that command runs.
        /// </summary>
        private int selectCounts;
        /// <summary>
        /// Backing list for the grid. Both Init and the filter command reassign it through
        /// PlayerDatas.
        /// </summary>
        private ObservableCollection<IPlayerData> playerData = new ObservableCollection<IPlayerData>();
        /// <summary>
        /// The grid's current row. The Space key toggles this row, which may differ from the ticked
        /// rows.
        /// </summary>
        private IPlayerData selectPlayerData;
        private int selectIdx;
        private bool isAllSelected;
        private bool isAllSelectVisible;
        private bool fillterVisibility;
        /// <summary>
        /// Starts empty, so running the filter with no input just reloads the mode-trimmed list
        /// through Init.
        /// </summary>
        private string fillterValue = "";
        private bool fillterValueEnabled;

        /// <summary>
        /// アプリケーションステータス
        /// </summary>
        [Dependency]
        public IAppStatus AppStatus { get; set; }

        /// <summary>
        /// 大会情報
        /// </summary>
        [Dependency]
        public IBaseSetting BaseSetting { get; set; }

        /// <summary>
        /// 大会組合せデータ操作
        /// </summary>
        [Dependency]
        public IBoxDataMethod BoxDataMethod { get; set; }

        /// <summary>
        /// 選手データ操作
        /// </summary>
        [Dependency]
        public IPlayerDataMethod PlayerDataMethod { get; set; }

        /// <summary>
        /// ログ
        /// </summary>
        public ILog Log { get; set; }

        /// <summary>
        /// ダイアログサービス
        /// </summary>
        [Dependency]
        public IDialogService DialogService { get; set; }

        /// <summary>
        /// 試合結果データ操作
        /// </summary>
        [Dependency]
        public IGameResultMethod GameResultMethod { get; set; }

        /// <summary>
        /// タイトル表示文字列
        /// </summary>
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public DialogCloseListener RequestClose { get; }

        /// <summary>
        /// 選手データ
        /// </summary>
        public ObservableCollection<IPlayerData> PlayerDatas
        {
            get { return playerData; }
            private set { SetProperty(ref playerData, value); }
        }

        /// <summary>
        /// 最大選択可能人数
        /// </summary>
        public int SelectMax
        {
            get { return selectMax; }
            set { SetProperty(ref selectMax, value); }
        }

        /// <summary>
        /// 選択人数
        /// </summary>
        public int SelectCounts
        {
            get { return selectCounts; }
            set { SetProperty(ref selectCounts, value); }
        }

        /// <summary>
        /// 選択された選手データ
        /// </summary>
        public IPlayerData SelectPlayerData
        {
            get { return selectPlayerData; }
            set { SetProperty(ref selectPlayerData, value); }
        }

        /// <summary>
        /// 選手データリスト選択位置
        /// </summary>
        public int SelectIdx
        {
            get { return selectIdx; }
            set { SetProperty(ref selectIdx, value); }
        }

        /// <summary>
        /// 全て選択
        /// </summary>
        public bool IsAllSelected
        {
            get { return isAllSelected; }
            set { SetProperty(ref isAllSelected, value); }
        }

        /// <summary>
        /// クラス表示
        /// </summary>
        public bool IsClassVisible => BaseSetting.UseClass == UseClassStatus.Use;

        /// <summary>
        /// 全て選択表示
        /// </summary>
        public bool IsAllSelectVisible
        {
            get { return isAllSelectVisible; }
            set { SetProperty(ref isAllSelectVisible, value); }
        }

        /// <summary>
        /// フィルター表示
        /// </summary>
        public bool FillterVisibility
        {
            get { return fillterVisibility; }
            set { SetProperty(ref fillterVisibility, value); }
        }

        /// <summary>
        /// フィルタ指定値
        /// </summary>
        public string FillterValue
        {
            get { return fillterValue; }
            set { SetProperty(ref fillterValue, value); }
        }

        /// <summary>
        /// フィルタ指定値有効
        /// </summary>
        public bool FillterValueEnabled
        {
            get { return fillterValueEnabled; }
            set { SetProperty(ref fillterValueEnabled, value); }
        }
        #endregion

        #region Command
        private DelegateCommand cancelCommand;
        private DelegateCommand okCommand;
        private DelegateCommand allSelectCommand;
        private DelegateCommand<IPlayerData> mouseLeftButtonDown;
        private DelegateCommand spaceKeyEvents;
        private DelegateCommand playerSelectChangeCommand;
        private DelegateCommand fillterCommand;
        #endregion
        #region Method
        /// <summary>
        /// Leaves Log null, because Log has no [Dependency] attribute and only the other
        /// constructor sets it.
        /// </summary>
        public UcPlayerSelectViewModel()
        {
        }

        /// <summary>
        /// Unity builds the view model through this constructor because of [InjectionConstructor].
        /// </summary>
        [InjectionConstructor]
        public UcPlayerSelectViewModel(ILog log)
        {
            Log = log;
        }

        /// <summary>
        /// コマンド：Close
        /// </summary>
        public DelegateCommand CancelCommand =>
            cancelCommand ?? (cancelCommand = new DelegateCommand(ExecuteCancelCommand));

        /// <summary>
        /// コマンド：Ok
        /// </summary>
        public DelegateCommand OkCommand =>
            okCommand ?? (okCommand = new DelegateCommand(ExecuteOkCommand, CanExecuteOkCommand));

        /// <summary>
        /// 全て選択
        /// </summary>
        public DelegateCommand AllSelectCommand =>
            allSelectCommand ?? (allSelectCommand = new DelegateCommand(ExecuteAllSelectCommand));

        /// <summary>
        /// DataGridLineClickイベントコマンド
        /// </summary>
        public DelegateCommand<IPlayerData> MouseLeftButtonDown =>
            mouseLeftButtonDown ?? (mouseLeftButtonDown = new DelegateCommand<IPlayerData>(ExecuteMouseLeftButtonDown));

        /// <summary>
        /// DataGridItemSpace キーイベントコマンド
        /// </summary>
        public DelegateCommand SpaceKeyEvents =>
            spaceKeyEvents ?? (spaceKeyEvents = new DelegateCommand(ExecuteSpaceKeyInputEvent));

        /// <summary>
        /// PlayerSelect変更コマンド
        /// </summary>
        public DelegateCommand PlayerSelectChangeCommand =>
            playerSelectChangeCommand ?? (playerSelectChangeCommand = new DelegateCommand(ExecutePlayerSelectChangeCommand));

        /// <summary>
        /// 絞込コマンド
        /// </summary>
        public DelegateCommand FillterCommand =>
            fillterCommand ?? (fillterCommand = new DelegateCommand(ExecuteFillterCommand));

        /// <summary>
        /// Closes with Cancel and no parameters, so the caller receives no "selectPlayers" entry.
        /// </summary>
        private void ExecuteCancelCommand()
        {
            RequestClose.Invoke(new DialogResult(ButtonResult.Cancel));
        }

        /// <summary>
        /// Example: with SelectMax 1 and two rows ticked, the count 2 fails the second check, a
        /// message is shown and the dialog stays open.
        /// </summary>
        private void ExecuteOkCommand()
        {
            int selectedCount = PlayerDatas.Count(x => x.PlayerSelect);
            if (selectedCount == 0)
            {
                DialogService.ShowMessage("選択されていません。", AppStatus.AppName, MsgIconType.Exclamation, MsgButtonType.OK);
                return;
            }
            if (selectedCount > SelectMax)
            {
                DialogService.ShowMessage("選択可能人数を超えています。", AppStatus.AppName, MsgIconType.Exclamation, MsgButtonType.OK);
                return;
            }

            DialogResult dialogResult = new DialogResult(ButtonResult.OK);
            // PlayerNo values are collected in list order. After a filter, only rows still shown
            // can contribute.
            var playerNos = new System.Collections.Generic.List<int>();
            foreach (var pd in PlayerDatas)
            {
                if (pd.PlayerSelect)
                {
                    playerNos.Add(pd.PlayerNo);
                }
            }

            // Readers take this value as List<int>; UcResultCardFormatItemDetailViewModel uses
            // only its first entry.
            dialogResult.Parameters.Add("selectPlayers", playerNos);

            RequestClose.Invoke(dialogResult);
        }

        /// <summary>
        /// Always true, so the OK button stays enabled and the checks inside ExecuteOkCommand give
        /// the user a message instead.
        /// </summary>
        private bool CanExecuteOkCommand()
        {
            return true;
        }
        /// <summary>
        /// Applies the bound IsAllSelected value to every row now in PlayerDatas, so after a filter
        /// only the shown players change. It then recounts SelectCounts.
        /// </summary>
        private void ExecuteAllSelectCommand()
        {
            foreach (var item in PlayerDatas)
            {
                item.PlayerSelect = IsAllSelected;
            }

            ExecutePlayerSelectChangeCommand();
        }

        /// <summary>
        /// Toggles the tick of the clicked row and ignores a null row. SelectCounts is not updated
        /// here.
        /// </summary>
        private void ExecuteMouseLeftButtonDown(IPlayerData playerData)
        {
            if (playerData == null)
            {
                return;
            }
            playerData.PlayerSelect = !playerData.PlayerSelect;
        }

        /// <summary>
        /// Same toggle as a click, applied to the grid's current row. Does nothing when no row is
        /// current.
        /// </summary>
        private void ExecuteSpaceKeyInputEvent()
        {
            if (SelectPlayerData == null)
            {
                return;
            }
            SelectPlayerData.PlayerSelect = !SelectPlayerData.PlayerSelect;
        }

        /// <summary>
        /// Counts ticked rows in the current list; for example, three ticked out of five gives
        /// SelectCounts 3.
        /// </summary>
        private void ExecutePlayerSelectChangeCommand()
        {
            SelectCounts = PlayerDatas.Count(x => x.PlayerSelect);
        }

        /// <summary>
        /// Each search restarts from Init's full, mode-trimmed list instead of narrowing the
        /// previous result. A SQLite error during that reload closes the whole dialog with Abort.
        /// Matching is an ordinal, case-insensitive substring test, so typing "ab" keeps a player
        /// whose HomeName is "Abc Club".
        /// </summary>
        private void ExecuteFillterCommand()
        {
            // 元情報取得
            Init();

            // 入力なしなら抜ける
            if (FillterValue.IsNullOrEmpty())
            {
                return;
            }

            // フィルター
            // A name part left empty is stored as null, and matches nothing.
            PlayerDatas = new ObservableCollection<IPlayerData>(PlayerDatas.Where(x =>
                x.KanjiSei?.Contains(FillterValue, System.StringComparison.OrdinalIgnoreCase) == true ||
                x.KanjiMei?.Contains(FillterValue, System.StringComparison.OrdinalIgnoreCase) == true ||
                x.KanaSei?.Contains(FillterValue, System.StringComparison.OrdinalIgnoreCase) == true ||
                x.KanaMei?.Contains(FillterValue, System.StringComparison.OrdinalIgnoreCase) == true ||
                x.HomeName?.Contains(FillterValue, System.StringComparison.OrdinalIgnoreCase) == true));
        }

        /// <summary>
        /// Closing is never blocked.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {
            Log?.Info("UcPlayerSelect Open.");
        }

        /// <summary>
        /// SelectMode must be set before Init runs, because Init branches on it. Both keys are
        /// optional, a missing key keeps the current value, and the ?. checks tolerate a null
        /// parameters object.
        /// </summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            Log4netExtentions.MethodStart(Log);

            if (parameters?.ContainsKey("Title") == true)
            {
                Title = parameters.GetValue<string>("Title");
                Log.Info($"Title : {Title}");
            }

            if (parameters?.ContainsKey("SelectMode") == true)
            {
                SelectMode = parameters.GetValue<PlayerSelectType>("SelectMode");
                Log.Info($"SelectMode : {SelectMode}");
            }

            Init();

            // Select-all is offered in every mode except One, where SelectMax is 1.
            IsAllSelectVisible = SelectMode != PlayerSelectType.One;
        }

        /// <summary>
        /// 選手選択モード
        /// </summary>
        private PlayerSelectType SelectMode { get; set; }

        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Init()
        {
            // Reloads all players, then trims the list by mode. One mode drops players found in
            // running games. AutoSet drops players already placed, rows with errors and, when
            // play-off is on, players without play-off. Other modes keep the full list. Only
            // SQLiteException is caught here; any other exception, including those rethrown by
            // GetGameResult, propagates to the caller.
            try
            {
                // 参加選手データ取得
                PlayerDatas = PlayerDataMethod.GetPlayerData();

                // 選択モードの設定（コモンボタンガイド）
                if (SelectMode == PlayerSelectType.One)
                {
                    // 主審選択は1人選択
                    FillterVisibility = true;
                    // The filter is shown only in this mode, since no other path sets
                    // FillterVisibility.
                    SelectMax = 1;

                    // 試合結果済みの選手を除く
                    using var gameResultTask = GetGameResult();
                    // GetResult rethrows the database error itself, not wrapped, so the catch below sees it.
                    gameResultTask.GetAwaiter().GetResult();
                    // The task has already completed, so Result returns at once without blocking.
                    foreach (var gr in gameResultTask.Result)
                    {
                        foreach (var dtl in gr.GameResultDtls)
                        {
                            // 対象選手が組合せ結果一覧にあったら対象から除く
                            // A player in two of the games is already gone at the second.
                            PlayerDatas.Remove(PlayerDatas.FirstOrDefault(x => x.PlayerNo == dtl.BoxData.PlayerNo));
                        }
                    }
                }
                else if (SelectMode == PlayerSelectType.AutoSet)
                {
                    // 次回出場選手選択は一回線上の試合数から判断
                    var boxDatas = BoxDataMethod.GetW1BoxData();
                    // Counts the open slots: boxes that are not free space and have no player set.
                    // Example: of 8 boxes, 3 hold players, 1 is free space and 4 are empty, giving
                    // SelectMax 4.
                    SelectMax = boxDatas.Count(x => x.FreeSpace == FreeSpace.NotFreeSpace && x.PlayerNo == Consts.PlayerNotSet);

                    // 組合せに表示済の選手を除く
                    foreach (var box in boxDatas.Where(x => x.PlayerNo != Consts.PlayerNotSet))
                    {
                        // 対象選手が組合せ結果一覧にあったら対象から除く
                        PlayerDatas.Remove(PlayerDatas.FirstOrDefault(x => x.PlayerNo == box.PlayerNo));
                    }

                    // 条件エラー有データ除去
                    foreach (var item in PlayerDatas.ToArray())
                    {
                        // Rows whose validation reports errors are dropped from the choices.
                        if (item.HasErrors)
                        {
                            PlayerDatas.Remove(item);
                        }
                    }

                    // 決勝リーグありの場合はPlayOff有を表示
                    if (BaseSetting.Playoff == PlayoffStatus.Yes)
                    {
                        // ToArray takes a snapshot, because removing from an ObservableCollection
                        // while enumerating it throws InvalidOperationException.
                        foreach (var item in PlayerDatas.ToArray())
                        {
                            if (item.Playoff != PlayoffStatus.Yes)
                            {
                                PlayerDatas.Remove(item);
                            }
                        }
                    }
                }
            }
            catch (System.Data.SQLite.SQLiteException )
            {
                // Shows the resource message for data-load failures. The caller then receives
                // Abort, a non-OK result.
                DialogService.ShowMessage(global::TMApp.Properties.Resources.App_GetDataError,
                    AppStatus.AppName, MsgIconType.Error, MsgButtonType.OK);
                RequestClose.Invoke(new DialogResult(ButtonResult.Abort));
            }
        }

        /// <summary>
        /// 試合結果一覧の作成
        /// </summary>
        private async Task<ObservableCollection<IGameResult>> GetGameResult()
        {
            // Loads box data and player data in parallel on pool threads, waits for both, then
            // builds the running-game results from them. Any exception is logged and rethrown with
            // throw, which keeps its original stack trace.
            try
            {
                // 大会組合せ一覧取得（コードビハインド用）
                var boxTask = Task.Run(() => BoxDataMethod.SelectAllData2List());
                var playerTask = Task.Run(() => PlayerDataMethod.SelectAllData2List());
                // ConfigureAwait(false) matters because Init blocks the UI thread on the result.
                // Without it, the continuation would wait for that blocked thread and the two
                // would deadlock.
                var boxDatas = await boxTask.ConfigureAwait(false);
                var playerDatas = await playerTask.ConfigureAwait(false);
                // Because of ConfigureAwait(false), this call runs on a pool thread rather than
                // the UI thread.
                return GameResultMethod.GetGameResult(GetGameType.Running, boxDatas, playerDatas);
            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
                throw;
            }
        }
        #endregion
    }
}
