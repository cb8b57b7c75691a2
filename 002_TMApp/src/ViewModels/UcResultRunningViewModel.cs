/*
 * Shows matches in progress and lets the desk enter scores, end or stop a match, print its card,
 * pick a referee and send the match call to a local speech service over gRPC. Initialize starts
 * GetGameResult, which loads data on a worker thread and passes PrintCommand, GameEndCommand,
 * GameStopCommand and AutoSpeak to GameResultMethod.GetGameResult as delegates. All of them act on
 * SelectGameResult. Initialize also loads the speech pattern names and restores the chosen pattern
 * and the automatic referee flag. When a match ends with AutoSetReferee on, the Yotei list is
 * loaded and passed with a copy of the ended match to GameResultMethod.AutoSetReferee.
 */
using Prism.Ioc;
using SpeakCtrl.Models;
using SpeakCtrl.Methods;
using SpeakCtrlRpcService;
using TMApp.Models.Print;
using System.Windows.Data;
using System.Windows;
using Grpc.Core;
using System.Runtime.Versioning;

namespace TMApp.ViewModels;

/// <summary>
/// 試合結果進行中View ViewModel
/// </summary>
[RegionMemberLifetime(KeepAlive = false)]
public class UcResultRunningViewModel : BindableBase
{
    /// <summary>
    /// Gets or sets 読み上げ（制御）データ
    /// </summary>
    [Dependency]
    public ISpeakCtrlSync SpeakCtrlSync { get; set; }

    /// <summary>
    /// Gets or sets アプリケーション設定
    /// </summary>
    [Dependency]
    public AppSettings AppSettings { get; set; }

    /// <summary>
    /// Gets or sets アプリケーション状態
    /// </summary>
    [Dependency]
    public IAppStatus AppStatus { get; set; }

    /// <summary>
    /// Gets or sets 基本情報
    /// </summary>
    [Dependency]
    public IBaseSetting BaseSetting { get; set; }

    /// <summary>
    /// Gets or sets ログデータ
    /// </summary>
    [Dependency]
    public ILog Log { get; set; }

    /// <summary>
    /// Gets or sets 試合結果情報メソッドデータ
    /// </summary>
    [Dependency]
    public IGameResultMethod GameResultMethod { get; set; }

    /// <summary>
    /// Gets or sets 箱組情報メソッドデータ
    /// </summary>
    [Dependency]
    public IBoxDataMethod BoxDataMethod { get; set; }

    /// <summary>
    /// Gets or sets 選手情報メソッドデータ
    /// </summary>
    [Dependency]
    public IPlayerDataMethod PlayerDataMethod { get; set; }

    /// <summary>
    /// Dialogサービスデータ
    /// </summary>
    [Dependency]
    public IDialogService DialogService { get; set; }

    [Dependency]
    public IContainerProvider Container { get; set; }

    /// <summary>
    /// 印刷データ
    /// </summary>
    [Dependency]
    public ICardPrint CardPrint { get; set; }

    [Dependency]
    public ISpeakCtrlSettingsMethod SpeakCtrlSettingsMethod { get; set; }

    private string title;

    /// <summary>
    /// 画面タイトル
    /// </summary>
    public string Title
    {
        get => title;
        set => SetProperty(ref title, value);
    }

    /// <summary>
    /// Starts as "TNo" and is replaced in Initialize by BaseSetting.TablePrefix.
    /// </summary>
    private string _tablePrefix = "TNo";

    /// <summary>
    /// グリッドの台番号見出し
    /// </summary>
    public string TablePrefix
    {
        get => _tablePrefix;
        set => SetProperty(ref _tablePrefix, value);
    }

    /// <summary>
    /// Replaced as a whole by GetGameResult. GameEndCommand and GameStopCommand remove single rows
    /// from it.
    /// </summary>
    private ObservableCollection<IGameResult> gameResult = [];

    /// <summary>
    /// 試合結果情報
    /// </summary>
    public ObservableCollection<IGameResult> GameResult
    {
        get => gameResult;
        private set => SetProperty(ref gameResult, value);
    }

    private IGameResult selectGameResult;

    /// <summary>
    /// 選択試合結果情報
    /// </summary>
    public IGameResult SelectGameResult
    {
        get => selectGameResult;
        set => SetProperty(ref selectGameResult, value);
    }

    private DataGridCellInfo currentCell;

    /// <summary>
    /// フォーカスがあるセル情報
    /// </summary>
    public DataGridCellInfo CurrentCell
    {
        get => currentCell;
        set => SetProperty(ref currentCell, value);
    }

    /// <summary>
    /// クラス表示可否
    /// </summary>
    public bool ClassVisibility { get; set; }

    /// <summary>
    /// Every set is copied into AppStatus.AutoSetReferee, so the choice outlives this view.
    /// Initialize reads it back from there.
    /// </summary>
    private bool autoSetReferee;

    public bool AutoSetReferee
    {
        get => autoSetReferee;
        set
        {
            SetProperty(ref autoSetReferee, value);
            AppStatus.AutoSetReferee = value;
        }
    }

    private ObservableCollection<string> speakPatternNames;

    public ObservableCollection<string> SpeakPatternNames
    {
        get => speakPatternNames;
        set => SetProperty(ref speakPatternNames, value);
    }

    /// <summary>
    /// Every set is also stored in AppSettings.SpeakInfo.PatternNamesIndex, and AutoSpeak passes it
    /// to GetVoiceInfo to pick the voice pattern.
    /// </summary>
    private int speakPatternNamesIndex;

    public int SpeakPatternNamesIndex
    {
        get => speakPatternNamesIndex;
        set
        {
            AppSettings.SpeakInfo.PatternNamesIndex = value;
            SetProperty(ref speakPatternNamesIndex, value);
        }
    }
    /// <summary>
    /// 初期化メソッド
    /// </summary>
    [InjectionMethod]
    public void Initialize()
    {
        Title = AppStatus?.AppName;

        // Not awaited. The load continues on a worker thread while the speech settings below are
        // read.
        _ = GetGameResult();

        var filePath = Consts.LocalAppDirPath();
        var patternNames = SpeakCtrlSettingsMethod.GetPatternNames(filePath);

        SpeakPatternNames = new ObservableCollection<string>(patternNames);

        // Set after SpeakPatternNames so the restored index refers to the new list. The setter
        // writes the same value back into AppSettings.
        SpeakPatternNamesIndex = AppSettings.SpeakInfo.PatternNamesIndex;

        TablePrefix = BaseSetting?.TablePrefix;
        ClassVisibility = BaseSetting?.UseClass == UseClassStatus.Use;

        // Read from AppStatus and written back unchanged through the setter.
        AutoSetReferee = AppStatus.AutoSetReferee;
    }

    /// <summary>
    /// 試合結果情報　CollectionViewSource.Filter
    /// </summary>
    /// <param name="sender">イベント発生部品名</param>
    /// <param name="e">イベント引数</param>
    private void CollectionViewSourceFilter(object sender, FilterEventArgs e)
    {
        // Accepts only rows in GameStart. An item that is not an IGameResult leaves e.Accepted as
        // it was.
        var gr = e.Item as IGameResult;
        if (gr != null)
        {
            e.Accepted = gr.Status == GameStatus.GameStart;
        }
    }

    /// <summary>
    /// 試合結果情報\u3000取得
    /// </summary>
    private async Task GetGameResult()
    {
        try
        {
            // Shows the wait cursor. The finally block always clears it.
            Consts.CursorsWait(true);

            await Task.Run(() =>
            {
                var boxData = BoxDataMethod.SelectAllData2List();
                var playerData = PlayerDataMethod.SelectAllData2List();
                // GetGameType.Running. The delegates sit in fixed argument positions with nulls
                // between them, so their order must match GetGameResult's parameter list.
                GameResult = GameResultMethod.GetGameResult(GetGameType.Running, boxData, playerData, PrintCommand, null, GameEndCommand,
                                                            GameStopCommand, null, AutoSpeak, null, null);

            }).ConfigureAwait(true);
        }
        catch (SQLiteException e)
        {
            Consts.CursorsWait(false);

            Log.Error(e);
            DialogService.ShowMessageErr(Resources.ResultRunning_E001, AppStatus.AppName);
        }
        finally
        {
            Consts.CursorsWait(false);
        }
    }

    /// <summary>
    /// 印刷ボタン\u3000コマンド
    /// </summary>
    private void PrintCommand()
    {
        try
        {
            Log.Info("印刷ボタン　コマンド実行");

            // The card is printed from a copy made with CopyData(Container), not from the bound
            // row. Any exception is caught, and AppStatus.PrintPreview decides which message is
            // logged and shown.
            CardPrint.CardPrintStart(SelectGameResult.CopyData(Container));
        }
        catch (Exception)
        {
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
        }
    }

    /// <summary>
    /// 試合結果情報\u3000取得
    /// </summary>
    private async Task<ObservableCollection<IGameResult>> GetGameResultYotei()
    {
        try
        {
            Consts.CursorsWait(true);
            // gameResults is assigned inside the worker and read after the await.
            var gameResults = new ObservableCollection<IGameResult>();

            await Task.Run(() =>
            {
                var boxData = BoxDataMethod.SelectAllData2List();
                var playerData = PlayerDataMethod.SelectAllData2List();
                // Loads the Yotei list with GameEndCommand and GameStopCommand in the same
                // argument positions as GetGameResult.
                gameResults = GameResultMethod.GetGameResult(GetGameType.Yotei, boxData, playerData, null, null, GameEndCommand, GameStopCommand, null, null, null, null);

            }).ConfigureAwait(true);

            return gameResults;
        }
        catch (SQLiteException e)
        {
            Consts.CursorsWait(false);
            Log.Error(e);
            DialogService.ShowMessageErr(Resources.ResultRunning_E001, AppStatus.AppName);

            // On a SQLite error the caller receives null instead of a list.
            return null;
        }
        finally
        {
            Consts.CursorsWait(false);
        }
    }

    /// <summary>
    /// 試合終了ボタン\u3000コマンド
    /// </summary>
    private void GameEndCommand()
    {
        try
        {
            Log.Info("試合終了コマンド　実行");

            // The match is marked GameEnd with the current time as text and saved before the
            // referee step and the removal.
            SelectGameResult.Status = GameStatus.GameEnd;
            SelectGameResult.EndDateTime = DateTime.Now.ToString();
            GameResultMethod.SaveValue(SelectGameResult);

            if (AutoSetReferee)
            {
                // Not awaited. AutoSetRefereeRtn copies SelectGameResult before its first await,
                // so the copy is taken before the row is removed below.
                _ = AutoSetRefereeRtn();
            }

            GameResult.Remove(SelectGameResult);
        }
        catch (SQLiteException ex)
        {
            Log.Error("試合終了コマンド　異常発生");
            Log.Error(ex);
            DialogService.ShowMessageErr("試合終了処理で異常が発生しました。");
        }

    }

    private async Task AutoSetRefereeRtn()
    {
        // The copy is made here, while SelectGameResult still refers to the ended match.
        var result = SelectGameResult.CopyData(Container);
        var yoteiList = await GetGameResultYotei().ConfigureAwait(true);

        GameResultMethod.AutoSetReferee(result, yoteiList);
    }

    /// <summary>
    /// 試合中止ボタン\u3000コマンド
    /// </summary>
    private void GameStopCommand()
    {
        try
        {
            // Asks first. Any answer other than OK leaves the match untouched.
            var ret = DialogService.ShowMessageQuestion(Resources.ResultRunning_Q001, AppStatus.AppName);
            if (ret.Result != ButtonResult.OK)
            {
                return;
            }
            Log.Info("試合中断コマンド　実行");

            // Stopping returns the match to NotStart, clears its start time and both monitoring
            // points, saves it, and drops it from this list.
            SelectGameResult.StartDateTime = null;
            SelectGameResult.Status = GameStatus.NotStart;
            SelectGameResult.Point1Monitoring = null;
            SelectGameResult.Point2Monitoring = null;
            GameResultMethod.SaveValue(SelectGameResult);

            GameResult.Remove(SelectGameResult);
        }
        catch (SQLiteException ex)
        {
            Log.Error("試合中断コマンド　異常発生");
            Log.Error(ex);
            DialogService.ShowMessageErr(Resources.ResultRunning_E002);
        }
    }

    private DelegateCommand<string> pointLostFocusCommand;

    /// <summary>
    /// グリッド内得点TextBox LostFocusイベント処理
    /// </summary>
    public DelegateCommand<string> PointLostFocusCommand => pointLostFocusCommand ??= new DelegateCommand<string>(ExecutePointLostFocusCommand);

    /// <summary>
    /// グリッド内得点TextBox LostFocusイベント\u3000実行
    /// </summary>
    /// <param name="idx">リスト内のインデックス</param>
    void ExecutePointLostFocusCommand(string idx)
    {
        Log.Info("PointLostFocusCommand Start.");
        try
        {
            if (int.TryParse(idx, out var index))
            {
                // SQLite errors raised while checking points are only logged, and no dialog is
                // shown.
                GameResultMethod.PointCheck(SelectGameResult, index, true);
            }
        }
        catch (SQLiteException ex)
        {
            Log.Error(ex);
            Log.Error("得点チェック　異常発生");
        }
    }

    private DelegateCommand dgRowEditEnding;

    /// <summary>
    /// 大会参加者画面行更新イベント処理
    /// </summary>
    public DelegateCommand DgRowEditEnding => dgRowEditEnding ??= new DelegateCommand(ExecuteDgRowEditEnding);

    /// <summary>
    /// 大会参加者画面行更新イベント\u3000実行
    /// </summary>
    void ExecuteDgRowEditEnding()
    {
        Log.Info("行更新後コマンド　実行");
        try
        {
            // Every row edit is saved as entered. On this screen no validation or winner check
            // runs first.
            GameResultMethod.SaveValue(SelectGameResult);
        }
        catch (SQLiteException)
        {
            Log.Error("行更新後コマンド　異常発生");
            DialogService.ShowMessageErr("行更新後処理で異常が発生しました。");
        }
    }

    [SupportedOSPlatform("windows")]
    private void AutoSpeak()
    {
        // Voice settings are read from the local app directory for the chosen pattern index, using
        // SpeakWordType.GameStart.
        var voiceInfo = SpeakCtrlSettingsMethod.GetVoiceInfo(Consts.LocalAppDirPath(), SpeakPatternNamesIndex, SpeakWordType.GameStart);

        var item = new SpeakItem
        {
            SpeakType = SpeakCtrlRpcService.SpeakType.GameStart,
            GameNo = selectGameResult.GameNoDisp,
            Place = SelectGameResult.TableNo ?? "",
            PlaceName = BaseSetting.PlaceName,
            Wording = voiceInfo.TextFormat,
            VoiceType = (SpeakCtrlRpcService.VoiceType)voiceInfo.VoiceType,
            VoiceSpeakerIdx = voiceInfo.VoiceVoxSpeakerIdx,
            VoiceSpeakerStyleIdx = voiceInfo.VoiceVoxSpeakerStyleIdx
        };

        // Stops before collecting names when there is no table number, with the message formatted
        // using the table prefix, or when the chosen pattern has no wording.
        if (string.IsNullOrEmpty(item.Place))
        {
            DialogService.ShowMessageExclamation(Resources.AutoSpeakNullPlaceError.Format(BaseSetting.TablePrefix));
            return;
        }
        if (string.IsNullOrEmpty(item.Wording))
        {
            DialogService.ShowMessageExclamation(Resources.UnplayableSpeakCtrl);
            return;
        }
        // For each side, the team name uses HomeNameKana and falls back to HomeName when it is
        // empty. An empty KanaSei ends the call with an error. For example, if side 1 has no
        // KanaSei, side 0's names are already in item but AddSpeak is never called.
        for (var idx = 0; idx < 2; ++idx)
        {
            item.TeamName.Add([SelectGameResult.GameResultDtls[idx].PlayerData.HomeNameKana.IsNullOrEmpty()
                               ? SelectGameResult.GameResultDtls[idx].PlayerData.HomeName
                               : SelectGameResult.GameResultDtls[idx].PlayerData.HomeNameKana]);
            item.LastName.Add([SelectGameResult.GameResultDtls[idx].PlayerData.KanaSei]);
            if (item.LastName[idx].IsNullOrEmpty())
            {
                DialogService.ShowMessageErr(Resources.AutoSpeakNullNameError);
                return;
            }
            item.FirstName.Add([SelectGameResult.GameResultDtls[idx].PlayerData.KanaMei]);
        }

        Channel channel = null;
        try
        {
            // A new channel to localhost port 55001 is opened on every call and shut down in
            // finally, and AddSpeak blocks this thread until it replies. Only RpcException is caught.
            channel = new Channel("localhost", SpeakCtrlRpc.Models.Consts.ServicePortNo, ChannelCredentials.Insecure);
            var client = new SpeakCtrlRpcService.SpeakCtrlRpc.SpeakCtrlRpcClient(channel);

            var resp = client.AddSpeak(item);
            Log.Info($"SpeakCtrlRpcService AddSpeak Call rtn : {resp.ReturnCode}");
        }
        catch (RpcException ex)
        {
            Log.Error(ex);
            DialogService.ShowMessageErr(Resources.AutoSpeakError);
        }
        finally
        {
            channel?.ShutdownAsync().Wait();
        }

    }
    
    private DelegateCommand refreeFocusCommand;

    /// <summary>
    /// GotFocusイベント処理
    /// </summary>
    public DelegateCommand RefreeFocusCommand => refreeFocusCommand ??= new DelegateCommand(ExecuteRefreeFocusCommand);

    /// <summary>
    /// While the referee cell has focus, RefreeSelect is registered as
    /// AppStatus.PlayerSelectAction.ActionProc. Losing focus clears it, so ActionProc reaches
    /// RefreeSelect only while the cell is focused.
    /// </summary>
    void ExecuteRefreeFocusCommand()
    {
        AppStatus.PlayerSelectAction.ActionProc = RefreeSelect;
    }

    private DelegateCommand refreeLostFocusCommand;

    /// <summary>
    /// LostFocusイベント処理
    /// </summary>
    public DelegateCommand RefreeLostFocusCommand => refreeLostFocusCommand ??= new DelegateCommand(ExecuteRefreeLostFocusCommand);
    void ExecuteRefreeLostFocusCommand()
    {
        AppStatus.PlayerSelectAction.ActionProc = null;
    }

    /// <summary>
    /// Holds the ids from the last accepted selection dialog. Only the first id is used.
    /// </summary>
    List<int> selectPlayers;

    void RefreeSelect()
    {
        DialogParameters d = new()
        {
            { "Title", AppStatus.AppName },
            { "SelectMode", Consts.PlayerSelectType.One }
        };

        IDialogResult ret = null;
        // ShowDialog is modal, so ret is already set by the callback when the check below runs.
        DialogService.ShowDialog("UcPlayerSelect", d, r => ret = r);

        if (ret is not { Result: ButtonResult.OK })
        {
            return;
        }

        selectPlayers = ret.Parameters.GetValue<List<int>>("selectPlayers");
        try
        {
            // The referee name is the kanji surname and given name joined by a space, and the
            // player's home name is stored alongside it.
            var playerData = PlayerDataMethod.GetPlayerData(selectPlayers[0]);
            SelectGameResult.RefereeName = playerData.KanjiSei + " " + playerData.KanjiMei;
            SelectGameResult.RefereeHomeName = playerData.HomeName;

        }
        catch (SQLiteException)
        {
            DialogService.ShowMessageErr(Resources.ResultYotei_E001);
        }
    }
}
