/*
 * Backs the player list screen. It loads players and the slots (boxes) they occupy from storage,
 * shows them, and lets the user add, edit, delete, place, swap and clear them, writing each change
 * back through the injected data methods. Unity fills the [Dependency] properties and then calls
 * Initialize, which loads players, class ranks and slots, hooks the shared sync object so the list
 * reloads when it reports a change, and publishes the shared actions. Those actions live on
 * AppStatus: each CanExecute helper sets its action to a handler or to null, and is rerun after
 * changes that alter what it tests. While AppStatus reports the game-start state, actions are
 * withheld and drops refused.
 */
using CsvHelper;
using GongSolutions.Wpf.DragDrop;
using log4net;
using log4net.Util;
using Prism.Commands;
using Prism.Dialogs;
using Prism.Mvvm;
using Prism.Navigation.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TMApp.Extentions;
using TMApp.Models;
using TMApp.Properties;
using TMApp.Views;
using TMApp.ViewModels.Dialogs;
using Unity;

namespace TMApp.ViewModels
{
    /// <summary>
    /// A new instance is built for each visit to the region. The class is both drop target and drag
    /// source for the drag-drop library, so one object decides what may be dragged, where it may
    /// land, and what a drop saves.
    /// </summary>
    [RegionMemberLifetime(KeepAlive = false)]
    public class UcPlayerListViewModel : BindableBase, IDropTarget, IDragSource
    {
        #region PropertyExtentions
        [Dependency]
        public IAppStatus AppStatus { get; set; }
        [Dependency]
        public IBaseSetting BaseSetting { get; set; }
        /// <summary>
        /// Not injected as a property: the injection constructor sets it, so it stays null when the
        /// parameterless constructor is used.
        /// </summary>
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
        #endregion
        #region Initialize
        /// <summary>
        /// 初期化を行う
        /// ※Prism.Unityではコンストラクタでプロパティを参照できない
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            Title = AppStatus.AppName;
            // Runs after Unity has filled the [Dependency] properties. The play-off filter starts
            // on exactly when the play-off setting is Yes, and setting it also pushes the value to
            // the sync object's CSV selection.
            PlayoffVisibility = BaseSetting.Playoff == PlayoffStatus.Yes;
            PlayoffFilter = PlayoffVisibility;

            PlayerDataSync.DataSync = false;
            // Detach the handler attached last before attaching this one's: the previous visit's
            // view model, which the region let go without telling it, or this one's when
            // Initialize runs again. Only the shown list then reloads per change.
            PlayerDataSync.PropertyChanged -= syncHandler;
            syncHandler = PlayerDataSync_PropertyChanged;
            PlayerDataSync.PropertyChanged += syncHandler;
            try
            {
                // Ranks are loaded only when classes are in use; otherwise PlayerLanks keeps its
                // empty starting collection. The null-conditional call gives null if no rank
                // method is set.
                if (BaseSetting.UseClass == UseClassStatus.Use)
                {
                    PlayerLanks = PlayerLankMethod?.GetPlayerLank();
                }

                // Players are loaded after PlayoffFilter is set above, since GetPlayerData filters
                // by it.
                PlayerDatas = GetPlayerData();

                BoxDatas = BoxDataMethod.GetW1BoxData();

                // The actions are computed only after both lists are loaded, because each test
                // reads PlayerDatas or BoxDatas.
                CanExecuteKumiClearCommand();
                CanExecutePlayerAllDeleteCommand();
                CanExecutePlayerAutoSetCommand();
                CanExecutePlayerReLocationCommand();
            }
            catch (System.Data.SQLite.SQLiteException)
            {
                // Only SQLite errors are caught here; any other exception leaves Initialize. Lists
                // loaded before the failure stay in place.
                DialogService.ShowMessageErr(Resources.PlayerRegist_E001, AppStatus.AppName);
            }
        }
        #endregion // Initialzie
        #region BaseClass Propperty
        /// <summary>
        /// Starts as an empty collection, so PlayerDatas is not null before Initialize loads it.
        /// </summary>
        private ObservableCollection<IPlayerData> playerData = new ObservableCollection<IPlayerData>();
        /// <summary>
        /// The sync handler attached last. Each visit builds a new view model (KeepAlive = false),
        /// so Initialize detaches the previous one's handler through this field.
        /// </summary>
        private static PropertyChangedEventHandler syncHandler;
        #endregion
        #region Contructor
        /// <summary>
        /// Parameterless constructor; Unity builds the view model through the one marked
        /// [InjectionConstructor].
        /// </summary>
        public UcPlayerListViewModel()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="log"></param>
        [InjectionConstructor]
        public UcPlayerListViewModel(ILog log)
        {
            Log = log;
            //https://github.com/punker76/gong-wpf-dragdrop/wiki/Drag-Drop-Settings
            this.DropHandler = this;
        }
        #endregion
        #region Event
        /// <summary>
        /// CSV出力/読込終了後
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayerDataSync_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts to every property change of the sync object, whatever its name, by reloading
            // the shown list and recomputing the two actions that depend on players; slots are not
            // reloaded.
            Log4netExtentions.MethodStart(Log);
            PlayerDatas = GetPlayerData();

            CanExecutePlayerAllDeleteCommand();
            CanExecutePlayerAutoSetCommand();
        }
        #endregion
        #region Fanction
        private ObservableCollection<IPlayerData> GetPlayerData()
        {
            Log4netExtentions.MethodStart(Log);

            ObservableCollection<IPlayerData> collection = PlayerDataMethod.GetPlayerData();

            // With the filter on, only players whose Playoff is No are removed. For example,
            // players 1 (Yes), 2 (No) and 3 (Yes) leave 1 and 3. The ToList snapshot is needed
            // because removing from the collection while enumerating it directly would throw.
            if (PlayoffFilter)
            {
                foreach (IPlayerData member in collection.Where(x => x.Playoff == PlayoffStatus.No).ToList())
                {
                    collection.Remove(member);
                }
            }
            return collection;
        }

        /// <summary>
        /// The player of the number from the shown list, or from storage when the play-off filter
        /// hides it; null when there is none.
        /// </summary>
        private IPlayerData FindPlayer(int playerNo)
            => PlayerDatas.FirstOrDefault(p => p.PlayerNo == playerNo)
                ?? PlayerDataMethod.GetPlayerData().FirstOrDefault(p => p.PlayerNo == playerNo);
        #endregion
        #region Command
        #region Box Command
        private DelegateCommand<IBoxData> freeSpaceClickCommand;
        /// <summary>
        /// Created on first read and reused after that.
        /// </summary>
        public DelegateCommand<IBoxData> FreeSpaceClicCommand => freeSpaceClickCommand ?? (freeSpaceClickCommand = new DelegateCommand<IBoxData>(ExecuteFreeSpaceClicCommand));
        private void ExecuteFreeSpaceClicCommand(IBoxData boxData)
        {
            Log4netExtentions.MethodStart(Log);
            try
            {
                // Passing the slot's own free-space flag clears its player without changing
                // whether the slot is a free space.
                PlayerClearBox(boxData, boxData.FreeSpace);
                CanExecutePlayerAutoSetCommand();
                CanExecuteKumiClearCommand();
            }
            catch (System.Data.SQLite.SQLiteException)
            {
                DialogService.ShowMessageErr("データの保存でエラーが発生しました。", AppStatus.AppName);
            }
        }
        #endregion
        #region Player Command
        #region Player Add
        private DelegateCommand playerDataAddCommand;
        /// <summary>
        /// Always enabled, since CanExecutePlayerDataAddCommand returns true.
        /// </summary>
        public DelegateCommand PlayerDataAddCommand => playerDataAddCommand ?? (playerDataAddCommand = new DelegateCommand(ExecutePlayerDataAddCommand, CanExecutePlayerDataAddCommand));
        private void ExecutePlayerDataAddCommand()
        {
            Log4netExtentions.MethodStart(Log);

            // A new player comes from the container and opens in New mode. It gets a number only
            // when the dialog confirms a save.
            var playerData = UnityContainer.Resolve<IPlayerData>();
            playerData.UseClass = BaseSetting.UseClass;
            PlayerDataDetail(playerData, DisplayModeType.New);
        }

        /// <summary>
        /// 選手情報詳細ダイアログ
        /// </summary>
        /// <param name="playerData">選手情報</param>
        /// <param name="modeType">ディスプレイモード</param>
        private void PlayerDataDetail(IPlayerData playerData, DisplayModeType modeType)
        {
            Log4netExtentions.MethodStart(Log);

            var parameters = new DialogParameters
            {
                { "Title", "選手情報詳細画面" },
                { "TablePrefix", BaseSetting.TablePrefix },
                { "PlayerData", playerData },
                { "ModeType", modeType }
            };

            DialogService.ShowDialog("UcPlayerInfoCardFormatItemDetail", parameters, dgRet =>
            {
                {
                    Log.Info($"Result : {dgRet.Result}");
                    
                    // Nothing happens on cancel. On OK the dialog reports an input mode: Update
                    // saves the player, and any other mode deletes it.
                    if (dgRet.Result == ButtonResult.OK)
                    {
                        InputModeType inputMode = dgRet.Parameters.GetValue<InputModeType>("InputModeType");
                        
                        Log.Info($"inputMode : {inputMode}");
                        Log.Info($"modeType : {modeType}");

                        if (inputMode == InputModeType.Update)
                        {
                            // 新規モードの場合には最大値の次を設定する
                            if (modeType == DisplayModeType.New)
                            {
                                // Example: stored numbers 1, 2 and 5 give 6, and no stored players
                                // give 1. A player opened in Update mode keeps its number.
                                int playerNo = 1;
                                var storedPlayers = PlayerDataMethod.GetPlayerData();
                                if (storedPlayers.Count > 0)
                                {
                                    // The maximum is taken over all stored players, since
                                    // PlayerDatas may be filtered to play-off players and miss the
                                    // highest number.
                                    playerNo = storedPlayers.Max(x => x.PlayerNo) + 1;
                                }
                                playerData.PlayerNo = playerNo;
                            }
                            PlayerDataMethod.SaveValue(playerData);
                        }
                        else
                        {
                            // Before the delete, the first slot holding this player is emptied and
                            // saved, so no slot keeps the removed number. Only that one slot is
                            // handled.
                            IBoxData boxData = BoxDatas.FirstOrDefault(b => b.PlayerNo == playerData.PlayerNo);
                            if (boxData != null)
                            {
                                boxData.PlayerNo = Consts.PlayerNotSet;
                                BoxDataMethod.SaveValue(boxData);
                            }
                            PlayerDataMethod.DeleteValue(playerData);
                        }

                        // Both lists are reloaded, since a save or delete can change players and
                        // slots alike, and the actions that depend on them are recomputed.
                        PlayerDatas = GetPlayerData();
                        BoxDatas = BoxDataMethod.GetW1BoxData();
                        CanExecutePlayerAllDeleteCommand();
                        CanExecutePlayerAutoSetCommand();
                        CanExecuteKumiClearCommand();
                    }
                }
            });
        }

        private bool CanExecutePlayerDataAddCommand()
        {
            return true;
        }
        #endregion // Player Add
        #region Player All Delete
        /// <summary>
        /// 選手データ全消去
        /// </summary>
        private void ExecutePlayerAllDeleteCommand()
        {
            Log.Info("PlayerAllDeleteCommand Start.");
            // Only an OK answer goes on. The in-memory list is cleared first, then storage is
            // reset with the current settings, then every non-free slot is emptied.
            ButtonResult ret = DialogService.ShowMessageQuestion("選手情報と組情報をクリアします。よろしいですか？", AppStatus.AppName).Result;

            if (ret != ButtonResult.OK)  // Yes以外は何もしない
            {
                return;
            }
            PlayerDatas.Clear();
            PlayerDataMethod.InitValue(BaseSetting);

            BoxDataClear();
        }
        private void CanExecutePlayerAllDeleteCommand()
        {
            // Publishes the handler when not read-only and the shown list has players, otherwise
            // null. It counts the shown list, so with the play-off filter on only play-off players
            // count.
            AppStatus.PlayerAllDeleteAction.ActionProc = IsReadOnly ? null : PlayerDatas.Count > 0 ? ExecutePlayerAllDeleteCommand : null;
        }
        #endregion
        #region Player Clear
        /// <summary>
        /// BOXクリアclick
        /// </summary>
        private void ExecuteKumiClearCommand()
        {
            Log.Info("KumiClearCommand Start.");

            ButtonResult ret = DialogService.ShowMessageQuestion("組情報をクリアします。よろしいですか？", AppStatus.AppName).Result;

            if (ret != ButtonResult.OK)  // Yes以外は何もしない
            {
                return;
            }
            // clear boxdata
            foreach (var box in BoxDatas)
            {
                // Free-space slots and empty slots are skipped. Each placed player loses its Kumi
                // and number, gets an invalid win flag and BoxSetOK true, and is saved before
                // BoxDataClear empties its slot.
                if (box.FreeSpace == FreeSpace.NotFreeSpace &&
                    box.PlayerNo != Consts.PlayerNotSet)
                {
                    // A slot may hold a player outside PlayerDatas, for instance one hidden by the
                    // play-off filter; such a player is read from storage and reset as well.
                    var playerData = FindPlayer(box.PlayerNo);
                    // A slot whose number matches no player is still emptied by BoxDataClear
                    // below.
                    if (playerData == null)
                    {
                        continue;
                    }
                    playerData.Kumi = null;
                    playerData.KumiOfNumber = null;
                    playerData.WinFlag = WinFlagType.Invalid;
                    playerData.BoxSetOK = true;
                    PlayerDataMethod.SaveValue(playerData);
                }
            }
            BoxDataClear();

            // Recomputed after clearing: with slots empty, auto placement may become available and
            // this clear action is withdrawn.
            CanExecutePlayerAutoSetCommand();
            CanExecuteKumiClearCommand();
        }
        private void CanExecuteKumiClearCommand()
        {
            // Enabled when any slot, free space or not, holds a player and the screen is not
            // read-only.
            AppStatus.PlayerPositionAllClearAction.ActionProc = IsReadOnly ? null : BoxDatas.Any(x => x.PlayerNo != Consts.PlayerNotSet) ? ExecuteKumiClearCommand : null;
        }
        private void BoxDataClear()
        {
            foreach (var box in BoxDatas)
            {
                // Only non-free slots are emptied and saved, each one even if already empty;
                // free-space slots keep their content.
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
        #endregion
        #region Player Auto Set
        /// <summary>
        /// ボックス自動配置
        /// </summary>
        private void ExecutePlayerAutoSetCommand()
        {
            Log.Info("PlayerAutoSetCommand Start.");

            // Auto placement runs two dialogs in order, player selection and then placement type.
            // Cancelling either one stops with nothing changed.
            var parameters = new DialogParameters
            {
                { "Title", AppStatus.AppName },
                { "SelectMode", Consts.PlayerSelectType.AutoSet }
            };

            IDialogResult playerSelectRet = null;

            // The callback only stores the result. It is read once ShowDialog returns, and a null
            // result counts as cancel.
            DialogService.ShowDialog("UcPlayerSelect", parameters, r =>
            {
                playerSelectRet = r;
            });
            if (playerSelectRet == null || playerSelectRet.Result != ButtonResult.OK)
            {
                return;
            }

            // The choices are kept in fields because BoxAutoSet takes no parameters: it is handed
            // to ShowDialogRunning as a callback.
            selectPlayers = playerSelectRet.Parameters.GetValue<List<int>>("selectPlayers");

            var paramPositionType = new DialogParameters
            {
                { "Title", AppStatus.AppName }
            };

            IDialogResult autoPositionTypeRet = null;
            DialogService.ShowDialog("UcPlayerAutoPositionSelect", paramPositionType, r =>
            {
                autoPositionTypeRet = r;
            });
            if (autoPositionTypeRet == null || autoPositionTypeRet.Result != ButtonResult.OK)
            {
                return;
            }
            autoPositionType = autoPositionTypeRet.Parameters.GetValue<AutoPositionType>("AutoPositionType");

            try
            {
                // ShowDialogRunning's bool outcome picks the completion message or the error
                // message; both paths then recompute the actions.
                if (DialogService.ShowDialogRunning(BoxAutoSet))
                {
                    DialogService.ShowMessageInfo(Resources.BoxAutoSetComplete);
                }
                else
                {
                    DialogService.ShowMessageErr("自動配置で異常が発生しました。");
                }

                CanExecutePlayerAutoSetCommand();
                CanExecuteKumiClearCommand();
            }
            catch (Exception)
            {
                // Any exception, from the run or from the message boxes, is logged and reported
                // here.
                Log.Error("自動配置　エラー");
                DialogService.ShowMessageErr("自動配置で異常が発生しました。");
            }
        }
        private void CanExecutePlayerAutoSetCommand()
        {
            // Three tests in order. Read-only disables it, and having no empty non-free slot
            // disables it. Otherwise it is enabled only if some shown player without errors sits
            // in no slot.
            if (IsReadOnly)
            {
                AppStatus.PlayerAutoPositionAction.ActionProc = null;
                return;
            }
            if (!BoxDatas.Any(x => x.FreeSpace == FreeSpace.NotFreeSpace && x.PlayerNo == Consts.PlayerNotSet))
            {
                AppStatus.PlayerAutoPositionAction.ActionProc = null;
                return;
            }

            // Example: eight non-free slots with seven filled and players 1 to 8 shown. If player
            // 8 has no slot and no errors, the action is set. If player 8 has errors, it is null.
            bool isAutoSet = PlayerDatas.Any(x => !x.HasErrors && !BoxDatas.Any(b => b.PlayerNo == x.PlayerNo));
            AppStatus.PlayerAutoPositionAction.ActionProc = !isAutoSet ? null : ExecutePlayerAutoSetCommand;
        }
        // ボックス自動配置実行
        private void BoxAutoSet()
        {
            // 指定した自動配置の方法で実施
            if (autoPositionType == AutoPositionType.Individual)
            {
                // Individual uses BoxAutoSet; every other type uses BoxAutoSetHome.
                PlayerDataMethod.BoxAutoSet(PlayerDatas, BoxDatas, selectPlayers);
            }
            else
            {
                PlayerDataMethod.BoxAutoSetHome(PlayerDatas, BoxDatas, selectPlayers);
            }
        }
        #endregion
        #endregion
        #region Box Command
        #region Box Unassign
        /// <summary>
        /// ボックス割当解除
        /// </summary>
        private DelegateCommand<object> unassignPlayerCommand;
        public DelegateCommand<object> UnassignPlayerCommand => unassignPlayerCommand ?? (unassignPlayerCommand = new DelegateCommand<object>(ExecuteUnassignPlayerCommand));
        private void ExecuteUnassignPlayerCommand(object param)
        {
            // The parameter arrives untyped. Anything but a box, a free-space box or an empty box
            // makes this a no-op.
            IBoxData boxData = param as IBoxData;
            if (boxData == null)
            {
                return;
            }
            if(boxData.FreeSpace == FreeSpace.FreeSpace)
            {
                return;
            }
            if (boxData.PlayerNo == Consts.PlayerNotSet)
            {
                return;
            }
            // The player loses its Kumi and number and gets BoxSetOK false. Its win flag is left
            // as is, unlike the clear paths.
            var playerData = FindPlayer(boxData.PlayerNo);

            if (playerData != null)
            {
                playerData.Kumi = null;
                playerData.KumiOfNumber = null;
                playerData.BoxSetOK = false;
                PlayerDataMethod.SaveValue(playerData);
            }

            // The slot is emptied and saved even when no player matched, and its free-space flag
            // stays.
            boxData.PlayerNo = Consts.PlayerNotSet;
            boxData.PlayerName = null;
            boxData.HomeName = null;
            boxData.PlayerClass = null;
            BoxDataMethod.SaveValue(boxData);
            // Only the auto placement action is recomputed here.
            CanExecutePlayerAutoSetCommand();
        }
        #endregion
        #endregion
        #region Playoff Filter
        private DelegateCommand playoffFilterCommand;
        public DelegateCommand PlayoffFilterCommand => playoffFilterCommand ?? (playoffFilterCommand = new DelegateCommand(ExecutePlayoffFilterCommand));
        private void ExecutePlayoffFilterCommand()
        {
            // Reloads using whatever PlayoffFilter holds at that moment; slots are not reloaded.
            PlayerDatas = GetPlayerData();
        }
        #endregion
        #region Player Relocation
        private void ExecutePlayerReLocationCommand()
        {
            Log.Info("PlayerReLocationCommand Start.");

            // No parameters are passed. On OK, both players and slots are read back from storage;
            // on any other result nothing changes.
            var parameters = new DialogParameters();

            IDialogResult ret = null;
            DialogService.ShowDialog("UcPlayerReLocation", parameters, r =>
            {
                ret = r;
            });
            if (ret.Result != ButtonResult.OK)
            {
                return;
            }
            PlayerDatas = GetPlayerData();
            BoxDatas = BoxDataMethod?.GetW1BoxData();
        }
        private void CanExecutePlayerReLocationCommand()
        {
            // Enabled whenever the screen is not read-only, regardless of data.
            AppStatus.PlayerReLocationAction.ActionProc = IsReadOnly ? null : ExecutePlayerReLocationCommand;
        }
        #endregion

        #region Detail Command
        /// <summary>
        /// 選手情報詳細を起動
        /// </summary>
        /// <param name="player">選手情報</param>
        public void ExecutePlayerDetail(IPlayerData player)
        {
            Log4netExtentions.MethodStart(Log);

            // A null player is ignored.
            if (player == null)
            {
                return;
            }

            try
            {
                // The dialog gets the object returned by CopyData rather than the list item, and
                // opens in Update mode. Failures are only logged; no message is shown.
                var playerData = player.CopyData(UnityContainer);
                PlayerDataDetail(playerData, DisplayModeType.Update);
            }
            catch (Exception e)
            {
                Log.Error($"選手詳細ダイアログの起動に失敗しました。", e);
            }
        }
        #endregion
        #endregion
        #region Helper
        /// <summary>
        /// Box情報のクリア
        /// </summary>
        private void PlayerClearBox(IBoxData boxData, FreeSpace freeFlag = FreeSpace.NotFreeSpace)
        {
            Log4netExtentions.MethodStart(Log);
            // Shared clear for one slot. The slot's player, if found, loses Kumi and number and
            // gets an invalid win flag. Then the slot is emptied, given freeFlag and saved. With
            // the default freeFlag the slot becomes non-free.
            var playerData = FindPlayer(boxData.PlayerNo);
            if (playerData != null)
            {
                playerData.Kumi = null;
                playerData.KumiOfNumber = null;
                playerData.WinFlag = WinFlagType.Invalid;
                PlayerDataMethod.SaveValue(playerData);
                playerData.BoxSetOK = true;
            }

            boxData.PlayerNo = Consts.PlayerNotSet;
            boxData.PlayerName = null;
            boxData.PlayerClass = null;
            boxData.HomeName = null;
            boxData.FreeSpace = freeFlag;
            BoxDataMethod.SaveValue(boxData);
        }
        #endregion Helper
        #region DragDrop
        #region IDropTarget

        /// <summary>
        /// ドロップ先の最終ドロップ可能が行われている.
        /// </summary>
        /// <param name="dropInfo"></param>
        public void DragOver(IDropInfo dropInfo)
        {
            Log4netExtentions.MethodStart(Log);

            // These checks use the concrete PlayerData and BoxData types, while Drop tests the
            // dragged data through the interfaces.
            bool isPlayer = dropInfo.Data is PlayerData;
            bool isBox = dropInfo.Data is BoxData;

            // データがPlayerData型の場合、Player⇒Boxにドロップ処理.
            // データがBoxData型の場合、Box⇒Boxにドロップ処理.
            if (isPlayer || isBox)
            {
                // A move is offered only onto a box, when not read-only, when the dragged item is
                // not a free-space box, and when the target is not a free space. In every other
                // case Effects is left unset.
                if (dropInfo.TargetItem is IBoxData targetBox)
                {
                    if (IsReadOnly)
                    {
                        return;
                    }

                    if (dropInfo.Data is IBoxData dragBox)
                    {
                        if (dragBox.FreeSpace == FreeSpace.FreeSpace)
                        {
                            return;
                        }
                    }

                    if (targetBox.FreeSpace != FreeSpace.NotFreeSpace)
                    {
                        return;
                    }

                    dropInfo.Effects = DragDropEffects.Move;
                    dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
                }
            }
        }

        /// <summary>
        ///  ドロップ先の最終ドロップ可能が行われたとき.
        /// </summary>
        /// <param name="dropInfo"></param>
        public void Drop(IDropInfo dropInfo)
        {
            Log4netExtentions.MethodStart(Log);

            // Drop repeats the read-only check, and the target must be the concrete BoxData type.
            if (IsReadOnly)
            {
                return;
            }
            if (!(dropInfo.TargetItem is BoxData targetBox))
            {
                return;
            }

            if (dropInfo.Data is IPlayerData dragPlayer)
            {
                Log.Info("DragDrop Player to Box Start.");
                try
                {
                    // 以前に割り当てられていたのを解除する
                    var boxData = BoxDatas.FirstOrDefault(b => b.PlayerNo == dragPlayer.PlayerNo);
                    if (boxData != null)
                    {
                        boxData.PlayerNo = Consts.PlayerNotSet;
                        boxData.PlayerName = null;
                        boxData.HomeName = null;
                        boxData.PlayerClass = null;
                        BoxDataMethod.SaveValue(boxData);
                    }

                    // 選手の割り当てが解除される場合には、組番、組番号をクリアする
                    if (targetBox.PlayerNo != Consts.PlayerNotSet &&
                        targetBox.PlayerNo != dragPlayer.PlayerNo)
                    {
                        // Example: player 7 in slot A is dropped on slot B, which holds player 3.
                        // A is emptied, and player 3 loses Kumi and number with BoxSetOK false.
                        // Then B takes player 7, and player 7 takes B's Kumi and BoxNo. When a
                        // player is dropped on its own slot, that slot is emptied above and filled
                        // again below.
                        var oldPlayerData = FindPlayer(targetBox.PlayerNo);
                        if (oldPlayerData != null)
                        {
                            oldPlayerData.Kumi = null;
                            oldPlayerData.KumiOfNumber = null;
                            oldPlayerData.BoxSetOK = false;
                            PlayerDataMethod.SaveValue(oldPlayerData);
                        }
                    }

                    // ドロップした選手を配置する。
                    targetBox.PlayerNo = dragPlayer.PlayerNo;
                    // The slot shows the two name parts separated by a space, and an empty class
                    // when the player has no rank.
                    targetBox.PlayerName = $"{dragPlayer.KanjiSei} {dragPlayer.KanjiMei}";
                    targetBox.HomeName = dragPlayer.HomeName;
                    targetBox.PlayerClass = dragPlayer.PlayerLank?.ClassName ?? "";
                    BoxDataMethod.SaveValue(targetBox);

                    dragPlayer.Kumi = targetBox.Kumi;
                    dragPlayer.KumiOfNumber = targetBox.BoxNo;
                    dragPlayer.BoxSetOK = true;
                    PlayerDataMethod.SaveValue(dragPlayer);

                    // Both actions depend on slot occupancy, so both are recomputed after a
                    // placement.
                    CanExecutePlayerAutoSetCommand();
                    CanExecuteKumiClearCommand();
                }
                catch (System.Data.SQLite.SQLiteException se)
                {
                    Log.Error("DragDrop Drop Error", se);
                    DialogService.ShowMessageErr("データの保存でエラーが発生しました。", AppStatus.AppName);
                }
            }
            else
            {
                Log.Info("DragDrop Box to Box Start.");
                try
                {
                    if (dropInfo.Data is IBoxData dragBox)
                    {
                        // Box to box swap: either slot may be empty. Players are looked up in the
                        // possibly filtered list, and one hidden by the play-off filter in storage.
                        IPlayerData TargetPlayer = FindPlayer(targetBox.PlayerNo);
                        // Example: slot X holds player 4 and is dragged onto empty slot Y. Player
                        // 4 takes Y's Kumi and BoxNo with BoxSetOK false, then X and Y swap
                        // contents. When both slots hold players, each player takes the other's
                        // slot and gets BoxSetOK true.
                        IPlayerData DragPlayer = FindPlayer(dragBox.PlayerNo);

                        // Two empty slots give nothing to swap.
                        if (TargetPlayer == null && DragPlayer == null)
                        {
                            return;
                        }

                        if (TargetPlayer != null)
                        {
                            TargetPlayer.Kumi = dragBox.Kumi;
                            TargetPlayer.KumiOfNumber = dragBox.BoxNo;
                            TargetPlayer.BoxSetOK = DragPlayer != null;
                            PlayerDataMethod.SaveValue(TargetPlayer);
                        }

                        if (DragPlayer != null)
                        {
                            DragPlayer.Kumi = targetBox.Kumi;
                            DragPlayer.KumiOfNumber = targetBox.BoxNo;
                            DragPlayer.BoxSetOK = TargetPlayer != null;
                            PlayerDataMethod.SaveValue(DragPlayer);
                        }

                        // Swap
                        var playerNo = targetBox.PlayerNo;
                        // The target's values are held in locals because the target is overwritten
                        // before the dragged slot receives them.
                        var playerName = targetBox.PlayerName;
                        var homeName = targetBox.HomeName;
                        var playerClass = targetBox.PlayerClass;

                        targetBox.PlayerNo = dragBox.PlayerNo;
                        targetBox.PlayerName = dragBox.PlayerName;
                        targetBox.HomeName = dragBox.HomeName;
                        targetBox.PlayerClass = dragBox.PlayerClass;
                        BoxDataMethod.SaveValue(targetBox);

                        dragBox.PlayerNo = playerNo;
                        dragBox.PlayerName = playerName;
                        dragBox.HomeName = homeName;
                        dragBox.PlayerClass = playerClass;
                        BoxDataMethod.SaveValue(dragBox);
                    }
                }
                catch (System.Data.SQLite.SQLiteException se)
                {
                    Log.Error("DragDrop Drop Error", se);
                    DialogService.ShowMessageErr("データの保存でエラーが発生しました。", AppStatus.AppName);
                }
            }
        }

        #endregion
        #region IDragSource
        public void StartDrag(IDragInfo dragInfo)
        {
            // Dragging uses the library's default handler unchanged; this class decides only, in
            // CanStartDrag, what may start.
            var handler = new DefaultDragHandler();
            handler.StartDrag(dragInfo);
        }

        public bool CanStartDrag(IDragInfo dragInfo)
        {
            // Any player may be dragged, and a box only when it holds a player; anything else may
            // not.
            if (dragInfo.SourceItem is IPlayerData)
            {
                return true;
            }
            if (!(dragInfo.SourceItem is IBoxData boxData))
            {
                return false;
            }
            return boxData.PlayerNo != Consts.PlayerNotSet;
        }

        /// <summary>
        /// Left empty: Drop on the target side saves all changes.
        /// </summary>
        public void Dropped(IDropInfo dropInfo)
        {
        }

        public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
        {
        }

        public void DragCancelled()
        {
        }

        public bool TryCatchOccurredException(System.Exception exception)
        {
            Log.Error("ドラッグアンドドロップ中にエラー");
            Log.ErrorExt(exception);
            // Returns true after logging, so the library treats the exception as handled.
            return true;
        }
        #endregion // IDragSource
        #endregion
        #region Property

        /// <summary>
        /// 選手情報変更値とエラー情報
        /// </summary>
        public ObservableCollection<IPlayerData> PlayerDatas
        {
            get { return playerData; }
            // The setter is private. The list is replaced whole on each reload, and SetProperty
            // raises the change so bindings pick up the new collection.
            private set { SetProperty(ref playerData, value); }
        }

        private IPlayerData selectPlayerData;
        public IPlayerData SelectPlayerData
        {
            get { return selectPlayerData; }
            set { SetProperty(ref selectPlayerData, value); }
        }
        private int selectidx;

        public int SelectIdx
        {
            get { return selectidx; }
            set { SetProperty(ref selectidx, value); }
        }

        /// <summary>
        /// ボックス情報変更値
        /// </summary>
        private ObservableCollection<IBoxData> boxData = new ObservableCollection<IBoxData>();
        public ObservableCollection<IBoxData> BoxDatas
        {
            get { return boxData; }
            // Replaced whole by Initialize, by the detail dialog's OK path and by relocation;
            // other paths edit the slots in place.
            private set { SetProperty(ref boxData, value); }
        }

        private IBoxData selectBoxData;
        public IBoxData SelectBoxData
        {
            get { return selectBoxData; }
            set { SetProperty(ref selectBoxData, value); }
        }

        private ObservableCollection<IPlayerLank> playerLanks = new ObservableCollection<IPlayerLank>();
        /// <summary>
        /// 級一覧
        /// </summary>
        public ObservableCollection<IPlayerLank> PlayerLanks
        {
            get { return playerLanks; }
            private set { SetProperty(ref playerLanks, value); }
        }

        private string title;
        public string Title { get { return title; } set { SetProperty(ref title, value); } }

        /// <summary>
        /// Computed on each read from settings; this class raises no change notice for it.
        /// </summary>
        public bool IsClassVisible { get => BaseSetting.UseClass == UseClassStatus.Use; }

        /// <summary>
        /// IsReadOnly and IsEnabled are opposites, both read from the game-start state on each
        /// access. IsReadOnly gates every action and drop in this class.
        /// </summary>
        public bool IsReadOnly { get => AppStatus.GameStart == Consts.GameStart; }
        public bool IsEnabled { get => AppStatus.GameStart != Consts.GameStart; }

        private bool playoffFilter;
        /// <summary>
        /// プレーオフ対象者CSV出力　選択状態
        /// </summary>
        public bool PlayoffFilter
        {
            get => playoffFilter;
            set
            {
                // The value is written through to the sync object on every set, even when it did
                // not change.
                SetProperty(ref playoffFilter, value);
                PlayerDataSync.CsvOutputPlayoffSelect = value;
            }
        }

        private bool playoffVisibility;
        public bool PlayoffVisibility
        {
            get { return playoffVisibility; }
            set { SetProperty(ref playoffVisibility, value); }
        }

        #endregion
        #region dragdrop property
        /// <summary>
        /// Set to this instance by the injection constructor; the parameterless constructor leaves
        /// it null.
        /// </summary>
        public IDropTarget DropHandler { get; set; }
        #endregion

        /// <summary>
        /// ボックス自動配置時
        /// 選択された選手番号
        /// </summary>
        private List<int> selectPlayers;

        /// <summary>
        /// 自動配置の種類
        /// </summary>
        private AutoPositionType autoPositionType;
    }
}
