/*
 * Stores tournament games in the SQLite table GameResult and moves players through the bracket.
 * InitValue empties the table and inserts one row per game of the configured format. GetGameResult
 * reads rows by status, attaches the caller's box and player data, and wires UI actions onto each
 * record. PointCheck validates or fills in the scores. SaveValue updates a row and, once a game
 * ends, NextBoxSet records the win and loss and writes the players into their next boxes through
 * BoxDataMethod and PlayerDataMethod; GameResultChange is then raised. Initialize must have run
 * before any query, because it sets the inherited log, connection, container and table name.
 */
using System.Collections.ObjectModel;
using System.Text;
using CsvHelper;
using log4net;
using TMApp.Extentions;
using TMApp.Models.Database;
using Unity;

namespace TMApp.Models;

public class GameResultMethod : MethodBase, IGameResultMethod
{
    /// <summary>
    /// DI
    /// </summary>
    [Dependency]
    public IUnityContainer UnityContainer { get; set; }

    /// <summary>
    /// ログ
    /// </summary>
    public ILog Log { get; set; }

    /// <summary>
    /// DbConnection
    /// </summary>
    [Dependency]
    public IDbConnection DbConnection { get; set; }

    /// <summary>
    /// トーナメント情報
    /// </summary>
    [Dependency]
    public TournamentInfo TournamentInfo { get; set; }

    /// <summary>
    /// 基本設定
    /// </summary>
    [Dependency]
    public IBaseSetting BaseSetting { get; set; }

    /// <summary>
    /// ボックスデータ
    /// </summary>
    [Dependency]
    public IBoxDataMethod BoxDataMethod { get; set; }

    /// <summary>
    /// プレイヤーデータ
    /// </summary>
    [Dependency]
    public IPlayerDataMethod PlayerDataMethod { get; set; }

    /// <summary>
    /// 初期化
    /// </summary>
    [InjectionMethod]
    public void Initialize()
    {
        // Unity calls [InjectionMethod] methods after constructor and property injection, so the
        // injected properties are filled by now. They are copied into the inherited fields the
        // base query helpers use. tableName must be set before any method here builds SQL, since
        // every statement is built from it.
        log = Log;
        dbConnection = DbConnection;
        container = UnityContainer;
        tableName = "GameResult";
    }

    /// <summary>
    /// 試合結果変更時イベント
    /// </summary>
    public event EventHandler GameResultChange;
    protected virtual void OnGameResultChange(EventArgs e)
    {
        // With no subscribers the invoke is skipped rather than throwing. SaveValue raises this
        // after each successful update, including the one made by AutoSetReferee.
        GameResultChange?.Invoke(this, e);
    }
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public GameResultMethod() { }
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="log">ログ</param>
    [InjectionConstructor]
    public GameResultMethod(ILog log)
    {
        // Log has no [Dependency] attribute, so it gets its value only through this constructor,
        // which Unity selects through [InjectionConstructor]. The parameterless constructor leaves
        // Log unset.
        Log = log;
    }

    /// <summary>
    /// データベースオープン
    /// </summary>
    public void DatabaseOpen()
    {
        DbOpen();
    }

    /// <summary>
    /// Select(全件)
    /// </summary>
    /// <returns>DataReader</returns>
    public System.Data.SQLite.SQLiteDataReader SelectAllData()
    {
        return SelectAll();
    }

    /// <summary>
    /// 全試合数取得
    /// </summary>
    /// <returns>全試合数</returns>
    public int AllGameCount()
    {
        var sql = "select count(*) as cnt from " + tableName;
        // Counts every row whatever its status; RemainingMatches counts only the unfinished ones.
        // The SQL has no placeholders, so no parameters are passed.
        return SelectCount(sql, null);
    }

    /// <summary>
    /// 試合結果情報を返す
    /// </summary>
    /// <returns>試合結果情報</returns>
    public ObservableCollection<IGameResult> GetGameResult(GetGameType type,
                                            List<IBoxData> boxDatas,
                                            List<IPlayerData> playerDatas,
                                            Action? PrintCommand = null,
                                            Action? GameStartCommand = null,
                                            Action? GameEndCommand = null,
                                            Action? GameStopCommand = null,
                                            Action? GameTorikeshiCommand = null,
                                            Action? AutoSpeakCommand = null,
                                            Action<int>? PlayerKikenCommand = null,
                                            Action? RefreeSelectCommand = null)
    {
        Log4netExtentions.MethodStart(Log, "GetGameResult");
        var sbWhere = new StringBuilder(512);
        // For GetGameType.All this 0 is still bound as @Status, but that SQL has no placeholder,
        // so the value is never used.
        var statusVal = 0;  // 予定
        //SQL編集
        {
            sbWhere.AppendLine($"select * from {tableName}");
            sbWhere.AppendLine("where 1 = 1");
            // The first switch adds the status filter and the second adds the ordering. Yotei and
            // Running sort by ascending display number and End sorts newest first. All gets
            // neither a filter nor an order by, so its rows come in whatever order SQLite returns.
            switch (type)
            {
                case GetGameType.Yotei:
                    // Yotei uses "<=" so that every status up to PrintCard counts as scheduled. It
                    // does not match only PrintCard.
                    sbWhere.AppendLine("  and Status <= @Status");
                    statusVal = (int)GameStatus.PrintCard;
                    break;
                case GetGameType.Running:
                    sbWhere.AppendLine("  and Status == @Status");
                    statusVal = (int)GameStatus.GameStart;
                    break;
                case GetGameType.End:
                    sbWhere.AppendLine("  and Status == @Status");
                    statusVal = (int)GameStatus.GameEnd;
                    break;
                case GetGameType.All:
                    break;
            }
            switch (type)
            {
                case GetGameType.Yotei:
                    sbWhere.AppendLine("order by GameNoDisp");
                    break;
                case GetGameType.Running:
                    sbWhere.AppendLine("order by GameNoDisp");
                    break;
                case GetGameType.End:
                    sbWhere.AppendLine("order by GameNoDisp desc");
                    break;
                case GetGameType.All:
                    break;
            }
        }
        var sqlParam = new System.Data.SQLite.SQLiteParameter[] { new("@Status", statusVal) };
        var result = new ObservableCollection<IGameResult>();
        using (var datas = Select(sbWhere.ToString(), sqlParam))
        {
            while (datas.Read())
            {
                // Each row becomes a container-resolved IGameResult whose GameResultDtls entries 0
                // and 1 are the two sides. The loop below fills side 0 from Box1 and side 1 from
                // Box2.
                var record = datas.DataReaderConverter<IGameResult>(container);
                for (int i = 0; i < 2; i++)
                {
                    // First throws InvalidOperationException when no box matches this group and
                    // box number, and the player lookup below does the same for the player. The
                    // lists passed in must cover every game that is read.
                    var boxData = boxDatas.First(b => b.Kumi == record.Kumi && b.BoxNo == ((i == 0) ? record.Box1 : record.Box2));
                    // An empty box gets a newly resolved player whose PlayerLank is null. Code
                    // that reads PlayerLank.Point for that side therefore has no rank to read.
                    if (boxData.PlayerNo == Consts.PlayerNotSet)
                    {
                        var pl = container.Resolve<IPlayerData>();
                        pl.PlayerLank = null;
                        record.GameResultDtls[i].PlayerData = pl;
                    }
                    else
                    {
                        record.GameResultDtls[i].PlayerData = playerDatas.First(p => p.PlayerNo == boxData.PlayerNo);
                    }
                    record.GameResultDtls[i].BoxData = boxData;
                }
                // WinPoint.Value throws if the setting has no value.
                record.WinPoint = BaseSetting.WinPoint.Value;
                // 得点監視用
                record.Point1Monitoring = record.Box1Point;
                record.Point2Monitoring = record.Box2Point;
                // Only running games are checked at load. With lostFocus false, PointCheck runs
                // just the tie or both-at-class-point check and returns before it fills in any
                // score.
                if (type == GetGameType.Running)
                {
                    PointCheck(record, 0, false);
                }
                // The same delegates are attached to every record, so all games in the returned
                // collection share one set of commands.
                record.PrintAction = PrintCommand;
                record.GameStartAction = GameStartCommand;
                record.GameEndAction = GameEndCommand;
                record.GameStopAction = GameStopCommand;
                record.GameTorikeshiAction = GameTorikeshiCommand;
                record.AutoSpeakAction = AutoSpeakCommand;
                record.PlayerKikenAction = PlayerKikenCommand;
                record.RefreeSelectAction = RefreeSelectCommand;
                result.Add(record);
            }
        }
        return result;
    }

    /// <summary>
    /// 試合結果初期化
    /// </summary>
    /// <param name="baseSetting">基本設定</param>
    /// <returns>登録試合数</returns>
    public int InitValue(IBaseSetting baseSetting)
    {
        Log4netExtentions.MethodStart(Log, "InitValue");
        try
        {
            // The table is emptied before any insert. The returned count covers only the rows
            // inserted by this call.
            TruncateTable();

            var gameType = baseSetting?.GameFormat;

            var group = baseSetting.Groups.Value;
            var yusyoKai = baseSetting.Remaining.Value;

            // FindIndex returns -1 when no format has the configured GameType. Indexing with -1
            // then throws, and the catch logs the exception and rethrows it.
            var gameFormatIndex = TournamentInfo.GameInfo.GameFormat.FindIndex(x => x.GameType == gameType);
            var gameInfos = TournamentInfo.GameInfo.GameFormat[gameFormatIndex];

            // GameNoDispSerNo is never reset per round or group, so display numbers run 1, 2, 3…
            // across all inserted games in insertion order. GetGameResult sorts by this number.
            int GameNoDispSerNo = 0;

            int cnt = 0;

            foreach (var gameInfos_GameMatch in gameInfos.GameMatch)
            {
                // Only rounds whose Winners is at least Remaining are created. With Remaining 4,
                // rounds with Winners 8 or 4 are inserted and a round with Winners 2 is skipped.
                if (gameInfos_GameMatch.Winners >= yusyoKai)
                {
                    // 番を優先設定の場合
                    if (baseSetting.GameMatchOrder == GameMatchOrderPriority.GameNumber)
                    {
                        // In GameNumber order, the group loop runs inside each game number. With 2 groups
                        // and games 1 and 2, the display order is 1-1, 2-1, 1-2, 2-2.
                        foreach (var gameInfos_GameNumber in gameInfos_GameMatch.GameNumber)
                        {
                            for (int k = 1; k <= group; k++)
                            {
                                GameNoDispSerNo++;
                                InsertInitData(k, GameNoDispSerNo, gameInfos_GameNumber, gameInfos_GameMatch);
                                cnt++;
                            }
                        }
                    }
                    else
                    {
                        // In the other order, the game loop runs inside each group. With 2 groups
                        // and games 1 and 2, rows are inserted as group 1 game 1, group 1 game 2,
                        // group 2 game 1, group 2 game 2.
                        for (int k = 1; k <= group; k++)
                        {
                            foreach (var gameInfos_GameNumber in gameInfos_GameMatch.GameNumber)
                            {
                                GameNoDispSerNo++;
                                InsertInitData(k, GameNoDispSerNo, gameInfos_GameNumber, gameInfos_GameMatch);
                                cnt++;
                            }
                        }
                    }
                }
            }
            return cnt;
        }
        catch (Exception ex)
        {
            Log.Error(ex.Message);
            throw;
        }
    }

    /// <summary>
    /// データ挿入
    /// </summary>
    /// <param name="group">組</param>
    /// <param name="GameNoDispSerNo">表示用試合番号</param>
    /// <param name="gameInfo_GameNumber">試合</param>
    /// <param name="gameInfo_GameMatch">回戦</param>
    private void InsertInitData(int group, int GameNoDispSerNo, GameInfoGameNumber gameInfo_GameNumber,
                                    GameInfoGameMatch gameInfo_GameMatch)
    {
        Log4netExtentions.MethodStart(Log, "InsertInitData");
        var insertRec = "insert into " + tableName + @"
                            (Kumi,
                             GameNo,
                             GameNoDisp,
                             Bracket,
                             Box1,
                             Box2,
                             Status,
                             StandbyCall)
                         values(
                            @Kumi,
                            @GameNo,
                            @GameNoDisp,
                            @Bracket,
                            @Box1,
                            @Box2,
                            @Status,
                            @StandbyCall
                         )
                        ";
        // New games start at NotStart, which the Yotei query counts as scheduled.
        var status = (int)GameStatus.NotStart;
        // A new game is not standby-called; a variable, since a literal 0 would bind the DbType overload.
        var standbyCall = 0;
        var sqlParams = new System.Data.SQLite.SQLiteParameter[]
        {
            new("@Kumi", group),
            new("@GameNo", gameInfo_GameNumber.Num),
            new("@GameNoDisp", GameNoDispSerNo),
            new("@Bracket", gameInfo_GameMatch.Games),
            new("@Box1", gameInfo_GameNumber.Box1.BoxNum),
            new("@Box2", gameInfo_GameNumber.Box2.BoxNum),
            new("@Status", status),
            new("@StandbyCall", standbyCall)
        };
        // GameNo keeps the format's own number, so the same GameNo appears once in each group.
        // SaveValue and TorikeshiCheck therefore identify a game by Kumi and GameNo together.
        ExecQuery(insertRec, sqlParams);
    }

    /// <summary>
    /// 試合結果設定
    /// </summary>
    /// <param name="gameResult">試合結果</param>
    /// <param name="teiseiFlag">訂正フラグ</param>
    public void SaveValue(IGameResult gameResult, bool teiseiFlag = false)
    {
        Log4netExtentions.MethodStart(Log, "SaveValue");
        var sb = new StringBuilder(512);
        sb.AppendLine($"update {tableName}");
        sb.AppendLine("  set RefereeName = @RefereeName, ");
        sb.AppendLine("      RefereeHomeName = @RefereeHomeName, ");
        sb.AppendLine("      TableNo = @TableNo, ");
        sb.AppendLine("      Box1 = @Box1, ");
        sb.AppendLine("      Box2 = @Box2, ");
        sb.AppendLine("      Box1Point = @Box1Point, ");
        sb.AppendLine("      Box2Point = @Box2Point, ");
        sb.AppendLine("      StartDateTime = @StartDateTime, ");
        sb.AppendLine("      EndDateTime = @EndDateTime, ");
        sb.AppendLine("      Status = @Status, ");
        sb.AppendLine("      StandbyCall = @StandbyCall ");
        sb.AppendLine("where 1 = 1");
        sb.AppendLine("  and Kumi = @Kumi");
        sb.AppendLine("  and GameNo = @GameNo");
        // Box1 and Box2 are written from the details' current box numbers. StandbyCall is stored
        // as 1 when true and as 0 when false or null.
        var sqlParam = new System.Data.SQLite.SQLiteParameter[]
        {
            new("@RefereeName", gameResult?.RefereeName),
            new("@RefereeHomeName", gameResult?.RefereeHomeName),
            new("@TableNo", gameResult?.TableNo),
            new("@Box1", gameResult?.GameResultDtls[0].BoxData.BoxNo),
            new("@Box2", gameResult?.GameResultDtls[1].BoxData.BoxNo),
            new("@Box1Point", gameResult?.GameResultDtls[0].Point),
            new("@Box2Point", gameResult?.GameResultDtls[1].Point),
            new("@StartDateTime", gameResult?.StartDateTime),
            new("@EndDateTime", gameResult?.EndDateTime),
            new("@Status", gameResult?.Status),
            new("@Kumi", gameResult?.Kumi),
            new("@GameNo", gameResult?.GameNo),
            new("@StandbyCall", gameResult?.StandbyCall == true ? 1 : 0)
        };
        try
        {
            ExecQuery(sb.ToString(), sqlParam);

            // The bracket only moves on when the saved status is GameEnd, and not for a correction
            // (訂正) of a finished match whose bracket has already moved. Saving any other status
            // only updates the row.
            if (gameResult.Status == GameStatus.GameEnd && !teiseiFlag)
            {
                // 勝敗記録及び次試合ボックス設定
                NextBoxSet(gameResult);
            }

            // The event is raised only after the update, and any bracket move, succeeded. On an
            // exception it is skipped and the error is logged and rethrown.
            OnGameResultChange(EventArgs.Empty);
        }
        catch (Exception ex)
        {
            Log.Error(ex);
            throw;
        }
    }

    /// <summary>
    /// 次試合ボックス設定
    /// </summary>
    /// <param name="gameResult">試合結果</param>
    /// <param name="teiseiFlag">訂正フラグ</param>
    public void NextBoxSet(IGameResult gameResult, bool teiseiFlag = false)
    {
        Log4netExtentions.MethodStart(Log, "NextBoxSet");
        // A null result returns without touching any box or player.
        if (gameResult == null)
        {
            return;
        }

        IGameResultDtl? winPlayer = null;
        IGameResultDtl? losePlayer = null;

        // 試合結果詳細
        var gameResultDtls = gameResult.GameResultDtls;

        // 不戦勝 or 棄権
        if (gameResultDtls.Any(g => g.BoxData.FreeSpaceOrKiken))
        {
            // When any side is a free space or a withdrawal, the points are ignored. If only side
            // 0 is free, side 1 wins. If both are free, side 0 is taken as winner, but its box is
            // then recorded as lost below, so no player advances.
            if (gameResultDtls[0].BoxData.FreeSpaceOrKiken)
            {
                // 片方が不戦勝 or 棄権の場合
                if (gameResultDtls[1].BoxData.FreeSpaceOrKiken == false)
                {
                    // 1側が不戦勝or棄権で2側が不戦勝 or 棄権でない場合、1側を敗者
                    winPlayer = gameResultDtls[1];
                    losePlayer = gameResultDtls[0];
                }
                else
                {
                    // 1側が不戦勝or棄権で2側も不戦勝 or 棄権の場合、1側を勝者
                    winPlayer = gameResultDtls[0];
                    losePlayer = gameResultDtls[1];
                }
            }
            else
            {
                // Side 0 is not free here, so side 1 must be, and side 0 wins.
                winPlayer = gameResultDtls[0];
                losePlayer = gameResultDtls[1];
            }
        }
        else
        {
            if (BaseSetting.UseClass == UseClassStatus.Use)
            {
                // With classes, the side that reached its rank's point total wins. Otherwise
                // side 2 wins, even if neither side reached it.
                if (gameResultDtls[0].PlayerData.PlayerLank.Point == gameResultDtls[0].Point)
                {
                    winPlayer = gameResultDtls[0];
                    losePlayer = gameResultDtls[1];
                }
                else
                {
                    winPlayer = gameResultDtls[1];
                    losePlayer = gameResultDtls[0];
                }
            }
            else
            {
                // classなしの場合、得点の高い方が勝ち
                if (gameResultDtls[0].Point > gameResultDtls[1].Point)
                {
                    winPlayer = gameResultDtls[0];
                    losePlayer = gameResultDtls[1];
                }
                else
                {
                    // A tie, or a null on either side, also lands here, so equal points make side
                    // 2 the winner; PointCheck reports ties as errors before saving.
                    winPlayer = gameResultDtls[1];
                    losePlayer = gameResultDtls[0];
                }
            }
        }

        // 設定対象のボックス
        var setWinBox = container.Resolve<IBoxData>();
        var setLoseBox = container.Resolve<IBoxData>();

        try
        {
            // 勝ち側設定
            setWinBox = winPlayer.BoxData.CopyData(container);
            // A free or withdrawn box can never be recorded as a win. This is also how a game
            // where both sides are free ends.
            if (setWinBox.FreeSpaceOrKiken)
            {
                // 敗け確定
                setWinBox.Result = Result.Lose;
                if (setWinBox.KikenFlag == KikenFlag.Kiken)
                {
                    // 棄権フラグが１の時（プレイヤへのFS）は棄権記録を行う
                    winPlayer.PlayerData.WinFlag = WinFlagType.Lose;
                    // A withdrawn player's LoseCount rises by one, and by one more when a loser
                    // box exists. For example, it goes from 0 to 2 with a consolation box and from
                    // 0 to 1 without one.
                    winPlayer.PlayerData.LoseCount++;
                    if (setWinBox.NextLoseBoxNo != Consts.NextBoxNothing)
                    {
                        winPlayer.PlayerData.LoseCount++;
                    }
                    // A box without a player carries a placeholder PlayerData, which is never
                    // saved.
                    if (winPlayer.PlayerData.PlayerNo != Consts.PlayerNotSet)
                    {
                        PlayerDataMethod.SaveValue(winPlayer.PlayerData);
                    }
                }
            }
            else
            {
                // 勝ち確定
                setWinBox.Result = Result.Win;
            }
            // The first save records the result in the current box. The copy is then moved to
            // NextWinBoxNo with its result reset, and the second save writes the advancing side
            // into the next box. Changing BoxNo before the first save would record the result in
            // the next box instead.
            BoxDataMethod.SaveValue(setWinBox);
            setWinBox.Result = Result.NotStart;
            setWinBox.BoxNo = setWinBox.NextWinBoxNo;
            // A free or withdrawn winner moves on as an empty free-space box. The next game's
            // opponent then wins by the free-space rule above.
            if (setWinBox.FreeSpaceOrKiken)
            {
                setWinBox.PlayerNo = Consts.PlayerNotSet;
                setWinBox.FreeSpace = FreeSpace.FreeSpace;
            }
            BoxDataMethod.SaveValue(setWinBox);

            // 負け側設定
            setLoseBox = losePlayer.BoxData.CopyData(container);
            // As on the winning side, the loss is saved in the current box before the copy is
            // moved.
            setLoseBox.Result = Result.Lose;
            BoxDataMethod.SaveValue(setLoseBox);
            // LoseCount counts losses. A player losing a second game goes from 1 to 2, and the
            // check below turns their consolation box into free space.
            losePlayer.PlayerData.LoseCount += 1;
            if (setLoseBox.NextLoseBoxNo != Consts.NextBoxNothing)
            {
                // 敗者復活なし以外の場合
                setLoseBox.Result = Result.NotStart;
                // With a consolation bracket, the loser is carried into NextLoseBoxNo as not
                // started.
                setLoseBox.BoxNo = setLoseBox.NextLoseBoxNo;
                if (losePlayer.PlayerData.LoseCount >= 2)
                {
                    setLoseBox.FreeSpace = FreeSpace.FreeSpace;
                }
                // 次対戦が不戦勝 or 棄権の場合
                if (setLoseBox.FreeSpaceOrKiken)
                {
                    setLoseBox.PlayerNo = Consts.PlayerNotSet;
                    setLoseBox.FreeSpace = FreeSpace.FreeSpace;
                    // LoseCount is forced to 2 so the player counts as eliminated, both here and
                    // in the check below.
                    losePlayer.PlayerData.LoseCount = 2;
                    losePlayer.PlayerData.WinFlag = WinFlagType.Lose;
                }
                BoxDataMethod.SaveValue(setLoseBox);
            }
            else
            {
                // 敗者復活なしの場合
                losePlayer.PlayerData.WinFlag = WinFlagType.Lose;
            }
            if (losePlayer.PlayerData.PlayerNo != Consts.PlayerNotSet)
            {
                PlayerDataMethod.SaveValue(losePlayer.PlayerData);
            }

            // 負けていない側の敗者復活ボックス次対戦が不戦勝の場合、空けしろを追加
            if (winPlayer.PlayerData.LoseCount == 0 && losePlayer.PlayerData.LoseCount == 2)
            {
                // The new box carries only the group, the winner's NextLoseBoxNo and the
                // free-space flag. It is written through BoxDataMethod like the other boxes.
                IBoxData freeSpaceBox = container.Resolve<IBoxData>();
                freeSpaceBox.Kumi = setWinBox.Kumi;
                freeSpaceBox.BoxNo = setWinBox.NextLoseBoxNo;
                freeSpaceBox.FreeSpace = FreeSpace.FreeSpace;
                BoxDataMethod.SaveValue(freeSpaceBox);
            }
        }
        catch (Exception)
        {
            // Any failure is logged with a fixed message, without the exception details, and
            // rethrown. Box and player saves made before the failure are separate calls.
            Log.Error("異常が発生したため、処理できません。");
            throw;

        }
    }

    /// <summary>
    /// 得点チェック
    /// </summary>
    /// <param name="gameResult">試合結果</param>
    /// <param name="idx">入力された側のインデックス</param>
    /// <param name="lostFocus">フォーカスが離れたイベントの場合はtrue</param>
    public void PointCheck(IGameResult gameResult, int idx, bool lostFocus = true)
    {
        Log4netExtentions.MethodStart(Log, "PointCheck");
        if (gameResult == null)
        {
            return;
        }

        // The two scores are copied into a local pair; null means a side has no score entered yet.
        int?[] inputPoint = { 0, 0 };

        var msgList = new List<string>();

        // 得点配列に登録
        for (int i = 0; i < 2; i++)
        {
            inputPoint[i] = gameResult.GameResultDtls[i].Point;
        }

        if (BaseSetting.UseClass == UseClassStatus.NotUse)
        {
            // With both scores entered and equal, and no free side, both monitoring properties get
            // the error and the check ends. For example, 5 and 5 is reported.
            if (inputPoint[0] != null && inputPoint[1] != null)
            {
                // 得点が同じ
                if (inputPoint[0] == inputPoint[1])
                {
                    // 不戦勝あり、キャンセルありの場合は除く
                    if (!gameResult.GameResultDtls.Any(x => x.BoxData.FreeSpaceOrKiken))
                    {
                        msgList.Add("得点が同じです。");
                        gameResult.Errors.SetErrors(nameof(gameResult.Point1Monitoring), msgList);
                        gameResult.Errors.SetErrors(nameof(gameResult.Point2Monitoring), msgList);
                        Log.Error("得点が同じです。");
                        Log.Info("PointCheck OK.");
                        return;
                    }
                }
            }
            // The load-time call from GetGameResult stops here.
            if (!lostFocus)
            {
                return;
            }

            // When a win point is set and either score is entered, the side opposite idx is given
            // the win point unless idx itself holds it. With a win point of 10, side 0 entering 7
            // sets side 1 to 10; entering 10 leaves side 1 unchanged.
            if (BaseSetting.WinPoint != 0 &&
                (inputPoint[0] != null || inputPoint[1] != null))
            {
                if (inputPoint[idx] != BaseSetting.WinPoint)
                {
                    var winPoint = BaseSetting.WinPoint.Value;
                    if (idx == 0)
                    {
                        gameResult.GameResultDtls[1].Point = winPoint;
                        gameResult.Point2Monitoring = winPoint;
                    }
                    else
                    {
                        gameResult.GameResultDtls[0].Point = winPoint;
                        gameResult.Point1Monitoring = winPoint;
                    }
                }
            }
            else
            {
                // The errors are cleared only on this path, that is, when the win point is 0 or
                // both scores are empty.
                gameResult.Errors.ClearErrors("Point1Monitoring");
                gameResult.Errors.ClearErrors("Point2Monitoring");
                Log.Info("エラークリア");
            }
        }
        else
        {
            // 不戦勝あり、キャンセルありの場合は除く
            if (!gameResult.GameResultDtls.Any(x => x.BoxData.FreeSpaceOrKiken))
            {
                // Both sides sitting exactly at their rank's point total is reported as an error,
                // since both would then have reached their target.
                if (gameResult.GameResultDtls[0].PlayerData.PlayerLank.Point == inputPoint[0] &&
                    gameResult.GameResultDtls[1].PlayerData.PlayerLank.Point == inputPoint[1])
                {
                    msgList.Add("両選手ともクラスポイントになっています。");
                    gameResult.Errors.SetErrors(nameof(gameResult.Point1Monitoring), msgList);
                    gameResult.Errors.SetErrors(nameof(gameResult.Point2Monitoring), msgList);
                    Log.Error("両選手ともクラスポイントになっています。");
                    Log.Info("PointCheck OK.");
                    return;
                }
            }
            if (!lostFocus)
            {
                return;
            }
            // If the entered side is below its own rank point, the other side is set to its rank
            // point. For example, side 0 with rank point 5 entering 3 sets side 1 to side 1's rank
            // point.
            if (inputPoint[idx] != null && gameResult.GameResultDtls[idx].PlayerData.PlayerLank.Point > inputPoint[idx])
            {
                if (idx == 0)
                {
                    var inputPoint2 = gameResult.GameResultDtls[1].PlayerData.PlayerLank.Point;
                    gameResult.GameResultDtls[1].Point = inputPoint2;
                    gameResult.Point2Monitoring = inputPoint2;
                }
                else
                {
                    var inputPoint1 = gameResult.GameResultDtls[0].PlayerData.PlayerLank.Point;
                    gameResult.GameResultDtls[0].Point = inputPoint1;
                    gameResult.Point1Monitoring = inputPoint1;
                }
            }
        }
        Log.Info("PointCheck OK.");
    }

    /// <summary>
    /// 取消試合チェック
    /// </summary>
    /// <param name="kumi">組</param>
    /// <param name="gameNo1">試合番号１</param>
    /// <param name="gameNo2">試合番号２</param>
    /// <returns>結果「true」OK「false」NG</returns>
    public bool TorikeshiCheck(int kumi, int gameNo1, int gameNo2)
    {
        Log4netExtentions.MethodStart(Log, "TorikeshiCheck");
        try
        {
            var sbWhere = new StringBuilder(256);
            sbWhere.AppendLine("select count(*) as cnt");
            sbWhere.AppendLine($"from {tableName}");
            sbWhere.AppendLine("where 1 = 1");
            // The result is true only when neither game is at GameStart or any later status. If
            // one of the two has started, the count is 1 and the result is false. Passing the same
            // number twice checks that one game.
            sbWhere.AppendLine("  and Status >= @Status");
            sbWhere.AppendLine("  and Kumi = @Kumi");
            sbWhere.AppendLine("  and GameNo in(@GameNo1, @GameNo2)");
            var sqlParam = new System.Data.SQLite.SQLiteParameter[]
            {
                new("@Status", GameStatus.GameStart),
                new("@Kumi", kumi),
                new("@GameNo1", gameNo1),
                new("@GameNo2", gameNo2),
            };
            var executeCount = SelectCount(sbWhere.ToString(), sqlParam);
            return executeCount < 1;
        }
        catch (System.Data.SQLite.SQLiteException ex)
        {
            // An SQLite error gives false instead of an exception, so callers treat a failed query
            // like a game that has already started.
            Log.Error(ex);
            return false;
        }

    }

    /// <summary>
    /// 審判自動入力設定
    /// </summary>
    public void AutoSetReferee(IGameResult gameResult, ObservableCollection<IGameResult> gameResults)
    {
        Log4netExtentions.MethodStart(Log, "AutoSetReferee");
        if (gameResult == null)
        {
            return;
        }
        // 対象選手判定（ボックスデータの勝敗フラグで判定）
        int idx = -1;
        // Each side's box is re-read from the database, and the loop stops at the first one
        // recorded as Lose. If neither is Lose, idx ends at 1 and side 2 is used.
        foreach (var gameResultDtl in gameResult.GameResultDtls)
        {
            idx++;
            var boxData = BoxDataMethod.SelectValue(gameResultDtl.BoxData.Kumi, gameResultDtl.BoxData.BoxNo);
            if (boxData.Result == Result.Lose)
            {
                break;
            }
        }
        int losePlayerNo = gameResult.GameResultDtls[idx].BoxData.PlayerNo;
        // The first game in collection order is picked that has two real players, does not include
        // the loser, and has no table, referee or referee home set. The order of gameResults
        // therefore decides which game gets the referee.
        IGameResult? targetGameResult = gameResults.FirstOrDefault(x => x.GameResultDtls[0].BoxData.FreeSpaceOrKiken == false &&
                                                                        x.GameResultDtls[1].BoxData.FreeSpaceOrKiken == false &&
                                                                        x.GameResultDtls[0].BoxData.PlayerNo != losePlayerNo &&
                                                                        x.GameResultDtls[1].BoxData.PlayerNo != losePlayerNo &&
                                                                        string.IsNullOrEmpty(x.TableNo) &&
                                                                        string.IsNullOrEmpty(x.RefereeName) &&
                                                                        string.IsNullOrEmpty(x.RefereeHomeName));
        if (targetGameResult != null)
        {
            var gameResultDtl = gameResult.GameResultDtls[idx];
            // The loser becomes that game's referee, and the finished game's table number is
            // copied over. SaveValue writes the change and raises GameResultChange.
            targetGameResult.RefereeName = gameResultDtl.PlayerNameKanji;
            targetGameResult.RefereeHomeName = gameResultDtl.PlayerData.HomeName;
            targetGameResult.TableNo = gameResult.TableNo;
            SaveValue(targetGameResult);
        }
    }

    /// <summary>
    /// 残試合数を返す
    /// </summary>
    /// <returns>残試合数</returns>
    public int RemainingMatches()
    {
        Log4netExtentions.MethodStart(Log, "RemainingMatches");
        try
        {
            var sbWhere = new StringBuilder(256);
            sbWhere.AppendLine("select count(*) as cnt");
            sbWhere.AppendLine($"from {tableName}");
            sbWhere.AppendLine("where 1 = 1");
            // Counts games whose status compares below GameEnd, relying on the enum's order as the
            // Yotei filter does.
            sbWhere.AppendLine("  and Status < @Status");
            var sqlParam = new System.Data.SQLite.SQLiteParameter[]
            {
                new("@Status", GameStatus.GameEnd)
            };
            return SelectCount(sbWhere.ToString(), sqlParam);
        }
        catch (Exception ex)
        {
            log.Error(ex);
            throw;
        }
    }
}
