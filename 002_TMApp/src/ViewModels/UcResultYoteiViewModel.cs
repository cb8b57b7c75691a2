/*
 * Loads the matches still to be played and runs the desk actions on the row the grid has selected.
 * Initialize reads the speech settings, table prefix and class setting, then loads rows on a
 * worker thread through GameResultMethod. It passes PrintCommand and GameStartCommand into every
 * row, so row buttons call back here and act on SelectGameResult. Starting a normal match can send
 * a voice announcement over gRPC, then drops the row. A match with a free space or a forfeit ends
 * at once and the whole list is reloaded. The forfeit and referee commands depend on
 * SelectGameResult and CurrentCell, which the grid binding keeps current.
 */
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows.Controls;
using TMApp.Extentions;
using TMApp.Models;
using TMApp.Models.Print;
using TMApp.Properties;
using Unity;

namespace TMApp.ViewModels
{
    /// <summary>
    /// Result ViewModel
    /// </summary>
    [Prism.Navigation.Regions.RegionMemberLifetime(KeepAlive = false)]
    public class UcResultYoteiViewModel : Prism.Mvvm.BindableBase
    {
        #region インスタンス

        /// <summary>
        /// Player ids returned by the last referee dialog; only the first entry is ever read.
        /// </summary>
        IList<int> selectPlayers;
        /// <summary>
        /// Backing field for SpeakOnFlag; the false default is replaced from AppSettings in
        /// Initialize.
        /// </summary>
        bool speakOnFlag = false;
        /// <summary>
        /// AppStatus
        /// </summary>
        [Dependency]
        public IAppStatus AppStatus { get; set; }

        /// <summary>
        /// BaseSetting
        /// </summary>
        [Dependency]
        public IBaseSetting BaseSetting { get; set; }

        /// <summary>
        /// AppSettings
        /// </summary>
        [Dependency]
        public AppSettings AppSettings { get; set; }

        /// <summary>
        /// ILog
        /// </summary>
        [Dependency]
        public log4net.ILog Log { get; set; }

        /// <summary>
        /// GameResultMethod
        /// </summary>
        [Dependency]
        public IGameResultMethod GameResultMethod { get; set; }

        /// <summary>
        /// BoxDataMethod
        /// </summary>
        [Dependency]
        public IBoxDataMethod BoxDataMethod { get; set; }

        /// <summary>
        /// PlayerDataMethod
        /// </summary>
        [Dependency]
        public IPlayerDataMethod PlayerDataMethod { get; set; }

        /// <summary>
        /// DialogService
        /// </summary>
        [Dependency]
        public Prism.Dialogs.IDialogService DialogService { get; set; }

        /// <summary>
        /// IContainerProvider
        /// </summary>
        [Dependency]
        public IContainerProvider Container { get; set; }

        /// <summary>
        /// ICardPrint
        /// </summary>
        [Dependency]
        public ICardPrint CardPrint { get; set; }

        /// <summary>
        /// ISpeakCtrlSync
        /// </summary>
        [Dependency]
        public SpeakCtrl.Models.ISpeakCtrlSync SpeakCtrlSync { get; set; }

        /// <summary>
        /// Supplies the speech pattern names and the per-pattern voice info, both read from the
        /// local app directory.
        /// </summary>
        [Dependency]
        public SpeakCtrl.Methods.ISpeakCtrlSettingsMethod SpeakCtrlSettingsMethod { get; set; }

        // テーブル名用
        private string _tablePrefix = "TNo";

        #endregion

        #region 初期化

        /// <summary>
        /// 初期化
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            // Assigning through the property also writes the flag back to AppSettings and saves
            // the settings file, so opening this view saves settings once.
            SpeakOnFlag = AppSettings.SpeakInfo.SpeakOnFlag;
            Title = AppStatus?.AppName;
            // Not awaited, so Initialize returns while rows load; GameResult stays null until the
            // worker task assigns it.
            GetGameResult();
            var names = SpeakCtrlSettingsMethod.GetPatternNames(Consts.LocalAppDirPath());
            SpeakPatternNames = new ObservableCollection<string>(names);
            // The setter copies the index back into AppSettings.SpeakInfo, which holds the same
            // value at this point.
            SpeakPatternNamesIndex = AppSettings.SpeakInfo.PatternNamesIndex;

            // If BaseSetting is null, TablePrefix becomes null rather than keeping the default.
            TablePrefix = BaseSetting?.TablePrefix;
            // ClassVisibility is a plain auto-property with no change notification, so bindings
            // only see the value that is present when they read it.
            ClassVisibility = BaseSetting?.UseClass == UseClassStatus.Use;
        }

        /// <summary>
        /// DB　試合クラス取得
        /// </summary>
        async Task GetGameResult()
        {
            /*  処理開始  */
            try
            {
                // The wait cursor is cleared in finally on every path, including the SQLite error
                // path that also clears it early.
                Consts.CursorsWait(true);

                // The database reads run off the UI thread; ConfigureAwait(true) resumes on the
                // captured context, so the error dialog opens on the UI thread.
                await Task.Run(() =>
                {
                    var boxData = BoxDataMethod.SelectAllData2List();
                    var playerData = PlayerDataMethod.SelectAllData2List(false);

                    // GetGameType.Yotei selects the pending matches. The two commands become
                    // per-row actions; the remaining arguments are passed null.
                    GameResult = GameResultMethod.GetGameResult(
                        GetGameType.Yotei,
                        boxData,
                        playerData,
                        PrintCommand,
                        GameStartCommand,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null);
                    /*  試合予定数  */
                    YoteiGameCount = GameResult.Count;
                }).ConfigureAwait(true);
            }
            catch (SQLiteException e)
            {
                /*  エラー出力  */
                Consts.CursorsWait(false);
                // Only SQLiteException is handled here. Other exceptions propagate to the awaiting
                // caller, such as the retry loop in GameStartCommand, and are left on the
                // unobserved task when called from Initialize.
                Log.Error(e);
                DialogService.ShowMessageErr(Resources.ResultYotei_E003, AppStatus.AppName);
                // Before the first load the list would stay null, so an empty one is set instead.
                GameResult ??= new ObservableCollection<IGameResult>();
            }
            finally
            {
                Consts.CursorsWait(false);
            }
        }

        #endregion

        #region 試合フィルター

        /// <summary>
        ///  試合フィルター処理
        /// </summary>
        public static bool GameResultFilter(object obj)
        {
            // Keeps rows whose Status is at or below GameStatus.GameStart in enum order; objects that
            // are not IGameResult are always excluded.
            return obj is IGameResult result ? result.Status <= GameStatus.GameStart : false;
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// The setter ignores SetProperty's result, so every assignment saves AppSettings, even
        /// when the value is unchanged.
        /// </summary>
        public bool SpeakOnFlag
        {
            get => speakOnFlag;
            set
            {
                SetProperty(ref speakOnFlag, value);
                AppSettings.SpeakInfo.SpeakOnFlag = value;
                Consts.SaveAppSettings(Log, AppSettings);
            }
        }

        /// <summary>
        /// テーブル名
        /// </summary>
        public string TablePrefix
        {
            get => _tablePrefix;
            set => SetProperty(ref _tablePrefix, value);
        }

        /// <summary>
        /// Classの表示.FALSE=非表示
        /// </summary>
        public bool ClassVisibility { get; set; }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }
        private string title;

        /// <summary>
        /// スコア検索結果
        /// </summary>
        public ObservableCollection<IGameResult> GameResult
        {
            get { return gameResult; }
            private set
            {
                SetProperty(ref gameResult, value);
            }
        }
        private ObservableCollection<IGameResult> gameResult;

        /// <summary>
        /// 選択されたスコア
        /// </summary>
        public IGameResult SelectGameResult
        {
            get { return selectGameResult; }
            set
            {
                SetProperty(ref selectGameResult, value);
            }
        }
        private IGameResult selectGameResult;

        /// <summary>
        /// 選択されたスコアのセル
        /// </summary>
        public DataGridCellInfo CurrentCell
        {
            get { return currentCell; }
            set
            {
                SetProperty(ref currentCell, value);
            }
        }
        private DataGridCellInfo currentCell;

        /// <summary>
        /// リスト表示数
        /// </summary>
        public int YoteiGameCount
        {
            get { return yoteiGameCount; }
            set { SetProperty(ref yoteiGameCount, value); }
        }
        private int yoteiGameCount;
        
        /// <summary>
        /// Pattern names as listed by SpeakCtrlSettingsMethod; SpeakPatternNamesIndex selects one
        /// of them.
        /// </summary>
        public ObservableCollection<string> SpeakPatternNames
        {
            get => speakPatternNames;
            set => SetProperty(ref speakPatternNames, value);
        }
        private ObservableCollection<string> speakPatternNames;

        /// <summary>
        /// Unlike SpeakOnFlag, this setter only updates AppSettings in memory and does not save the
        /// settings file.
        /// </summary>
        public int SpeakPatternNamesIndex
        {
            get { return speakPatternNamesIndex; }
            set
            {
                AppSettings.SpeakInfo.PatternNamesIndex = value;
                SetProperty(ref speakPatternNamesIndex, value);
            }
        }
        private int speakPatternNamesIndex;

        #endregion

        #region コマンド
        /// <summary>
        /// The speech commands are marked Windows-only, and the attribute carries through to the
        /// methods they call.
        /// </summary>
        [SupportedOSPlatform("windows")]
        Prism.Commands.DelegateCommand speakStandbyCall;
        /// <summary>
        /// 音声告知コール
        /// </summary>
        [SupportedOSPlatform("windows")]
        public Prism.Commands.DelegateCommand SpeakStandbyCall =>
            speakStandbyCall ?? (speakStandbyCall = new Prism.Commands.DelegateCommand(ExecuteSpeakStandbyCall));

        /// <summary>
        /// 音声告知コールコマンド 処理
        /// </summary>
        [SupportedOSPlatform("windows")]
        void ExecuteSpeakStandbyCall()
        {
            // Reads the AppSettings flag, which the SpeakOnFlag property keeps in sync with the
            // checkbox.
            if (!AppSettings.SpeakInfo.SpeakOnFlag) return;

            // Only rows flagged StandbyCall are announced.
            if (!SelectGameResult.StandbyCall) return;

            // Skips the call when either side is a usable, non-forfeited box whose player number
            // is 0.
            if (SelectGameResult.GameResultDtls.Any(p => p.BoxData.FreeSpace == FreeSpace.NotFreeSpace
                && p.BoxData.KikenFlag == KikenFlag.Normal && p.PlayerData.PlayerNo == Consts.PlayerNotSet))
                return;

            // Fire and forget: the command returns at once, and only RpcException is handled
            // inside SpeakStart.
            _ = SpeakStart(SpeakCtrl.Models.SpeakType.StandBy);
        }

        /// <summary>
        /// 音声告知
        /// </summary>
        [SupportedOSPlatform("windows")]
        async Task SpeakStart(SpeakCtrl.Models.SpeakType speakType)
        {
            // The voice info comes from the selected pattern, with the call wording or the start
            // wording chosen by speakType.
            SpeakCtrlRpcService.SpeakItem item;
            var info = SpeakCtrlSettingsMethod.GetVoiceInfo(Consts.LocalAppDirPath(),
                speakPatternNamesIndex,
                speakType == SpeakCtrl.Models.SpeakType.StandBy ? SpeakCtrl.Methods.SpeakWordType.StandBy :
                        SpeakCtrl.Methods.SpeakWordType.GameStart);

            // Protobuf string setters reject null, which is why TableNo falls back to an empty
            // string.
            item = new SpeakCtrlRpcService.SpeakItem()
            {
                SpeakType = (speakType == SpeakCtrl.Models.SpeakType.StandBy) ? 
                SpeakCtrlRpcService.SpeakType.StandBy : SpeakCtrlRpcService.SpeakType.GameStart,
                GameNo = selectGameResult.GameNoDisp,
                Place = SelectGameResult.TableNo ?? "",
                PlaceName = BaseSetting.PlaceName,
                Wording = info.TextFormat,
                VoiceType = (SpeakCtrlRpcService.VoiceType)info.VoiceType,
                VoiceSpeakerIdx = info.VoiceVoxSpeakerIdx,
                VoiceSpeakerStyleIdx = info.VoiceVoxSpeakerStyleIdx,
            };

            // Only start announcements need a place; a call announcement may go out without a
            // table number.
            if (speakType == SpeakCtrl.Models.SpeakType.GameStart)
            {
                if (string.IsNullOrEmpty(item.Place))
                {
                    // The message is formatted with the table prefix so it names the missing field
                    // as the user knows it.
                    DialogService.ShowMessageExclamation(string.Format(Resources.AutoSpeakNullPlaceError, BaseSetting.TablePrefix));
                    return;
                }
            }

            // Empty wording means the chosen pattern has no text for this announcement type.
            if (string.IsNullOrEmpty(item.Wording))
            {
                DialogService.ShowMessageExclamation(Resources.UnplayableSpeakCtrl);
                return;
            }

            // The loop assumes exactly two sides at indexes 0 and 1; a row with fewer details
            // throws ArgumentOutOfRangeException here.
            for (int i = 0; i < 2; i++)
            {
                // The team reading uses the kana home name when present, otherwise the plain home
                // name.
                item.TeamName.Add(
                    SelectGameResult.GameResultDtls[i].PlayerData.HomeNameKana.IsNullOrEmpty() ?
                    SelectGameResult.GameResultDtls[i].PlayerData.HomeName :
                    SelectGameResult.GameResultDtls[i].PlayerData.HomeNameKana);

                // A missing surname reading aborts the whole announcement. For example, if side 1
                // lacks KanaSei, side 0's names are already added but the item is discarded and
                // nothing is sent.
                item.LastName.Add(SelectGameResult.GameResultDtls[i].PlayerData.KanaSei);
                if (item.LastName[i].IsNullOrEmpty())
                {
                    DialogService.ShowMessageErr(Resources.AutoSpeakNullNameError);
                    return;
                }

                // Given-name kana is added as is and may be empty.
                item.FirstName.Add(SelectGameResult.GameResultDtls[i].PlayerData.KanaMei);
            }
            Grpc.Core.Channel channel = null;
            try
            {
                // Each announcement opens a new plaintext channel to the speech service on the
                // local machine at port 55001, awaits AddSpeak and shuts the channel down in finally.
                var response = await new SpeakCtrlRpcService.SpeakCtrlRpc.SpeakCtrlRpcClient(
                    channel = new Grpc.Core.Channel("127.0.0.1", SpeakCtrlRpc.Models.Consts.ServicePortNo,
                    Grpc.Core.ChannelCredentials.Insecure))
                    .AddSpeakAsync(item);

                // ReturnCode is only logged; no value of it changes what happens next.
                Log.Info($"SpeakCtrlRpcService AddSpeak Call rtn : {response.ReturnCode}");
            }
            catch (Grpc.Core.RpcException e)
            {
                // Raised when the service is unreachable or the call fails, and reported without
                // retrying.
                Log.Error(e);
                DialogService.ShowMessageErr(Resources.AutoSpeakError);
            }
            finally
            {
                if (channel != null) { await channel.ShutdownAsync(); }
            }
        }

        /// <summary>
        /// Prints a copy of the selected row made with CopyData(Container); only SQLiteException is
        /// caught, so other failures reach the command's caller.
        /// </summary>
        private void PrintCommand()
        {
            /*  処理開始  */
            try
            {
                Log.Info("印刷ボタン　コマンド実行");
                /*  レポート印刷  */
                CardPrint.CardPrintStart(SelectGameResult.CopyData(Container));
            }
            /*  Sqlite例外  */
            catch (SQLiteException e)
            {
                // The messages differ depending on whether printing is in preview mode.
                if (AppStatus.PrintPreview)
                {
                    Log.Error(Resources.ResultYotei_PreviewError_001);
                    DialogService.ShowMessageErr(Resources.ResultYotei_PreviewError_002);
                }
                else
                {
                    Log.Error(Resources.ResultYotei_PreviewError_003);
                    DialogService.ShowMessageErr(Resources.ResultYotei_PreviewError_004);
                }

                Log.Error(e);
            }
        }
        /// <summary>
        /// 試合開始コマンド　処理
        /// </summary>
        private async void GameStartCommand()
        {
            /*  処理開始  */
            try
            {
                // Dispatched as async void, so exceptions are handled inside; the rethrow at the
                // end is raised on the UI synchronization context rather than returned to a
                // caller.
                Log.Info("試合開始ボタン　コマンド実行");

                // Chooses how the list is refreshed afterwards: reload from the database when
                // true, remove one row locally when false.
                bool reloadResult = false;
                // Normal path: neither side is a free space and neither has forfeited.
                if (!SelectGameResult.GameResultDtls.Any(
                    g => g.BoxData.FreeSpace == FreeSpace.FreeSpace || g.BoxData.KikenFlag == KikenFlag.Kiken))
                {
                    // Voice is attempted only when speaking is switched on.
                    if (AppSettings.SpeakInfo.SpeakOnFlag)
                    {
                        // With no table number the user is asked first. Cancel aborts before any
                        // status change; any other answer starts the match without an
                        // announcement. With a table number, the start announcement is fired
                        // without awaiting.
                        if (SelectGameResult.TableNo.IsNullOrEmpty())
                        {
                            if (DialogService.ShowMessageQuestion(
                                StringExtentions.Format(Resources.AutoSpeakNullPlaceQuestion, new[] { BaseSetting.TablePrefix })).Result
                                == Prism.Dialogs.ButtonResult.Cancel)
                                return;
                        }
                        else
                        {
                            //音声告知
                            _ = SpeakStart(SpeakCtrl.Models.SpeakType.GameStart);
                        }
                    }

                    // The start time is stored as a string in the current culture's format.
                    SelectGameResult.Status = GameStatus.GameStart;
                    SelectGameResult.StartDateTime = DateTime.Now.ToString(CultureInfo.CurrentCulture);
                }
                else
                {
                    // A bye or forfeit ends the match at once. Example: side 0 usable and not
                    // forfeited, side 1 forfeited gives side 0 its rank point (class mode) or 1,
                    // and side 1 gets 0; if both sides are free spaces, both get 0.
                    SelectGameResult.Status = GameStatus.GameEnd;
                    foreach (var g in SelectGameResult.GameResultDtls)
                    {
                        if (g.BoxData.FreeSpace == FreeSpace.NotFreeSpace && g.BoxData.KikenFlag == KikenFlag.Normal)
                            g.Point = BaseSetting.UseClass == UseClassStatus.Use ?
                                g.PlayerData.PlayerLank.Point : 1;
                        else
                            g.Point = 0;
                    }
                    // The ended row is not removed locally; the list is rebuilt instead.
                    reloadResult = true;
                }

                /*  保存  */
                GameResultMethod.SaveValue(SelectGameResult);
                // Retries the reload. cnt runs from 1; the fourth failure (4 > 3) rethrows, so
                // there are at most four attempts. SQLiteException is already handled inside
                // GetGameResult, so only other errors reach this loop.
                if(reloadResult)
                {
                    var cnt = 0;
                    while (true)
                    {
                        try
                        {
                            cnt++;
                            await GetGameResult().ConfigureAwait(true);

                            break;
                        }
                        catch (Exception)
                        {
                            Log.Error($"GetGameResult Error Run Count {cnt}");
                            if (cnt > 3) { throw; }
                        }
                    }
                }
                else
                {
                    // A started match leaves the pending list, so only that row is removed and the
                    // count is updated, without another query.
                    GameResult.Remove(SelectGameResult);
                    YoteiGameCount = GameResult.Count;

                }
            }
            /*  Exception  */
            catch (Exception e)
            {
                // Logs and shows a fixed message, then rethrows, which surfaces as an unhandled
                // exception on the UI thread.
                Log.Error(e);
                var msg = "異常が発生したため、処理できませんでした。";
                Log.Error(msg);
                DialogService.ShowMessageErr(msg, AppStatus.AppName);
                throw;
            }
        }

        /// <summary>
        /// 行更新後コマンド
        /// </summary>
        Prism.Commands.DelegateCommand dgRowEditEnding;
        /// <summary>
        /// 行更新後コマンド
        /// </summary>
        public Prism.Commands.DelegateCommand DgRowEditEnding =>
            dgRowEditEnding ?? (dgRowEditEnding = new Prism.Commands.DelegateCommand(ExecuteDgRowEditEnding));

        /// <summary>
        /// 行更新後コマンド　処理
        /// </summary>
        void ExecuteDgRowEditEnding()
        {
            /*  Windows Validate */
            if (SelectGameResult.GameResultDtls[0].HasErrors ||
                SelectGameResult.GameResultDtls[1].HasErrors ||
                SelectGameResult.HasErrors)
            {
                // A save is skipped while either side or the row itself has validation errors;
                // this assumes two detail rows.
                return;
            }

            // Runs after the grid commits a row edit and saves the selected row as a whole.
            Log.Info("DgRowEditEnding Start.");

            try
            {
                /*  処理開始  */
                Log.Info("行更新後コマンド　実行");
                /*  保存  */
                GameResultMethod.SaveValue(SelectGameResult);
            }
            /*  Sqlite例外  */
            catch (SQLiteException)
            {
                // A failed save is logged and reported; the edit stays in memory unsaved.
                Log.Error("行更新後コマンド　異常発生");
                DialogService.ShowMessageErr("行更新後処理で異常が発生しました。");
            }
        }

        /// <summary>
        /// 棄権コマンド
        /// </summary>
        Prism.Commands.DelegateCommand playerKikenCommand;
        /// <summary>
        /// 棄権コマンド
        /// </summary>
        public Prism.Commands.DelegateCommand PlayerKikenCommand =>
            playerKikenCommand ?? (playerKikenCommand = new Prism.Commands.DelegateCommand(ExecutePlayerKikenCommand));

        /// <summary>
        /// 棄権コマンド処理
        /// </summary>
        void ExecutePlayerKikenCommand()
        {
            /*  処理開始  */
            try
            {
                Log.Info("棄権コマンド　実行");
                // The side is chosen from the focused grid column, so the command needs a cell
                // selected in a player column.
                var idx = 0;
                /*  選択されていない  */
                if (CurrentCell.Column == null) return;

                // DisplayIndex follows the visible column order, so reordering the grid columns
                // changes which side is picked.
                idx = CurrentCell.Column.DisplayIndex;
                /*  列Playerが選択されていない  */
                if (idx != 3 && idx != 5) return;

                // Column 3 maps to side 0 and column 5 to side 1.
                idx = idx == 3 ? 0 : 1;
                /*  対処BOXがフリースペース　or　選手未設定  */
                if (SelectGameResult.GameResultDtls[idx].BoxData.FreeSpace == FreeSpace.FreeSpace) return;
                // A box with no player set cannot be toggled.
                if (SelectGameResult.GameResultDtls[idx].BoxData.PlayerNo == Consts.PlayerNotSet) return;

                var boxData = SelectGameResult.GameResultDtls[idx].BoxData;
                // Toggles the flag: Normal becomes Kiken, and any other value becomes Normal.
                // The grid row itself is not saved here, only the box.
                boxData.KikenFlag = SelectGameResult.GameResultDtls[idx].BoxData.KikenFlag == KikenFlag.Normal ? KikenFlag.Kiken : KikenFlag.Normal;

                /*  BOXデータ保存  */
                BoxDataMethod.SaveValue(boxData);
            }
            /*  Sqlite例外  */
            catch (SQLiteException)
            {
                // The same resource text goes to the log and to the dialog.
                Log.Error(Resources.ResultYotei_E002);
                DialogService.ShowMessageErr(Resources.ResultYotei_E002, AppStatus.AppName);
            }
        }

        /// <summary>
        /// 審判員選択colomboフォーカスコマンド
        /// </summary>
        Prism.Commands.DelegateCommand refreeFocusCommand;
        /// <summary>
        /// 審判員選択colomboフォーカスコマンド
        /// </summary>
        public Prism.Commands.DelegateCommand RefreeFocusCommand =>
            refreeFocusCommand ?? (refreeFocusCommand = new Prism.Commands.DelegateCommand(ExecuteRefreeFocusCommand));

        /// <summary>
        /// 審判員選択colomboフォーカス処理
        /// </summary>
        void ExecuteRefreeFocusCommand()
        {
            // While the referee box has focus, AppStatus.PlayerSelectAction.ActionProc points
            // here, so whatever invokes it opens the referee picker for the selected row.
            AppStatus.PlayerSelectAction.ActionProc = new Action(RefreeSelect);
        }

        /// <summary>
        /// 審判員選択colomboフォーカス解除コマンド
        /// </summary>
        Prism.Commands.DelegateCommand refreeLostFocusCommand;
        /// <summary>
        /// 審判員選フォーカス解除コマンド
        /// </summary>
        public Prism.Commands.DelegateCommand RefreeLostFocusCommand =>
            refreeLostFocusCommand ?? (refreeLostFocusCommand = new Prism.Commands.DelegateCommand(ExecuteRefreeLostFocusCommand));

        /// <summary>
        /// Clears the hook on focus loss so the player-select action no longer targets this row's
        /// referee.
        /// </summary>
        void ExecuteRefreeLostFocusCommand()
        {
            AppStatus.PlayerSelectAction.ActionProc = null;
        }

        /// <summary>
        /// Opens the player picker in single-selection mode and copies the chosen player into the
        /// referee fields.
        /// </summary>
        private void RefreeSelect()
        {
            var clpar = new Prism.Dialogs.DialogParameters
            {
                { "Title", AppStatus.AppName },
                { "SelectMode", Consts.PlayerSelectType.One }

            };
            // ShowDialog is modal, so the callback has already set ret when the next lines read
            // it; a null ret means no result came back.
            Prism.Dialogs.IDialogResult ret = null;
            DialogService.ShowDialog(nameof(Views.Dialogs.UcPlayerSelect), clpar, r => ret = r);

            /*　キャンセル　*/
            if (ret == null || ret.Result != Prism.Dialogs.ButtonResult.OK)
                return;

            // Only the first id is used, matching the single-selection mode.
            selectPlayers = ret.Parameters.GetValue<List<int>>("selectPlayers");
            try
            {
                // An empty list or a failed player lookup lands in the catch and shows E001; the
                // referee fields are left unchanged.
                var pl = PlayerDataMethod.GetPlayerData(selectPlayers[0]);
                // The name is written as surname, space, given name in kanji.
                SelectGameResult.RefereeName = pl.KanjiSei + " " + pl.KanjiMei;
                SelectGameResult.RefereeHomeName = pl.HomeName;
            }
            catch (Exception)
            {
                DialogService.ShowMessageErr(Resources.ResultYotei_E001);
            }
        }


        #endregion
    }
}
