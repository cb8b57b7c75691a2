/*
 * Shows finished matches in a grid and lets the desk correct their scores or reset a result.
 * Initialize sets the title, game format and table heading, then starts GetGameResult, which loads
 * box, player and result data on a worker thread and replaces GameResult. GameTorikeshiCommand is
 * handed to GameResultMethod.GetGameResult as a delegate argument. Score edits go through
 * ExecutePointLostFocusCommand and ExecuteDgRowEditEnding, and both act on SelectGameResult, so a
 * row must be selected first. A reset, or a score edit that changes the winner, goes ahead only
 * when GameResultMethod.TorikeshiCheck returns true for the match's next win and lose games.
 */
using Prism.Navigation.Regions;

namespace TMApp.ViewModels;

/// <summary>
/// 試合結果終了View ViewModel
/// </summary>
[RegionMemberLifetime(KeepAlive = false)]
public class UcResultEndViewModel : BindableBase
{
    /// <summary>
    /// Gets or sets ApplicationStatusデータ
    /// </summary>
    [Dependency]
    public IAppStatus AppStatus { get; set; }

    /// <summary>
    /// Gets or sets BaseSettingデータ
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
    /// Gets or sets ゲーム方式と得点
    /// </summary>
    [Dependency]
    public GameInfoGameFormat GameInfoGameFormat { get; set; }

    /// <summary>
    /// Gets or sets 大会情報データ
    /// </summary>
    [Dependency]
    public TournamentInfo TournamentInfo { get; set; }

    /// <summary>
    /// Dialogサービスデータ
    /// </summary>
    [Dependency]
    public IDialogService DialogService { get; set; }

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
    /// Replaced as a whole by GetGameResult through the private setter, so bindings are notified.
    /// GameTorikeshiCommand later removes single rows from it.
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
    /// Set to GameResult.Count after every load and after every reset.
    /// </summary>
    private int endGameCount;

    /// <summary>
    /// 試合終了数
    /// </summary>
    public int EndGameCount
    {
        get => endGameCount;
        set => SetProperty(ref endGameCount, value);
    }

    /// <summary>
    /// 初期化メソッド
    /// </summary>
    [InjectionMethod]
    public void Initialize()
    {
        Title = AppStatus?.AppName;

        // When no GameInfoGameFormat was injected, the tournament's format whose GameType equals
        // BaseSetting.GameFormat is used. First throws InvalidOperationException if no entry
        // matches.
        if (GameInfoGameFormat == null)
        {
            // 画面遷移遷移引数なしの場合
            GameInfoGameFormat = TournamentInfo?.GameInfo.GameFormat.First(x => x.GameType == BaseSetting.GameFormat);
        }

        // Not awaited. The load goes on in the background while Initialize continues, so the grid
        // shows the empty starting collection until it finishes.
        _ = GetGameResult();
        TablePrefix = BaseSetting?.TablePrefix;
        ClassVisibility = BaseSetting.UseClass == UseClassStatus.Use;
    }

    /// <summary>
    /// 試合結果情報\u3000取得
    /// </summary>
    private async Task GetGameResult()
    {
        try
        {
            // Shows the wait cursor. The finally block clears it whether the load succeeds or
            // throws.
            Consts.CursorsWait(true);

            // The database reads run on the thread pool, and ConfigureAwait(true) resumes the
            // method on the UI context. GameResult and EndGameCount are assigned inside the
            // worker, so their change notifications come from that thread.
            await Task.Run(() =>
            {
                var boxData = BoxDataMethod.SelectAllData2List();
                var playerData = PlayerDataMethod.SelectAllData2List();
                // GetGameType.End selects finished matches. GameTorikeshiCommand is the only
                // delegate supplied, and every other optional slot is null.
                GameResult = GameResultMethod.GetGameResult(GetGameType.End, boxData, playerData, null, null, null, null, GameTorikeshiCommand, null, null, null);
                EndGameCount = GameResult.Count;
            }).ConfigureAwait(true);
        }
        catch (SQLiteException e)
        {
            // Only SQLite failures are logged and reported to the user.
            Consts.CursorsWait(false);
            Log.Error(e);
            DialogService.ShowMessageErr(Resources.ResultEnd_E001, AppStatus.AppName);
        }
        finally
        {
            Consts.CursorsWait(false);
        }
    }

    /// <summary>
    /// 取消ボタン\u3000コマンド
    /// </summary>
    private void GameTorikeshiCommand()
    {
        Log.Info("GameTorikeshiCommand Start.");
        try
        {
            // The first side's BoxData carries the next win and lose game numbers used by the
            // check and the next box numbers used by TorikeshiUpdate.
            var nextData = SelectGameResult.GameResultDtls[0].BoxData;
            // If TorikeshiCheck refuses, nothing is changed and the user is told the next match
            // has already started.
            if (GameResultMethod.TorikeshiCheck(SelectGameResult.Kumi, nextData.NextWinGameNo, nextData.NextLoseGameNo))
            {
                var ret = DialogService.ShowMessageQuestion(Resources.ResultEnd_Q001, AppStatus.AppName);
                if (ret.Result != ButtonResult.OK)
                {
                    return;
                }
                // 結果情報の得点クリア
                for (int i = 0; i < 2; ++i)
                {
                    // Both sides (index 0 and 1) have their point cleared and their box result set
                    // back to NotStart.
                    var result = SelectGameResult.GameResultDtls[i];
                    result.Point = null;

                    // A losing side that is not a free space has its loss taken back before the
                    // result is reset. For example, LoseCount 1 becomes 0, WinFlag becomes Win,
                    // and the player is saved.
                    if (result.BoxData.Result == Result.Lose && result.BoxData.FreeSpace == FreeSpace.NotFreeSpace)
                    {
                        var playerData = result.PlayerData;
                        playerData.LoseCount--;
                        playerData.WinFlag = WinFlagType.Win;
                        PlayerDataMethod.SaveValue(playerData);
                    }

                    // This must come after the Lose test above, which reads the old result.
                    result.BoxData.Result = Result.NotStart;
                }

                // 棄権勝ちか不戦勝の場合は、開始状態は未開始にする。
                if (SelectGameResult.GameResultDtls[0].BoxData.FreeSpaceOrKiken
                    || (SelectGameResult.GameResultDtls[1].BoxData.FreeSpaceOrKiken))
                {
                    // If either side's box is FreeSpaceOrKiken, the match returns to NotStart.
                    // Otherwise it goes back into play with a new start time, stored as text from
                    // DateTime.Now.
                    SelectGameResult.Status = GameStatus.NotStart;
                }
                else
                {
                    SelectGameResult.Status = GameStatus.GameStart;
                    SelectGameResult.StartDateTime = DateTime.Now.ToString();
                }
                // Saves in this order: the result, both boxes, and then TorikeshiUpdate for the
                // next win and lose boxes.
                GameResultMethod.SaveValue(SelectGameResult);

                BoxDataMethod.SaveValue(SelectGameResult.GameResultDtls[0].BoxData);
                BoxDataMethod.SaveValue(SelectGameResult.GameResultDtls[1].BoxData);

                BoxDataMethod.TorikeshiUpdate(SelectGameResult.Kumi, nextData.NextWinBoxNo, nextData.NextLoseBoxNo);

                Log.Debug($"取り消しOK（組：{SelectGameResult.Kumi}\u3000試合番号：{SelectGameResult.GameNo}）");
                // Removes through the backing field, which is the same collection that GameResult
                // returns.
                gameResult.Remove(SelectGameResult);

                EndGameCount = GameResult.Count;
            }
            else
            {
                DialogService.ShowMessageExclamation("次の試合が開始されているため、取り消しできません。", AppStatus.AppName);
            }
        }
        catch (SQLiteException)
        {
            // Only SQLite errors are handled here. The user sees a message, and the row stays in
            // the list because removal comes after the saves.
            Log.Error("試合結果　取消エラー");
            DialogService.ShowMessageErr("試合結果の取り消しで、異常が発生しました。", AppStatus.AppName);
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
        Log.Debug("試合終了画面　得点入力後コマンド　開始");
        // idx arrives as text from the view. A value that does not parse as an int is ignored.
        if (int.TryParse(idx, out var index))
        {
            GameResultMethod.PointCheck(SelectGameResult, index, true);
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
        Log.Debug("試合終了画面　行更新後コマンド　開始");

        // Nothing is saved while either side or the result itself reports validation errors, or
        // while either point is empty.
        if (selectGameResult.GameResultDtls[0].HasErrors
            || selectGameResult.GameResultDtls[1].HasErrors
            || selectGameResult.HasErrors)
        {
            Log.Debug("エラーがあるため、処理終了");
            return;
        }

        if (selectGameResult.GameResultDtls.Any(x => !x.Point.HasValue))
        {
            Log.Debug("得点未入力のため、処理終了");
            return;
        }

        // chg becomes true when the entered points give the win to the side opposite to side 0's
        // stored BoxData.Result.
        var chg = false;
        var result = selectGameResult.GameResultDtls[0];
        // With classes in use, side 0 wins when its point equals its PlayerLank.Point. For
        // example, with a lank point of 3 and an entered 3, side 0 won, so a stored Lose sets chg.
        if (BaseSetting.UseClass == UseClassStatus.Use)
        {
            if (result.PlayerData.PlayerLank.Point == result.Point)
            {
                chg = result.BoxData.Result == Result.Lose;
            }
            else
            {
                chg = result.BoxData.Result == Result.Win;
            }
        }
        else
        {
            // Without classes, a nonzero WinPoint decides: side 0 wins only by scoring exactly
            // WinPoint. With WinPoint 0, side 0 must score strictly more. For example, 9 against 9
            // counts as side 0 not winning, so a stored Win sets chg.
            if (BaseSetting.WinPoint != 0)
            {
                if (result.Point == BaseSetting.WinPoint)
                {
                    chg = result.BoxData.Result == Result.Lose;
                }
                else
                {
                    chg = result.BoxData.Result == Result.Win;
                }

            }
            else
            {
                if (result.Point > selectGameResult.GameResultDtls[1].Point)
                {
                    chg = result.BoxData.Result == Result.Lose;
                }
                else
                {
                    chg = result.BoxData.Result == Result.Win;
                }
            }
        }

        // A changed winner is saved only if TorikeshiCheck still allows it, and then the list is
        // reloaded. Otherwise both monitoring columns get the error text, a dialog is shown, and
        // nothing is saved.
        if (chg)
        {
            var nextData = SelectGameResult.GameResultDtls[0].BoxData;
            if (GameResultMethod.TorikeshiCheck(SelectGameResult.Kumi, nextData.NextWinGameNo, nextData.NextLoseGameNo))
            {
                GameResultMethod.SaveValue(selectGameResult);
                _ = GetGameResult();
            }
            else
            {
                selectGameResult.Errors.SetErrors("Point1Monitoring", [Resources.ResultEndPointChangeError]);
                selectGameResult.Errors.SetErrors("Point2Monitoring", [Resources.ResultEndPointChangeError]);
                DialogService.ShowMessageErr(Resources.ResultEndPointChangeError);
            }
        }
        else
        {
            // When the winner is unchanged, the scores are saved directly, without the next-game
            // check or a reload.
            GameResultMethod.SaveValue(selectGameResult);
        }
    }

}
