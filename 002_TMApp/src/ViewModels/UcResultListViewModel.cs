/*
 * Loads the finished matches from the database into a bindable list and keeps the finished count,
 * total count and completion rate in step with that list. It also lets the user search for a
 * match, open a detail dialog, change the points or undo a finished match. Initialize runs the
 * load on a worker task and then derives the rate from the two counts. GameTorikeshiCommand always
 * works on SelectGameResult, so the card must be selected before it runs; the method is also
 * handed to GameResultMethod.GetGameResult as a callback. The dialog callback either saves edited
 * points through GameResultUpdate and reloads, or calls GameTorikeshiCommand; isDialogOpen blocks
 * a second dialog until 300 ms after the first one closes.
 */
namespace TMApp.ViewModels;

/// <summary>
/// 試合結果一覧画面ViewModel
/// </summary>
[RegionMemberLifetime(KeepAlive = false)]
public class UcResultListViewModel : BindableBase {
    #region プロパティ

    /// <summary>
    /// 画面名
    /// </summary>
    private string title;

    /// <summary>
    /// アプリ情報
    /// </summary>
    [Dependency]
    public IAppStatus? AppStatus { get; set; }

    /// <summary>
    /// 画面名
    /// </summary>
    public string Title {
        get => title;
        set => SetProperty(ref title, value);
    }

    /// <summary>
    /// 基本設定情報
    /// </summary>
    [Dependency]
    public IBaseSetting? BaseSetting { get; set; }

    /// <summary>
    /// log4net
    /// </summary>
    public ILog? Log { get; set; }

    /// <summary>
    /// 試合結果メソッド
    /// </summary>
    [Dependency]
    public IGameResultMethod? GameResultMethod { get; set; }

    /// <summary>
    /// プレイヤーデータメソッド
    /// </summary>
    [Dependency]
    public IPlayerDataMethod? PlayerDataMethod { get; set; }

    /// <summary>
    /// プレイヤーランクメソッド
    /// </summary>
    [Dependency]
    public IPlayerLankMethod? PlayerLankMethod { get; set; }

    /// <summary>
    /// Tableメソッド
    /// </summary>
    [Dependency]
    public IBoxDataMethod? BoxDataMethod { get; set; }

    /// <summary>
    /// プレイヤーデータ同期
    /// </summary>
    [Dependency]
    public IPlayerDataSync? PlayerDataSync { get; set; }

    /// <summary>
    /// ゲーム形式
    /// </summary>
    [Dependency]
    public GameInfoGameFormat? GameInfoGameFormat { get; set; }

    /// <summary>
    /// トーナメント情報
    /// </summary>
    [Dependency]
    public TournamentInfo? TournamentInfo { get; set; }

    /// <summary>
    /// テーブルプレフィックス
    /// </summary>
    private string _tablePrefix = "TNo";

    /// <summary>
    /// テーブルプレフィックス
    /// </summary>
    public string TablePrefix {
        get => _tablePrefix;
        set => SetProperty(ref _tablePrefix, value);
    }

    /// <summary>
    /// UnityContainer
    /// </summary>
    [Dependency]
    public IContainerProvider? UnityContainer { get; set; }

    /// <summary>
    /// 終了試合プロパティ
    /// </summary>
    private ObservableCollection<IGameResult> gameResult = [];

    /// <summary>
    /// ダイアログサービス
    /// </summary>
    [Dependency]
    public IDialogService? DialogService { get; set; }

    /// <summary>
    /// 終了試合プロパティ
    /// </summary>
    public ObservableCollection<IGameResult> GameResult {
        get => gameResult;
        private set => SetProperty(ref gameResult, value);
    }

    /// <summary>
    /// 選択中の試合結果を保持するプロパティ
    /// </summary>
    private IGameResult? selectGameResult;

    /// <summary>
    /// 選択中の試合結果を保持するプロパティ
    /// </summary>
    public IGameResult? SelectGameResult {
        get => selectGameResult;
        set => SetProperty(ref selectGameResult, value);
    }

    /// <summary>
    /// 実施クラス使用判定プロパティ
    /// </summary>
    private bool isClassVisible;

    /// <summary>
    /// 実施クラス使用判定プロパティ
    /// </summary>
    public bool IsClassVisible {
        get => isClassVisible;
        set => SetProperty(ref isClassVisible, value);
    }

    /// <summary>
    /// 終了試合数
    /// </summary>
    private int endGameCount;

    /// <summary>
    /// 終了試合数
    /// </summary>
    public int EndGameCount {
        get => endGameCount;
        set => SetProperty(ref endGameCount, value);
    }

    /// <summary>
    /// 全試合数
    /// </summary>
    private int gameTotalCount;

    /// <summary>
    /// 全試合数
    /// </summary>
    public int GameTotalCount {
        get => gameTotalCount;
        set => SetProperty(ref gameTotalCount, value);
    }

    /// <summary>
    /// 終了試合率
    /// </summary>
    private double compRate;

    /// <summary>
    /// 終了試合率
    /// プロパティ
    /// </summary>
    public double CompRate {
        get => compRate;
        set => SetProperty(ref compRate, value);
    }

    /// <summary>
    /// 試合No入力値
    /// </summary>
    private string? searchMatchNumber;

    /// <summary>
    /// 試合No入力値
    /// プロパティ
    /// </summary>
    public string? SearchMatchNumber {
        get => searchMatchNumber;
        set => SetProperty(ref searchMatchNumber, value);
    }

    #endregion

    /// <summary>
    /// Parameterless constructor; with it Log stays null unless something sets it, and nearly every
    /// method logs through Log.
    /// </summary>
    public UcResultListViewModel() { }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="log">log4net</param>
    [InjectionConstructor]
    public UcResultListViewModel(ILog log) {
        // The container picks this constructor because of InjectionConstructor; the Dependency
        // properties are filled in afterwards.
        Log = log;
    }

    #region 初期化処理

    /// <summary>
    /// 初期処理
    /// </summary>
    [InjectionMethod]
    public async Task Initialize() {
        // Marked InjectionMethod, so the container calls it after property injection, by which
        // time every Dependency property is set.
        Title = AppStatus.AppName;
        // Keeps an injected format; otherwise takes the first TournamentInfo format whose GameType
        // equals BaseSetting.GameFormat. First throws if none matches, and the result is null when
        // TournamentInfo is null.
        GameInfoGameFormat ??= TournamentInfo?.GameInfo.GameFormat.First(IsSelectedGameFormat);

        // Must finish before the rate is computed, because EndGameCount is only set inside the
        // load.
        await GetGameResult().ConfigureAwait(true);
        GameTotalCount = GameResultMethod.AllGameCount();
        // For example, 12 finished of 48 gives 0.25; a total of 0 gives 0 rather than NaN from
        // 0/0.
        CompRate = GameTotalCount > 0 ? (double)EndGameCount / GameTotalCount : 0;
        TablePrefix = BaseSetting?.TablePrefix;

        // Decides whether the class column is shown.
        IsClassVisible = BaseSetting.UseClass == UseClassStatus.Use;
    }

    /// <summary>
    /// DBから試合結果を取得
    /// → IGameResultへセット
    /// </summary>
    private async Task GetGameResult() {
        Log4netExtentions.MethodStart(Log, nameof(GetGameResult));
        try {
            // Turns the wait cursor on for the whole load; the finally block turns it off on every
            // path.
            Consts.CursorsWait(true);

            // The database reads run on a thread-pool thread, and ConfigureAwait(true) resumes on
            // the calling context once they finish.
            await Task.Run(() => {
                var boxDataList = BoxDataMethod.SelectAllData2List();
                var playerDataList = PlayerDataMethod.SelectAllData2List();
                // GetGameType.End asks for finished matches only, built from the full box and
                // player lists, and GameTorikeshiCommand is passed in as the per-card callback;
                // the whole collection is replaced, not updated in place.
                GameResult = GameResultMethod.GetGameResult(
                GetGameType.End,
                boxDataList,
                playerDataList,
                null, null, null, null,
                GameTorikeshiCommand);
                // EndGameCount always mirrors the size of the list just loaded.
                EndGameCount = GameResult.Count;
            }).ConfigureAwait(true);
        } catch(SQLiteException ex) {
            // Only SQLite errors are caught here: they are logged and shown, and GameResult keeps
            // its earlier contents. Other exceptions propagate to the caller.
            Consts.CursorsWait(false);
            Log.Error(ex);
            DialogService.ShowMessageErr(Resources.ResultEnd_E001, AppStatus.AppName);
        } finally {
            Consts.CursorsWait(false);
        }
        return;
    }

    #endregion

    /// <summary>
    /// 取消ボタン押下
    /// </summary>
    private void GameTorikeshiCommand() {
        Log.Info($"{nameof(GameTorikeshiCommand)} Start.");

        try {
            // The first detail's box holds NextWinGameNo and NextLoseGameNo, and TorikeshiCheck
            // uses them with Kumi to decide whether this match may be undone. This needs a
            // non-null SelectGameResult with at least two details.
            var boxData = SelectGameResult.GameResultDtls[0].BoxData;
            if(GameResultMethod.TorikeshiCheck(
                SelectGameResult.Kumi, boxData.NextWinGameNo, boxData.NextLoseGameNo)) {
                var answer = DialogService.ShowMessageQuestion(Resources.ResultEnd_Q001, AppStatus.AppName);
                // Anything but OK leaves the match untouched.
                if(answer.Result != ButtonResult.OK) return;

                // Each of the two sides loses its point. A side recorded as Lose that is not a
                // free-space slot gets LoseCount lowered by one and WinFlag set back to Win, and
                // that is saved. Both boxes return to NotStart.
                for(int i = 0; i < 2; i++) {
                    var dtl = SelectGameResult.GameResultDtls[i];
                    dtl.Point = null;
                    if(dtl.BoxData.Result == Models.Result.Lose && dtl.BoxData.FreeSpace == FreeSpace.NotFreeSpace) {
                        var playerData = dtl.PlayerData;
                        playerData.LoseCount--;
                        playerData.WinFlag = WinFlagType.Win;
                        PlayerDataMethod.SaveValue(playerData);
                    }
                    dtl.BoxData.Result = Models.Result.NotStart;
                }
                // If either side is free space or kiken the match goes back to NotStart; otherwise
                // it becomes GameStart again with a fresh start time in current-culture format.
                if(SelectGameResult.GameResultDtls[0].BoxData.FreeSpaceOrKiken
                    || SelectGameResult.GameResultDtls[1].BoxData.FreeSpaceOrKiken) {
                    SelectGameResult.Status = GameStatus.NotStart;
                } else {
                    SelectGameResult.Status = GameStatus.GameStart;
                    SelectGameResult.StartDateTime = DateTime.Now.ToString(CultureInfo.CurrentCulture);
                }

                // 結果を保存
                GameResultMethod.SaveValue(SelectGameResult, false);
                // Both boxes are saved after their results were reset to NotStart in the loop
                // above.
                BoxDataMethod.SaveValue(SelectGameResult.GameResultDtls[0].BoxData);
                BoxDataMethod.SaveValue(SelectGameResult.GameResultDtls[1].BoxData);

                // 進行可能マッチを更新
                BoxDataMethod.TorikeshiUpdate(
                    SelectGameResult.Kumi,
                    boxData.NextWinBoxNo,
                    boxData.NextLoseBoxNo
                    );

                // Logged only after every save and TorikeshiUpdate have returned without a SQLite
                // error.
                Log.Debug($"取り消しOK（組：{SelectGameResult.Kumi}　試合番号：{SelectGameResult.GameNo}）");

                // Removes the card and recounts: for example, 12 of 48 becomes 11 of 48, about
                // 0.229.
                GameResult.Remove(SelectGameResult);
                EndGameCount = GameResult.Count;
                CompRate = GameTotalCount > 0 ? (double)EndGameCount / GameTotalCount : 0;
            } else {
                DialogService.ShowMessageExclamation(Resources.NonGameCancel, AppStatus.AppName);
            }
        } catch(SQLiteException) {
            // The exception is not logged; only this fixed message is.
            Log.Error("試合結果　取消エラー");
            DialogService.ShowMessageErr(message: Resources.GameCancelError, title: AppStatus.AppName);
        }
    }

    /// <summary>
    /// 得点入力エリア　貸し出しフォーカスアウトイベント
    /// </summary>
    private DelegateCommand<string>? pointLostFocusCommand;
    /// <summary>
    /// 得点入力エリア　貸し出しフォーカスアウトイベント
    /// プロパティ
    /// </summary>
    public DelegateCommand<string>? PointLostFocusCommand =>
        pointLostFocusCommand ?? (pointLostFocusCommand = new DelegateCommand<string>(ExecutePointLostFocusCommand));

    /// <summary>
    /// 得点入力エリア　貸し出しフォーカスアウトイベント
    /// </summary>
    private void ExecutePointLostFocusCommand(string idx) {
        Log4netExtentions.MethodStart(Log, nameof(ExecutePointLostFocusCommand));
        // The command parameter carries the detail index as text; non-numeric text does nothing.
        // PointCheck is called on the selected result with true as its third argument.
        if(int.TryParse(idx, out var i)) {
            GameResultMethod.PointCheck(SelectGameResult, i, true);
        }
    }

    /// <summary>
    /// カードダブルクリックイベント
    /// </summary>
    private bool isDialogOpen = false;
    /// <summary>
    /// Commands are created lazily on first access and cached.
    /// </summary>
    private DelegateCommand<IGameResult>? cardClickCommand;
    public DelegateCommand<IGameResult>? CardClickCommand =>
        cardClickCommand ?? (cardClickCommand = new(ExecuteCardClickCommand));

    private void ExecuteCardClickCommand(IGameResult? gameResult) {
        Log4netExtentions.MethodStart(Log, nameof(ExecuteCardClickCommand));
        // Stops a second dialog from opening while one is open or is still in its 300 ms close
        // delay.
        if(isDialogOpen) return;
        if(gameResult == null) return;

        // A match with a free-space side has no detail to show, so only a message appears.
        if(gameResult.GameResultDtls[0].BoxData.FreeSpace == FreeSpace.FreeSpace
            || gameResult.GameResultDtls[1].BoxData.FreeSpace == FreeSpace.FreeSpace) {
            DialogService.ShowMessageExclamation(Resources.FreeSpaceNoDetail);
            return;
        } else {
            isDialogOpen = true;
            Log.Info($"ExecuteGameResultDetail via MouseUp Start.");
            try {
                // The dialog edits a deep clone, so the displayed card is untouched unless Update
                // saves the clone and the list is reloaded.
                var copyResult = gameResult.DeepCloneResult();
                var param = new DialogParameters {
                    { nameof(Title), "試合情報詳細画面" },
                    { nameof(TablePrefix), BaseSetting.TablePrefix},
                    { nameof(GameResult), copyResult},
                };
                // Parameters are keyed by property names; the callback reads MethodType only when
                // the result is OK.
                DialogService.ShowDialog(nameof(UcResultCardFormatItemDetail), param, async dgRet => {
                    Log.Info($"Result : {dgRet.Result}");
                    if(dgRet.Result == ButtonResult.OK) {
                        var methodType = dgRet.Parameters.GetValue<GameResultMethodType>("MethodType");
                        Log.Info($"methodType : {methodType}");
                        if(methodType == GameResultMethodType.Update) {
                            // GetGameResult runs only when GameResultUpdate returns true,
                            // replacing the whole list from the database.
                            if(GameResultUpdate(copyResult)) {
                                GetGameResult();
                            }
                        } else {
                            // Any other OK result undoes the match. GameTorikeshiCommand reads
                            // SelectGameResult, not the clicked card, so the two must be the same
                            // card.
                            GameTorikeshiCommand();
                        }
                    }
                    // Keeps the guard up for 300 ms after the dialog closes, so a click arriving
                    // then does not reopen it.
                    await Task.Delay(300);
                    isDialogOpen = false;
                });
            } catch(Exception ex) {
                Log.Error("試合結果詳細ダイアログの起動に失敗しました。", ex);
            }
        }
    }

    /// <summary>
    /// 試合検索ボタンイベント
    /// </summary>
    private DelegateCommand? searchMatchCommand;
    public DelegateCommand? SearchMatchCommand =>
        searchMatchCommand ?? (searchMatchCommand = new(ExecuteSearchMatchCommand));

    private void ExecuteSearchMatchCommand() {
        Log4netExtentions.MethodStart(Log, nameof(ExecuteSearchMatchCommand));

        // Blank or whitespace input does nothing.
        if(string.IsNullOrWhiteSpace(SearchMatchNumber)) return;

        // Compares the text of GameNoDisp exactly, so the input "05" does not find match 5.
        var result = GameResult.FirstOrDefault(x => x.GameNoDisp.ToString() == SearchMatchNumber);

        if(result != null) {
            // The selection is set first so that an undo chosen in the dialog acts on this card.
            SelectGameResult = result;      // 選択している行を強調(枠線)
            ExecuteCardClickCommand(SelectGameResult);  // 対象の行をクリックしたものとして擬似的な動きを行う
        } else {
            DialogService.ShowMessageExclamation(Resources.NoSearchMatch);
        }
    }

    /// <summary>
    /// Predicate Initialize uses to pick the current game format.
    /// </summary>
    private bool IsSelectedGameFormat(GameInfoGameFormat x) => x.GameType == BaseSetting.GameFormat;

    /// <summary>
    /// 試合結果をアップデートする
    /// </summary>
    /// <param name="gameResult">試合結果</param>
    /// <returns>true：保存成功　false：保存失敗</returns>
    private bool GameResultUpdate(IGameResult gameResult) {
        Log4netExtentions.MethodStart(Log, nameof(GameResultUpdate));

        // Validation errors on either side or on the result itself stop the save.
        if(gameResult.GameResultDtls[0].HasErrors
            || gameResult.GameResultDtls[1].HasErrors
            || gameResult.HasErrors) {
            Log.Info("エラーがあるため、処理終了");
            return false;
        }

        // Every side needs a point before anything is saved.
        if(gameResult.GameResultDtls.Any(x => !x.Point.HasValue)) {
            Log.Info("得点未入力のため、処理終了");
            return false;
        }

        // 勝敗条件に違反してないかチェック
        bool IsResultInvalid = false;
        // Only side 1 is checked. IsResultInvalid becomes true when the stored result contradicts
        // the new points, meaning the winner would change.
        var dtl1 = gameResult.GameResultDtls[0];
        // With classes in use, side 1 counts as the winner when its point equals its
        // PlayerLank.Point; for example, rank point 5 with Point 5 and result Lose is invalid.
        if(BaseSetting.UseClass == UseClassStatus.Use) {
            IsResultInvalid =
                dtl1.PlayerData.PlayerLank.Point == dtl1.Point
                    ? dtl1.BoxData.Result == Models.Result.Lose
                    : dtl1.BoxData.Result == Models.Result.Win;
        } else {
            // A WinPoint of 0 means there is no target: side 1 wins only when its points are
            // strictly higher, so 2-2 with side 1 marked Win is invalid.
            if(BaseSetting.WinPoint != 0) {
                IsResultInvalid =
                    dtl1.Point == BaseSetting.WinPoint
                        ? dtl1.BoxData.Result == Models.Result.Lose
                        : dtl1.BoxData.Result == Models.Result.Win;
            } else {
                IsResultInvalid =
                    dtl1.Point > gameResult.GameResultDtls[1].Point
                        ? dtl1.BoxData.Result == Models.Result.Lose
                        : dtl1.BoxData.Result == Models.Result.Win;
            }
        }
        if(IsResultInvalid) {
            var boxData = gameResult.GameResultDtls[0].BoxData;
            // A changed winner is saved only when TorikeshiCheck would also allow an undo.
            if(GameResultMethod.TorikeshiCheck(
                        gameResult.Kumi, boxData.NextWinGameNo, boxData.NextLoseGameNo)) {
                // The former loser's loss is taken back, as a cancel does, before the bracket
                // moves on with the new winner.
                foreach(var dtl in gameResult.GameResultDtls.Where(d =>
                            d.BoxData.Result == Models.Result.Lose && d.BoxData.FreeSpace == FreeSpace.NotFreeSpace)) {
                    dtl.PlayerData.LoseCount--;
                    dtl.PlayerData.WinFlag = WinFlagType.Win;
                    PlayerDataMethod.SaveValue(dtl.PlayerData);
                }
                // Saved with false, as the undo does, whereas a points-only change saves with
                // true.
                GameResultMethod.SaveValue(gameResult, false);
            } else {
                // The points are not saved, and false keeps the list from being reloaded.
                DialogService.ShowMessageErr(message: Resources.ResultEndPointChangeError);
                return false;
            }
        } else {
            // Only the points change: the bracket has already moved on with this winner.
            GameResultMethod.SaveValue(gameResult, true);
        }
        // True makes the dialog callback reload the list from the database.
        return true;
    }
}
