/*
 * Keeps a tournament's player list and box list in step while staff edit them, and saves each
 * change through PlayerDataMethod and BoxDataMethod. A box holds at most one player, found by
 * PlayerNo. A player points back to its box through Kumi and KumiOfNumber, so every edit, delete,
 * move or clear updates and saves both sides. Initialize loads the lists and wires the change
 * handlers, which re-run the CanExecute helpers that publish or withdraw the all-delete,
 * position-clear, auto-set and relocation actions in AppStatus. Once AppStatus reports the game
 * started, IsReadOnly withdraws those actions, and row edits only refresh the name and home copied
 * onto the box.
 */
using log4net;

using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using Prism.Navigation.Regions;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;

using TMApp.Extentions;
using TMApp.Models;
using TMApp.Properties;
using TMApp.ViewModels.Dialogs;

using Unity;

namespace TMApp.ViewModels
{
    /// <summary>
    /// With KeepAlive false, Prism drops this view model when the region navigates away, so each
    /// visit gets a new instance and Initialize runs again.
    /// </summary>
    [RegionMemberLifetime(KeepAlive = false)]
    public class UcPlayerRegistViewModel : BindableBase
    {
        /// <summary>
        /// Unity sets the Dependency properties after construction, so they are still null in the
        /// constructor and can be used from Initialize onward.
        /// </summary>
        [Dependency]
        public IAppStatus AppStatus { get; set; }

        [Dependency]
        public IBaseSetting BaseSetting { get; set; }

        [Dependency]
        public ILog Log { get; set; }

        [Dependency]
        public IPlayerDataMethod PlayerDataMethod { get; set; }

        [Dependency]
        public IPlayerLankMethod PlayerLankMethod { get; set; }

        [Dependency]
        public IBoxDataMethod BoxDataMethod { get; set; }

        [Dependency]
        public IPlayerDataSync PlayerDataSync { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public IDialogService DialogService { get; set; }

        /// <summary>
        /// Unity calls this after injecting the properties, so this is where the screen loads its
        /// data.
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            this.Title = AppStatus.AppName;
            this.PlayoffVisibility = BaseSetting.Playoff == PlayoffStatus.Yes;
            // PlayoffFilter must be set before GetPlayerData runs below, because GetPlayerData
            // reads it to decide whether to drop players whose Playoff is No.
            this.PlayoffFilter = PlayoffVisibility;

            // DataSync is reset before the handler is attached, so this assignment does not
            // trigger a reload.
            this.PlayerDataSync.DataSync = false;
            // Removing the handler attached last before adding this one's keeps a single handler:
            // the previous visit's view model, which the region let go without telling it, or this
            // one's when Initialize runs again.
            this.PlayerDataSync.PropertyChanged -= syncHandler;
            syncHandler = this.PlayerDataSync_PropertyChanged;
            this.PlayerDataSync.PropertyChanged += syncHandler;

            try
            {
                //クラスが使用の場合はここでクラス情報を取得
                if (this.BaseSetting.UseClass == UseClassStatus.Use)
                {
                    // When classes are not used, PlayerLanks keeps the empty collection from its
                    // initializer. GetPlayerLank is called with null for both arguments.
                    this.PlayerLanks = PlayerLankMethod?.GetPlayerLank(null, null);
                }

                //選手ファイルを取得
                this.PlayerDatas = this.GetPlayerData();

                //組情報
                this.BoxDatas = BoxDataMethod?.GetW1BoxData();

                // These handlers are tied to the collection instances loaded here; the PlayerDatas
                // setter also moves its handler to each later collection. A reload raises no
                // collection change, which is why PlayerDataSync_PropertyChanged calls the
                // CanExecute helpers itself.
                this.PlayerDatas.CollectionChanged -= this.PlayerDatas_CollectionChanged;
                this.PlayerDatas.CollectionChanged += this.PlayerDatas_CollectionChanged;
                this.BoxDatas.CollectionChanged -= this.BoxDatas_CollectionChanged;
                this.BoxDatas.CollectionChanged += this.BoxDatas_CollectionChanged;

                //ボタンの使用可・不可を設定する
                CanExecuteKumiClearCommand();
                CanExecutePlayerAllDeleteCommand();
                CanExecutePlayerAutoSetCommand();
                CanExecutePlayerReLocationCommand();
            }
            catch (SQLiteException)
            {
                // A database error during loading ends setup at the failing call, so any handler
                // wiring or button state after that point is not set.
                DialogService.ShowMessageErr(Resources.PlayerRegist_E001, AppStatus.AppName);
            }
        }

        /// <summary>
        /// Backing field for PlayerDatas. It starts empty so bindings and Count/Any checks have a
        /// collection before Initialize loads data.
        /// </summary>
        private ObservableCollection<IPlayerData> playerData = [];

        private ObservableCollection<IBoxData> boxData = [];
        private ObservableCollection<IPlayerLank> playerLanks = [];

        /// <summary>
        /// The sync handler attached last. Each visit builds a new view model (KeepAlive = false),
        /// so Initialize detaches the previous one's handler through this field.
        /// </summary>
        private static System.ComponentModel.PropertyChangedEventHandler syncHandler;

        /// <summary>
        /// The list returned by the player-select dialog under selectPlayers.
        /// ExecutePlayerAutoSetCommand sets it and BoxAutoSet reads it.
        /// </summary>
        private List<int> selectPlayers;
        /// <summary>
        /// The placement mode chosen in the second dialog. Individual calls BoxAutoSet, and any
        /// other value calls BoxAutoSetHome.
        /// </summary>
        private AutoPositionType autoPositionType;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UcPlayerRegistViewModel() { }

        /// <summary>
        /// A change to the box list can add or remove the last assigned box, and that decides
        /// whether the clear-positions action is offered.
        /// </summary>
        private void BoxDatas_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            CanExecuteKumiClearCommand();
        }

        /// <summary>
        /// Adding or removing players changes whether all-delete and auto-set have anything to work
        /// on.
        /// </summary>
        private void PlayerDatas_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            CanExecutePlayerAllDeleteCommand();
            CanExecutePlayerAutoSetCommand();
        }

        /// <summary>
        /// Runs on any property change of PlayerDataSync, whichever property it is. It replaces
        /// PlayerDatas with a freshly loaded and filtered collection, so the old collection
        /// instance and its items are discarded.
        /// </summary>
        private void PlayerDataSync_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.PlayerDatas = this.GetPlayerData();
            CanExecutePlayerAllDeleteCommand();
            CanExecutePlayerAutoSetCommand();
        }

        /// <summary>
        /// Loads all players and, when PlayoffFilter is on, removes those whose Playoff is No from
        /// that same collection before returning it. For example, 10 loaded players with 3 marked
        /// No gives 7.
        /// </summary>
        private ObservableCollection<IPlayerData> GetPlayerData()
        {
            ObservableCollection<IPlayerData> retValue = PlayerDataMethod.GetPlayerData();

            if (this.PlayoffFilter)
            {
                //出力しない選手を除く
                foreach (IPlayerData selectData in retValue.Where(x => x.Playoff == PlayoffStatus.No).ToList())
                {
                    // ToList above snapshots the matches first, because removing items while
                    // enumerating a live Where query over the same collection would throw.
                    retValue.Remove(selectData);
                }
            }

            return retValue;
        }

        /// <summary>
        /// The player of the number from the shown list, or from storage when the play-off filter
        /// hides it; null when there is none.
        /// </summary>
        private IPlayerData FindPlayer(int playerNo)
            => PlayerDatas.FirstOrDefault(p => p.PlayerNo == playerNo)
                ?? PlayerDataMethod.GetPlayerData().FirstOrDefault(p => p.PlayerNo == playerNo);

        private DelegateCommand dgPlayerRowEditEnding;
        public DelegateCommand DgPlayerRowEditEnding
        {
            get
            {
                // The command is created on first use and then reused, so the view always binds to
                // the same instance.
                return this.dgPlayerRowEditEnding ??= new DelegateCommand(this.CommandRowEditEnding);
            }
        }
        /// <summary>
        /// Runs when a player row edit ends and is also reused by add and class change. It
        /// reconciles the selected player's Kumi and KumiOfNumber with the box list and saves both
        /// sides.
        /// </summary>
        private void CommandRowEditEnding()
        {
            IBoxData wkBox = null;

            if (SelectPlayerData is null)
            {
                return;
            }

            Log.Info("DgPlayer_RowEditEnding Start.");
            try
            {
                // Before the game starts, an edit may move the player, so the old box is cleared
                // first and the target box, if any, is filled. After the start, only display
                // fields are copied to the box.
                if (!this.IsReadOnly)
                {
                    //選手ファイルの編集があった時は組状態が不明になるのでここで属チェックをして空白にして保存
                    if (SelectPlayerData.HasErrors)
                    {
                        // A row with validation errors loses its box and is marked Invalid, but
                        // the player row is still saved at the end.
                        PlayerClear();
                        SelectPlayerData.WinFlag = WinFlagType.Invalid;
                    }
                    else
                    {
                        int? wkKumi = SelectPlayerData.Kumi;
                        int? wkKumiNum = SelectPlayerData.KumiOfNumber;

                        // A position is taken only when boxes exist and both Kumi and KumiOfNumber
                        // are filled. For example, Kumi 2 with an empty KumiOfNumber goes to the
                        // else branch, and the player ends up with no box.
                        if (boxData.Count > 0 && wkKumi.HasValue && wkKumiNum.HasValue)
                        {
                            //組番号が設定されている場合はエラーがないかチェックする
                            //これで組とポジションが被った場合は標的を空白にして保存される
                            PlayerClear();

                            // The box is looked up by Kumi and BoxNo after PlayerClear has freed
                            // the player's previous box, so re-entering the same position clears
                            // that box and then refills it.
                            wkBox = BoxDatas.FirstOrDefault(b => b.Kumi == wkKumi && b.BoxNo == wkKumiNum);

                            // If another player holds the target box, that player is displaced:
                            // its Kumi and KumiOfNumber are emptied, it is marked Invalid and
                            // saved, and the box passes to the selected player.
                            if (wkBox.PlayerNo != Consts.PlayerNotSet && wkBox.PlayerNo != SelectPlayerData.PlayerNo)
                            {
                                IPlayerData wkPData = this.FindPlayer(wkBox.PlayerNo);
                                wkPData.Kumi = null;
                                wkPData.KumiOfNumber = null;
                                wkPData.WinFlag = WinFlagType.Invalid;
                                wkPData.BoxSetOK = true;

                                PlayerDataMethod.SaveValue(wkPData);
                            }

                            //正常に入力されているので組情報を更新
                            wkBox.PlayerNo = SelectPlayerData.PlayerNo;
                            // The box keeps its own copies of name, class and home, so later
                            // player edits reach the box only through this method.
                            wkBox.PlayerName = $"{SelectPlayerData.KanjiSei} {SelectPlayerData.KanjiMei}";
                            // The class ID is turned into a display name by PlayerLankMethod.
                            wkBox.PlayerClass = this.PlayerLankMethod.GetClassName(SelectPlayerData.PlayerClass);
                            wkBox.HomeName = SelectPlayerData.HomeName;
                            // Assigning a player always turns a free-space box back into an
                            // ordinary box.
                            wkBox.FreeSpace = FreeSpace.NotFreeSpace;

                            //組情報保存
                            BoxDataMethod.SaveValue(wkBox);

                            //勝敗フラグを更新
                            SelectPlayerData.WinFlag = WinFlagType.Win;
                        }
                        else
                        {
                            PlayerClear();
                            SelectPlayerData.WinFlag = WinFlagType.Invalid;
                        }
                    }

                    SelectPlayerData.BoxSetOK = true;
                    // Placement may have filled or freed boxes, so auto-set and clear-positions
                    // availability is recomputed.
                    CanExecutePlayerAutoSetCommand();
                    CanExecuteKumiClearCommand();
                }
                else
                {
                    // In read-only mode the box is found by the player's stored Kumi and
                    // KumiOfNumber. Position changes are not applied and the class copy is left as
                    // it was.
                    wkBox = BoxDatas.FirstOrDefault(b => b.Kumi == SelectPlayerData.Kumi && b.BoxNo == SelectPlayerData.KumiOfNumber);

                    //標的情報を検索して名前とクラブを更新
                    if (wkBox is not null)
                    {
                        wkBox.PlayerName = $"{SelectPlayerData.KanjiSei} {SelectPlayerData.KanjiMei}";
                        wkBox.HomeName = SelectPlayerData.HomeName;
                    }
                }

                // The player row is saved in every mode, after any box saves above.
                PlayerDataMethod.SaveValue(SelectPlayerData);
            }
            catch (SQLiteException)
            {
                // Any database error from the box or player saves above ends up here.
                this.DialogService.ShowMessageErr("データの保存でエラーが発生しました。", AppStatus.AppName);
            }
        }

        /// <summary>
        /// 選手情報に紐づく標的情報があればクリアする
        /// </summary>
        private void PlayerClear()
        {
            // Finds the first box holding the selected player's PlayerNo and resets only that box.
            IBoxData wkBox = BoxDatas.FirstOrDefault(b => b.PlayerNo == SelectPlayerData.PlayerNo);

            if (wkBox is not null)
            {
                wkBox.PlayerNo = Consts.PlayerNotSet;
                wkBox.PlayerName = null;
                wkBox.PlayerClass = null;
                wkBox.HomeName = null;
                wkBox.HomeNameKana = null;
                // Clearing also drops any free-space mark, leaving an ordinary empty box.
                wkBox.FreeSpace = FreeSpace.NotFreeSpace;

                //標的情報を保存
                BoxDataMethod.SaveValue(wkBox);
            }
        }

        private DelegateCommand freeSpaceClickCommand;
        public DelegateCommand FreeSpaceClicCommand
        {

            get
            {
                return this.freeSpaceClickCommand ??= new DelegateCommand(this.ExecuteFreeSpaceClicCommand);
            }
        }
        /// <summary>
        /// Passes the box's current FreeSpace value back in, so the box keeps its present FreeSpace
        /// state while its player is detached and that player's Kumi and KumiOfNumber are emptied.
        /// </summary>
        private void ExecuteFreeSpaceClicCommand()
        {
            Log.Info("FreeSpaceClicCommand Start.");
            try
            {
                PlayerClearBox(SelectBoxData.FreeSpace);
                CanExecutePlayerAutoSetCommand();
                CanExecuteKumiClearCommand();
            }
            catch (SQLiteException)
            {
                this.DialogService.ShowMessageErr("データの保存でエラーが発生しました。", AppStatus.AppName);
            }
        }

        private DelegateCommand playerDataAddCommand;
        public DelegateCommand PlayerDataAddCommand
        {
            get
            {
                return this.playerDataAddCommand ??= new DelegateCommand(this.ExecutePlayerDataAddCommand,
                           this.CanExecutePlayerDataAddCommand);
            }
        }
        /// <summary>
        /// Builds a new player from the New* input fields, appends and selects it, then runs the
        /// row-edit step so an entered Kumi and number take their box at once.
        /// </summary>
        private void ExecutePlayerDataAddCommand()
        {
            Log.Info("PlayerDataAddCommand Start.");
            int lastPlayerNo = 1;
            // All stored players count, including those the playoff filter hides from the list.
            var storedPlayers = PlayerDataMethod.GetPlayerData();

            if (storedPlayers.Count > 0)
            {
                // PlayerNo is one above the highest existing number, not the count. For example,
                // numbers 1, 2 and 5 give 6, and an empty list gives 1. Gaps left by deletions are
                // not reused.
                lastPlayerNo = storedPlayers.Max(x => x.PlayerNo) + 1;
            }

            // Resolved through Unity, so the container supplies the concrete player type.
            var newData = UnityContainer.Resolve<IPlayerData>();

            // Copies the group count and the per-group maximum from the settings onto the new
            // player.
            newData.MaxKumiNumber = BaseSetting.Groups.Value;
            newData.MaxKumiOfNumber = BaseSetting.W1MaxKumiOfNumber;
            newData.UseClass = BaseSetting.UseClass;
            newData.PlayerNo = lastPlayerNo;
            newData.HomeName = NewPlayerHome;
            newData.HomeNameKana = NewPlayerHomeKana;
            newData.KanjiSei = NewPlayerKanjiSei;
            newData.KanjiMei = NewPlayerKanjiMei;
            newData.KanaSei = NewPlayerKanaSei;
            newData.KanaMei = NewPlayerKanaMei;
            newData.Kumi = NewPlayerKumi;
            newData.KumiOfNumber = NewPlayerNum;
            newData.PlayerClass = NewPlayerClass;

            // PlayerLank is the class whose ID matches NewPlayerClass, or null when none matches.
            newData.PlayerLank = this.PlayerLanks.FirstOrDefault(x => x.ID == NewPlayerClass);

            this.PlayerDatas.Add(newData);
            // The new player must be selected first, because CommandRowEditEnding works only on
            // SelectPlayerData.
            this.SelectPlayerData = newData;

            // In read-only mode the row-edit step is skipped, so this method neither places nor
            // saves the new player.
            if (!this.IsReadOnly)
            {
                this.CommandRowEditEnding();
            }

            this.NewPlayerKanjiSei = "";
            this.NewPlayerKanjiMei = "";
            this.NewPlayerKanaSei = "";
            this.NewPlayerKanaMei = "";
            this.NewPlayerHome = "";
            this.NewPlayerHomeKana = "";
            // The form is reset for the next entry, and the class returns to
            // Consts.PlayerLankNotSet.
            this.NewPlayerKumi = null;
            this.NewPlayerNum = null;
            this.NewPlayerClass = Consts.PlayerLankNotSet;
        }

        /// <summary>
        /// Adding is always allowed, including after the game has started.
        /// </summary>
        private bool CanExecutePlayerDataAddCommand()
        {
            return true;
        }

        private DelegateCommand playerClassChangeCommand;
        public DelegateCommand PlayerClassChangeCommand
        {
            get
            {
                return this.playerClassChangeCommand ??= new DelegateCommand(this.ExecutePlayerClassChangeCommand);
            }
        }
        /// <summary>
        /// Runs when the class picker changes. It refreshes PlayerLank from the chosen ID, then
        /// reuses the row-edit step so the box shows the new class name.
        /// </summary>
        private void ExecutePlayerClassChangeCommand()
        {
            Log.Info("PlayerClassChangeCommand Start.");

            if (this.SelectPlayerData is null)
            {
                return;
            }

            int tempID = this.SelectPlayerData.PlayerClass;
            this.SelectPlayerData.PlayerLank = this.PlayerLanks.FirstOrDefault(x => x.ID == tempID);
            CommandRowEditEnding();
            CanExecutePlayerAutoSetCommand();
        }

        /// <summary>
        /// After the user confirms, the list is emptied, the stored players are reset through
        /// InitValue with the current settings, and every ordinary box is emptied and saved.
        /// </summary>
        private void ExecutePlayerAllDeleteCommand()
        {
            Log.Info("PlayerAllDeleteCommand Start.");

            var ret = DialogService.ShowMessageQuestion("選手情報と組情報をクリアします。よろしいですか？", AppStatus.AppName);

            if (ret.Result != ButtonResult.OK) { return; }

            // Clearing raises the list's CollectionChanged, so a subscribed handler recomputes the
            // all-delete and auto-set actions.
            this.PlayerDatas.Clear();

            PlayerDataMethod.InitValue(BaseSetting);

            BoxDataClear();
        }

        /// <summary>
        /// Sets the all-delete action to its execute handler only before the game starts and while
        /// at least one player is listed; otherwise it sets it to null.
        /// </summary>
        private void CanExecutePlayerAllDeleteCommand()
        {
            if (this.IsReadOnly)
            {
                AppStatus.PlayerAllDeleteAction.ActionProc = null;
            }
            else
            {
                AppStatus.PlayerAllDeleteAction.ActionProc = PlayerDatas.Count > 0 ? ExecutePlayerAllDeleteCommand : null;
            }
        }

        /// <summary>
        /// For every ordinary box that holds a player, that player's Kumi and KumiOfNumber are
        /// emptied and saved before the boxes themselves are emptied.
        /// </summary>
        private void ExecuteKumiClearCommand()
        {
            Log.Info("KumiClearCommand Start.");

            var ret = DialogService.ShowMessageQuestion("組情報をクリアします。よろしいですか？", AppStatus.AppName);

            if (ret.Result != ButtonResult.OK) { return; }

            foreach (IBoxData box in this.BoxDatas)
            {
                if (box.FreeSpace == FreeSpace.NotFreeSpace &&
                    box.PlayerNo != Consts.PlayerNotSet)
                {
                    // The player is looked up by the box's PlayerNo within the currently loaded
                    // list, and one hidden by the playoff filter in storage.
                    var selectPlayer = FindPlayer(box.PlayerNo);

                    selectPlayer.Kumi = null;
                    selectPlayer.KumiOfNumber = null;
                    selectPlayer.WinFlag = WinFlagType.Invalid;
                    selectPlayer.BoxSetOK = true;

                    PlayerDataMethod.SaveValue(selectPlayer);
                }
            }

            BoxDataClear();
            CanExecutePlayerAutoSetCommand();
            CanExecuteKumiClearCommand();
        }

        /// <summary>
        /// Clear-positions is offered only before the game starts and while some box holds a
        /// player.
        /// </summary>
        private void CanExecuteKumiClearCommand()
        {
            if (this.IsReadOnly)
            {
                this.AppStatus.PlayerPositionAllClearAction.ActionProc = null;
            }
            else
            {
                this.AppStatus.PlayerPositionAllClearAction.ActionProc = this.BoxDatas.Any(x => x.PlayerNo != Consts.PlayerNotSet) ? this.ExecuteKumiClearCommand : null;
            }
        }


        /// <summary>
        /// 標的情報を空白にする
        /// </summary>
        private void BoxDataClear()
        {
            // Free-space boxes are skipped, so their marks and contents survive a clear. Unlike
            // PlayerClear, HomeNameKana is not reset here.
            foreach (IBoxData box in this.BoxDatas)
            {
                if (box.FreeSpace == FreeSpace.NotFreeSpace)
                {
                    box.PlayerNo = Consts.PlayerNotSet;
                    box.PlayerName = null;
                    box.HomeName = null;
                    box.PlayerClass = null;

                    BoxDataMethod.SaveValue(box);
                }
            }
        }

        /// <summary>
        /// Runs two modal dialogs in turn, player selection and then placement method; cancelling
        /// either leaves everything unchanged. The choices are kept in fields because BoxAutoSet is
        /// passed to ShowDialogRunning without arguments.
        /// </summary>
        private void ExecutePlayerAutoSetCommand()
        {
            Log.Info("PlayerAutoSetCommand Start.");

            // 選手選択画面を表示
            var parameterDialog = new DialogParameters
            {
                { "Title", AppStatus.AppName },
                { "SelectMode", Consts.PlayerSelectType.AutoSet }
            };
            IDialogResult playerSelectRet = null;
            // ShowDialog is modal, so the callback has set playerSelectRet before the next line
            // runs. A null result is treated like a cancel.
            this.DialogService.ShowDialog("UcPlayerSelect", parameterDialog, r => playerSelectRet = r);
            if (playerSelectRet is null || playerSelectRet.Result != ButtonResult.OK)
            {
                return;
            }
            //選手選択画面で選択された選手の情報を保存
            this.selectPlayers = playerSelectRet.Parameters.GetValue<List<int>>("selectPlayers");

            var autoPositionRetDialog = new DialogParameters
            {
                { "Title", AppStatus.AppName }
            };
            IDialogResult autoPositionTypeRet = null;
            //自動配置方法の選択画面を表示
            this.DialogService.ShowDialog("UcPlayerAutoPositionSelect", autoPositionRetDialog, r => autoPositionTypeRet = r);
            if (autoPositionTypeRet is null || autoPositionTypeRet.Result != ButtonResult.OK)
            {
                return;
            }
            //自動配置方法を保存
            this.autoPositionType = autoPositionTypeRet.Parameters.GetValue<AutoPositionType>("AutoPositionType");

            try
            {
                //自動配置処理を実行
                if (DialogService.ShowDialogRunning(this.BoxAutoSet))
                {
                    // ShowDialogRunning runs BoxAutoSet, and its bool result chooses between the
                    // completion message and the error message.
                    DialogService.ShowMessageInfo(Resources.BoxAutoSetComplete);
                }
                else
                {
                    DialogService.ShowMessageErr("自動配置で異常が発生しました。");
                }

                // Availability is recomputed after both the success and the failure message.
                CanExecutePlayerAutoSetCommand();
                CanExecuteKumiClearCommand();
            }
            catch (Exception)
            {
                // Any exception lands here, not only database errors, and on this path the button
                // states are not refreshed.
                Log.Error("自動配置　エラー");

                DialogService.ShowMessageErr("自動配置で異常が発生しました。");
            }
        }

        /// <summary>
        /// Auto-set needs the game not started, at least one ordinary box without a player, and at
        /// least one error-free player who is in no box. For example, 8 ordinary boxes all filled
        /// gives null even if players are waiting, while 1 empty box and 1 unplaced valid player
        /// offers the action.
        /// </summary>
        private void CanExecutePlayerAutoSetCommand()
        {
            if (this.IsReadOnly)
            {
                this.AppStatus.PlayerAutoPositionAction.ActionProc = null;
                return;
            }

            //空白以外の選手が登録されていない組があれば自動配置処理を実行可能
            if (!this.BoxDatas.Any(x => x.FreeSpace == FreeSpace.NotFreeSpace && x.PlayerNo == Consts.PlayerNotSet))
            {
                this.AppStatus.PlayerAutoPositionAction.ActionProc = null;
                return;
            }

            // Each player is checked against every box, so the cost grows with players times
            // boxes.
            var validPlayer = this.PlayerDatas.Any(x => !x.HasErrors && !this.BoxDatas.Any(b => b.PlayerNo == x.PlayerNo));

            this.AppStatus.PlayerAutoPositionAction.ActionProc = validPlayer ? this.ExecutePlayerAutoSetCommand : null;
        }

        /// <summary>
        /// Runs inside ShowDialogRunning using the list and mode saved by
        /// ExecutePlayerAutoSetCommand. PlayerDataMethod places players directly in the live
        /// collections.
        /// </summary>
        private void BoxAutoSet()
        {
            if (this.autoPositionType == AutoPositionType.Individual)
            {
                PlayerDataMethod.BoxAutoSet(PlayerDatas, BoxDatas, this.selectPlayers);
            }
            else
            {
                PlayerDataMethod.BoxAutoSetHome(PlayerDatas, BoxDatas, this.selectPlayers);
            }
        }

        private DelegateCommand moveRowNumLostFocusEvent;
        public DelegateCommand MoveRowNumLostFocusEvent
        {
            get
            {
                return this.moveRowNumLostFocusEvent ??= new DelegateCommand(this.ExecuteMoveRowNumLostFocusEvent);
            }
        }
        /// <summary>
        /// When the move field loses focus, swaps the selected box with the box at the typed
        /// one-based row. Player, name, class, home and FreeSpace move both ways, and each moved
        /// player's Kumi and KumiOfNumber follow.
        /// </summary>
        private void ExecuteMoveRowNumLostFocusEvent()
        {
            if (SelectBoxData is null) { return; }

            //入力エラーの場合は終了
            if (SelectBoxData.HasErrors) { return; }

            // The nullable number is turned to text and parsed back below. Empty means nothing was
            // typed, so nothing happens.
            string wkRowNum = SelectBoxData.MoveRowNum?.ToString(CultureInfo.CurrentCulture);

            if (string.IsNullOrEmpty(wkRowNum)) { return; }

            // Typing the box's own row only clears the field.
            if (SelectBoxData.RowNum == SelectBoxData.MoveRowNum)
            {
                SelectBoxData.MoveRowNum = null;
                return;
            }

            // Rows are one-based on screen and BoxDatas is zero-based, so typing 3 addresses
            // BoxDatas[2].
            int moveRowNum = int.Parse(wkRowNum, CultureInfo.CurrentCulture) - 1;

            // The target is copied first because the next MoveProc overwrites it with the selected
            // box's contents. Without the copy, the selected box would receive its own data back.
            var moveFrom = BoxDatas[moveRowNum].CopyData(UnityContainer);
            var moveTo = SelectBoxData;

            SelectBoxData.MoveRowNum = null;

            // Order matters: the target receives the selected box's data, then the selected box
            // receives the saved copy of the target.
            MoveProc(SelectBoxData, BoxDatas[moveRowNum]);
            MoveProc(moveFrom, moveTo);
        }

        /// <summary>
        /// Copies player and FreeSpace fields but not Kumi or BoxNo, so each box keeps its position
        /// and the moved player is pointed at it. For example, moving player 7 into Kumi 1, BoxNo 4
        /// sets that player's Kumi to 1 and KumiOfNumber to 4.
        /// </summary>
        private void MoveProc(IBoxData from, IBoxData to)
        {
            to.PlayerNo = from.PlayerNo;
            to.PlayerName = from.PlayerName;
            to.PlayerClass = from.PlayerClass;
            to.HomeName = from.HomeName;
            to.FreeSpace = from.FreeSpace;

            BoxDataMethod.SaveValue(to);

            // An empty box has no player to update.
            if (to.PlayerNo != Consts.PlayerNotSet)
            {
                var selectData = this.FindPlayer(to.PlayerNo);
                selectData.Kumi = to.Kumi;
                selectData.KumiOfNumber = to.BoxNo;
                PlayerDataMethod.SaveValue(selectData);
            }
        }

        /// <summary>
        /// Replacing the whole collection notifies the view through SetProperty. Only this class
        /// can assign it.
        /// </summary>
        public ObservableCollection<IPlayerData> PlayerDatas
        {
            get { return playerData; }
            private set
            {
                // The change handler moves to each new collection, so adds and removes after a
                // reload still recompute the all-delete and auto-set actions.
                playerData.CollectionChanged -= this.PlayerDatas_CollectionChanged;
                SetProperty(ref playerData, value);
                playerData.CollectionChanged += this.PlayerDatas_CollectionChanged;
            }
        }

        private DelegateCommand playoffFilterCommand;
        public DelegateCommand PlayoffFilterCommand
        {
            get
            {
                return this.playoffFilterCommand ??= new DelegateCommand(this.ExecutePlayoffFilterCommand);
            }
        }
        /// <summary>
        /// Reloads from storage so the current PlayoffFilter value takes effect. Button states are
        /// not recomputed here.
        /// </summary>
        private void ExecutePlayoffFilterCommand()
        {
            this.PlayerDatas = this.GetPlayerData();
        }

        /// <summary>
        /// Opens the relocation dialog without parameters and, on OK, reloads both lists from
        /// storage.
        /// </summary>
        private void ExecutePlayerReLocationCommand()
        {
            Log.Info("PlayerReLocationCommand Start.");

            var parameterDialog = new DialogParameters();

            IDialogResult ret = null;

            this.DialogService.ShowDialog("UcPlayerReLocation", parameterDialog, r => ret = r);
            if (ret.Result != ButtonResult.OK) { return; }

            this.PlayerDatas = this.GetPlayerData();
            this.BoxDatas = BoxDataMethod?.GetW1BoxData();
        }

        /// <summary>
        /// Relocation is offered whenever the game has not started, even when no players are
        /// listed.
        /// </summary>
        private void CanExecutePlayerReLocationCommand()
        {
            if (this.IsReadOnly)
            {
                AppStatus.PlayerReLocationAction.ActionProc = null;
            }
            else
            {
                AppStatus.PlayerReLocationAction.ActionProc = this.ExecutePlayerReLocationCommand;
            }
        }

        private DelegateCommand<string> deleteKeyEvents;

        /// <summary>
        /// The string parameter selects the target: Player deletes the selected player, and any
        /// other value clears the selected box.
        /// </summary>
        public DelegateCommand<string> DeleteKeyEvents
        {
            get
            {
                return this.deleteKeyEvents ??= new DelegateCommand<string>(this.DeleteKeyEvent, this.CanDeleteKeyEvent);
            }
        }

        private void DeleteKeyEvent(string param)
        {
            Log.Info("DeleteKeyEvent Start.");

            try
            {
                if (param == "Player")
                {
                    if (this.SelectPlayerData is null)
                    {
                        return;
                    }

                    //選手ファイルが組に割り当てられている選手をDeleteキーで削除する時
                    if (this.BoxDatas.Any(x => x.PlayerNo == SelectPlayerData.PlayerNo))
                    {
                        //ゲーム開始されている場合は削除不可
                        if (AppStatus.GameStart == Consts.GameStart)
                        {
                            // After the start, placed players cannot be deleted, but unplaced
                            // players can still be deleted after confirmation.
                            DialogService.ShowMessageExclamation(Resources.PlayerRegist_W001, AppStatus.AppName);
                            return;
                        }
                    }

                    var ret = DialogService.ShowMessageQuestion(Resources.PlayerRegist_Q001, AppStatus.AppName);

                    if (ret.Result != ButtonResult.OK) { return; }

                    //組情報のクリアと
                    PlayerClear();
                    // The box is freed first, then the stored player is deleted, and finally the
                    // row leaves the list, which raises CollectionChanged.
                    PlayerDataMethod.DeleteValue(SelectPlayerData);
                    this.PlayerDatas.Remove(SelectPlayerData);
                }
                else
                {
                    if (this.SelectBoxData is null)
                    {
                        return;
                    }

                    //ゲーム開始されている場合は削除不可
                    if (AppStatus.GameStart == Consts.GameStart)
                    {
                        DialogService.ShowMessageExclamation(Resources.PlayerRegist_W001, AppStatus.AppName);
                        return;
                    }

                    // Box deletes are refused outright after the start. Before it, the box's
                    // player is detached and the box becomes an ordinary empty box.
                    PlayerClearBox();
                }

                // Every delete that got this far recomputes the three dependent actions.
                this.CanExecutePlayerAutoSetCommand();
                this.CanExecutePlayerAllDeleteCommand();
                this.CanExecuteKumiClearCommand();
            }
            catch (SQLiteException ex)
            {
                Log.Error("Deleteキーイベント　エラー");
                Log.Error(ex);

                DialogService.ShowMessageErr("選手情報の削除で異常が発生しました。");
            }
        }

        /// <summary>
        /// For Player, SelectIdx must point inside the list and the selected player must have a
        /// nonzero PlayerNo. For example, with 5 rows SelectIdx 4 passes and 5 fails. For any other
        /// parameter, a selected box is enough.
        /// </summary>
        private bool CanDeleteKeyEvent(string param)
        {
            if (param == "Player")
            {
                return this.PlayerDatas.Count >= this.SelectIdx + 1 &&
                    SelectPlayerData is not null &&
                    SelectPlayerData.PlayerNo != Consts.PlayerNotSet;
            }
            else //"FreeSpace"の場合
            {
                return this.SelectBoxData is not null;
            }
        }

        /// <summary>
        /// Detaches whoever the selected box holds: that player's Kumi and KumiOfNumber are
        /// emptied, it is marked Invalid and saved, then BoxSetOK is set. The box is then emptied
        /// and saved with freeFlag as its FreeSpace, which defaults to an ordinary box.
        /// </summary>
        private void PlayerClearBox(FreeSpace freeFlag = FreeSpace.NotFreeSpace)
        {
            var playerData = this.FindPlayer(SelectBoxData.PlayerNo);

            if (playerData is not null)
            {
                playerData.Kumi = null;
                playerData.KumiOfNumber = null;

                playerData.WinFlag = WinFlagType.Invalid;
                PlayerDataMethod.SaveValue(playerData);

                playerData.BoxSetOK = true;
            }

            SelectBoxData.PlayerNo = Consts.PlayerNotSet;
            SelectBoxData.PlayerName = null;
            SelectBoxData.PlayerClass = null;
            SelectBoxData.HomeName = null;
            SelectBoxData.FreeSpace = freeFlag;

            BoxDataMethod.SaveValue(SelectBoxData);
        }

        /// <summary>
        /// Grid row index, read only by CanDeleteKeyEvent.
        /// </summary>
        public int SelectIdx
        {
            get { return selectidx; }
            set { SetProperty(ref selectidx, value); }
        }

        private IPlayerData selectPlayerData;
        private int selectidx;

        public ObservableCollection<IBoxData> BoxDatas
        {
            get { return boxData; }
            private set
            {
                SetProperty(ref boxData, value);
            }
        }
        public IPlayerData SelectPlayerData
        {
            get { return selectPlayerData; }
            set
            {
                SetProperty(ref selectPlayerData, value);
            }
        }

        private string newPlayerKanjiSei;
        public string NewPlayerKanjiSei
        {
            get { return newPlayerKanjiSei; }
            set
            {
                SetProperty(ref newPlayerKanjiSei, value);
            }
        }

        private string newPlayerKanjiMei;
        public string NewPlayerKanjiMei
        {
            get { return newPlayerKanjiMei; }
            set
            {
                SetProperty(ref newPlayerKanjiMei, value);
            }
        }

        private string newPlayerKanaSei;
        public string NewPlayerKanaSei
        {
            get { return newPlayerKanaSei; }
            set
            {
                SetProperty(ref newPlayerKanaSei, value);
            }
        }

        private string newPlayerKanaMei;
        public string NewPlayerKanaMei
        {
            get { return newPlayerKanaMei; }
            set
            {
                SetProperty(ref newPlayerKanaMei, value);
            }
        }

        private string newPlayerHome;
        public string NewPlayerHome
        {
            get { return newPlayerHome; }
            set
            {
                SetProperty(ref newPlayerHome, value);
            }
        }

        private string newPlayerHomeKana;
        public string NewPlayerHomeKana
        {
            get { return newPlayerHomeKana; }
            set
            {
                SetProperty(ref newPlayerHomeKana, value);
            }
        }

        /// <summary>
        /// Class ID for the next new player, reset to Consts.PlayerLankNotSet after each add.
        /// </summary>
        private int newPlayerClass;
        public int NewPlayerClass
        {
            get { return newPlayerClass; }
            set
            {
                SetProperty(ref newPlayerClass, value);
            }
        }

        /// <summary>
        /// Nullable so that an empty field means the new player gets no position.
        /// </summary>
        private int? newPlayerKumi;
        public int? NewPlayerKumi
        {
            get { return newPlayerKumi; }
            set
            {
                this.SetProperty(ref newPlayerKumi, value);
            }
        }

        private int? newPlayerNum;
        public int? NewPlayerNum
        {
            get { return this.newPlayerNum; }
            set
            {
                SetProperty(ref newPlayerNum, value);
            }
        }

        /// <summary>
        /// Loaded only when classes are used. Otherwise it stays empty, and new players get a null
        /// PlayerLank.
        /// </summary>
        public ObservableCollection<IPlayerLank> PlayerLanks
        {
            get { return this.playerLanks; }
            private set
            {
                this.SetProperty(ref this.playerLanks, value);
            }
        }

        private IBoxData selectBoxData;
        public IBoxData SelectBoxData
        {
            get { return selectBoxData; }
            set
            {
                SetProperty(ref selectBoxData, value);
            }
        }

        private string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// クラスの項目表示制御
        /// </summary>
        public bool IsClassVisible
        {
            get
            {
                // Evaluated from the settings on each read; nothing in this class raises a change
                // notification for it.
                return BaseSetting.UseClass == UseClassStatus.Use;
            }
        }

        /// <summary>
        /// 表示専用モード
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // Read live from AppStatus on each call, so every guard follows the game state at
                // the moment it runs.
                return AppStatus.GameStart == Consts.GameStart;
            }
        }

        public bool IsEnabled
        {
            get
            {
                // The same condition as IsReadOnly, inverted.
                if (AppStatus.GameStart == Consts.GameStart)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        private bool playoffFilter;
        public bool PlayoffFilter
        {
            get { return playoffFilter; }
            set
            {
                this.SetProperty(ref playoffFilter, value);
                // Besides notifying the view, the value is copied to
                // PlayerDataSync.CsvOutputPlayoffSelect, so that setting always matches this
                // filter.
                this.PlayerDataSync.CsvOutputPlayoffSelect = value;
            }
        }

        private bool playoffVisibility;
        public bool PlayoffVisibility
        {
            get { return playoffVisibility; }
            // Set once in Initialize from the playoff setting.
            set { SetProperty(ref playoffVisibility, value); }
        }
    }
}
