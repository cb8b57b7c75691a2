/*
 * Reads and writes the BoxInfo table, which holds one row per box for each group (Kumi), and
 * builds grid rows for the bracket rounds. InitValue lays out the boxes from the bracket
 * definition in TournamentInfo.GameInfo. It picks the format named by BaseSetting.GameFormat and
 * stops each side of the bracket according to Remaining. InsertInitData writes each row with its
 * next-win and next-lose links. The select methods join PlayerData and PlayerLank to attach names
 * and class. GetW1BoxData turns those joined rows into numbered IBoxData items for a DataGrid.
 * SaveValue and TorikeshiUpdate change existing rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using TMApp.Extentions;
using Unity;

namespace TMApp.Models
{
    /// <summary>
    /// DBテーブルにマップするクラス
    /// 
    /// </summary>
    public class BoxDataMethod : MethodBase, IBoxDataMethod
    {
        /// <summary>
        /// Unity fills these properties after construction. Initialize then copies the container,
        /// logger and connection into the inherited fields.
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer { get; set; } = default!;
        [Dependency]
        public log4net.ILog Log { get; set; } = default!;
        [Dependency]
        public TMApp.Models.Database.IDbConnection DbConnection { get; set; } = default!;
        [Dependency]
        public IBaseSetting BaseSetting { get; set; } = default!;
        /// <summary>
        /// Holds the bracket definitions (formats, rounds, games, box numbers). InitValue and the
        /// grid selects look them up by BaseSetting.GameFormat.
        /// </summary>
        [Dependency]
        public TournamentInfo TournamentInfo { get; set; } = default!;

        /// <summary>
        /// 相互参照する場合にResolveだとインスタンスが二つ作成されてしまう
        /// Injection属性とDependency属性を使用する
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            log = Log;
            dbConnection = DbConnection;
            // All queries in this class use this table name, concatenated into the SQL text.
            tableName = "BoxInfo";
            container = UnityContainer;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BoxDataMethod()
        {
        }

        /// <summary>
        /// データーベースを開く
        /// </summary>
        public void DatabaseOpen()
        {
            DbOpen();
        }

        /// <summary>
        /// 組+ボックス番号を指定して１件SELECT
        /// </summary>
        /// <param name="kumi"></param>
        /// <param name="boxNo"></param>
        /// <returns></returns>
        public IBoxData SelectValue(int kumi, int boxNo)
        {
            // ---- select新メソッド
            var query = new StringBuilder(512);
            query.AppendLine($"select * from {tableName}");
            query.AppendLine("where 1 = 1");
            query.AppendLine("  and Kumi = @Kumi");
            query.AppendLine("  and BoxNo = @BoxNo");

            SQLiteParameter[] sqlParams = {
                new SQLiteParameter("@Kumi", kumi),
                new SQLiteParameter("@BoxNo", boxNo)
            };
            // Resolved up front so that a missing box yields a blank IBoxData from the container
            // rather than null. GetBoxData, by contrast, returns null.
            IBoxData boxData = container.Resolve<IBoxData>();

            using var reader = Select(query.ToString(), sqlParams);
            // If several rows match, the last one read wins.
            while (reader.Read())
            {
                boxData = reader.DataReaderConverter<IBoxData>(container);
            }
            return boxData;
        }

        /// <summary>
        /// Returns an open reader. The caller owns it and must dispose it.
        /// </summary>
        public SQLiteDataReader SelectAllData()
        {
            return SelectAll();
        }

        /// <summary>
        /// Reads every row into a new list. There is no ordering clause, so order is whatever
        /// SQLite returns, and an empty table gives an empty list.
        /// </summary>
        public List<IBoxData> SelectAllData2List()
        {
            List<IBoxData> boxDatas = new();

            using var reader = SelectAll();
            while (reader.Read())
            {
                var boxData = reader.DataReaderConverter<IBoxData>(container);
                boxDatas.Add(boxData);
            }
            return boxDatas;
        }


        /// <summary>
        /// BoxInfo初期化
        /// GameManage.gameFormatとGameInfo.GameFormat.GameTypeでGameInfoを参照し、
        /// 配列から、BoxNoを出して登録する
        /// それと同時に、ゲームに関する番号も設定する。
        /// </summary>
        public int InitValue()
        {
            try
            {
                // Counts the rows inserted. This count is the return value.
                int initDataCount = 0;
                // ---- BoxInfo全レコード消去
                TruncateTable();

                // ---- 指定したゲームフォーマットフラグに応じたデータを取得
                string gameFormat = this.BaseSetting.GameFormat;
                // .Value throws InvalidOperationException when Groups or Remaining is unset. The
                // catch below logs that and rethrows it.
                int groups = this.BaseSetting.Groups.Value;
                int remaining = this.BaseSetting.Remaining.Value;
                int boxNo = 0;

                // FindIndex returns -1 when no format matches, and the indexer on the next line
                // then throws ArgumentOutOfRangeException.
                int gameFormatIndex = this.TournamentInfo.GameInfo.GameFormat.FindIndex(x => x.GameType == gameFormat);
                var gameInfoGameFormat = this.TournamentInfo.GameInfo.GameFormat[gameFormatIndex];


                // One flag per bracket side, keyed by the first letter of the round name (W or L).
                // A flag turns true once a round with fewer winners than Remaining is reached. A
                // round name starting with any other letter throws KeyNotFoundException.
                Dictionary<string, bool> settingsRemaining = new() { { "W", false }, { "L", false } };
                for (int groupCnt = 1; groupCnt <= groups; groupCnt++)
                {
                    // The running counter and both side flags restart for each group, so every
                    // Kumi gets the same layout.
                    boxNo = 0;
                    settingsRemaining["W"] = false;
                    settingsRemaining["L"] = false;
                    foreach (var g in gameInfoGameFormat.GameMatch)
                    {
                        // W1,W＊,L1,L＊でRemainingを見る
                        if (!settingsRemaining[g.Games.Substring(0, 1)])
                        {
                            if (g.Winners < remaining)
                            {
                                settingsRemaining[g.Games.Substring(0, 1)] = true;
                            }

                            foreach (var gn in g.GameNumber)
                            {
                                // 2BOX分
                                for (int j = 0; j < 2; j++)
                                {
                                    boxNo++;
                                    InsertInitData(groupCnt, boxNo, gn, j);
                                    initDataCount++;
                                }
                            }
                        }
                    }
                    // パラメータからRemaining = 1 (２試合のみ)の場合対応
                    if (remaining == 1)
                    {
                        // With Remaining 1, one extra row follows the bracket rows, numbered by
                        // the running counter and without next links. Example: three games
                        // inserted leave boxNo at 6, so the extra row is BoxNo 7.
                        boxNo++;
                        InsertInitData(groupCnt, boxNo);
                        initDataCount++;
                    }
                }
                return initDataCount;
            }
            catch (Exception exp)
            {
                // Only the message is logged before the exception is rethrown to SetBaseSettings.
                log.Error(exp.Message);
                throw;
            }
        }

        /// <summary>
        /// With only kumi and boxNo (idx -1), the boxNo argument is stored and the null game gives
        /// Consts.NextBoxNothing for all four links. Otherwise idx 0 or 1 takes the box number of
        /// Box1 or Box2 from the game.
        /// </summary>
        private void InsertInitData(int kumi, int boxNo, GameInfoGameNumber gameInfo_GameNumber = null, int idx = -1)
        {
            //---- BoxInfo登録
            var query = "insert into " + tableName + @"
                         values(
                            @Kumi,
                            @BoxNo,
                            @PlayerNo,
                            @Result,
                            @FreeSpace,
                            @KikenFlag,
                            @NextWinBoxNo,
                            @NextLoseBoxNo,
                            @NextWinGameNo,
                            @NextLoseGameNo
                        )";
            // 試合の結果
            int result = (int)Result.NotStart;
            // フリースペース設定
            int freeSpace = (int)FreeSpace.NotFreeSpace;
            // 棄権フラグ
            int kikenFlag = (int)KikenFlag.Normal;
            // 該当選手なし
            int playerNo = Consts.PlayerNotSet;

            // The insert names no columns, so these ten values must match BoxInfo's column order
            // exactly.
            SQLiteParameter[] sqlParams = {
                new SQLiteParameter("@Kumi", kumi),
                new SQLiteParameter("@BoxNo", (idx == -1 ? boxNo : (idx == 0 ? gameInfo_GameNumber.Box1.BoxNum : gameInfo_GameNumber.Box2.BoxNum))),
                new SQLiteParameter("@PlayerNo", playerNo),
                new SQLiteParameter("@Result", result),
                new SQLiteParameter("@FreeSpace", freeSpace),
                new SQLiteParameter("@KikenFlag", kikenFlag),
                new SQLiteParameter("@NextWinBoxNo", gameInfo_GameNumber == null ? Consts.NextBoxNothing : gameInfo_GameNumber.NextWinBox),
                new SQLiteParameter("@NextLoseBoxNo", gameInfo_GameNumber == null ? Consts.NextBoxNothing : gameInfo_GameNumber.NextLoseBox),
                new SQLiteParameter("@NextWinGameNo", gameInfo_GameNumber == null ? Consts.NextBoxNothing : gameInfo_GameNumber.NextWinGameNo),
                new SQLiteParameter("@NextLoseGameNo", gameInfo_GameNumber == null ? Consts.NextBoxNothing : gameInfo_GameNumber.NextLoseGameNo)
            };
            ExecQuery(query, sqlParams);
        }

        /// <summary>
        /// The same lookup as SelectValue, but this one returns null when no row matches.
        /// </summary>
        public IBoxData GetBoxData(int kumi, int boxNo)
        {
            IBoxData boxData = null;
            var query = new StringBuilder(512);
            query.AppendLine($"select * from {tableName}");
            query.AppendLine("where 1=1");
            query.AppendLine("and Kumi = @kumi");
            query.AppendLine("and BoxNo = @BoxNo");

            SQLiteParameter[] sqlParams = { 
                new SQLiteParameter("@kumi", kumi),
                new SQLiteParameter("@BoxNo", boxNo)
            };

            using var reader = Select(query.ToString(), sqlParams);
            while (reader.Read())
            {
                boxData = reader.DataReaderConverter<IBoxData>(container);
            }
            return boxData;
            
        }

        /// <summary>
        /// DataGrid(W1)に表示するデータを作成してReturnする
        /// </summary>
        /// <returns></returns>
        public List<IW1BoxData> GetW1BoxDataSelect()
        {
            try
            {
                // First throws InvalidOperationException if the format or a W1 round is missing.
                // The catch logs that and rethrows it.
                var gameInfoGame = this.TournamentInfo.GameInfo.GameFormat.First(t => t.GameType == this.BaseSetting.GameFormat).GameMatch.First(g => g.Games == "W1");
                // Stored in the W1GameInfoGameMatch property as a side effect of every call.
                W1GameInfoGameMatch = gameInfoGame;
                // 開始行決定用
                int tableMaxRowNum = gameInfoGame.GameNumber.Max(x => x.Box2.BoxNum);

                // ---- SELECT
                var query = new StringBuilder(512);
                query.AppendLine("select box.Kumi, box.BoxNo, box.PlayerNo, box.FreeSpace, box.KikenFlag, box.NextWinBoxNo, box.NextLoseBoxNo, box.NextWinGameNo, box.NextLoseGameNo, ");
                query.AppendLine("player.KanjiSei, player.KanjiMei, player.HomeName, player.HomeNameKana,");
                query.AppendLine("lank.ClassName");
                query.AppendLine($"from {tableName} as box");
                // Left joins keep boxes that have no player (PlayerNo 0) or no class. For those
                // boxes the joined columns come back null.
                query.AppendLine("left outer join PlayerData as player");
                query.AppendLine("on box.PlayerNo = player.PlayerNo");
                query.AppendLine("left outer join PlayerLank as lank");
                query.AppendLine("on player.PlayerClass = lank.Id");
                query.AppendLine($"where box.BoxNo <= {tableMaxRowNum}");
                // Ordered by group, then box, so the row order follows the bracket layout within
                // each group.
                query.AppendLine("order by box.Kumi, box.BoxNo");

                var retList = new List<IW1BoxData>();

                using var reader = Select(query.ToString());
                while (reader.Read())
                {
                    var boxData = reader.DataReaderConverter<IW1BoxData>(container);
                    retList.Add(boxData);
                }
                return retList;
            }
            catch (Exception exp)
            {
                log.Error(exp);
                throw;
            }
        }

        public List<IW1BoxData> GetWxBoxDataSelect(string games)
        {
            try
            {
                // Works like GetW1BoxDataSelect for any round name. For an unknown round,
                // FirstOrDefault gives null and the GameNumber access throws
                // NullReferenceException, which is logged and rethrown. Only an upper bound is
                // applied, so boxes of earlier rounds with lower numbers are returned too. Unlike
                // the W1 version, it leaves W1GameInfoGameMatch untouched.
                int tableMaxRowNum = this.TournamentInfo.GameInfo.GameFormat.First(t => t.GameType == this.BaseSetting.GameFormat).GameMatch.FirstOrDefault(g => g.Games == games).GameNumber.Max(x => x.Box2.BoxNum);

                // ---- SELECT
                var query = new StringBuilder(512);
                query.AppendLine("select box.Kumi, box.BoxNo, box.PlayerNo, box.FreeSpace, box.KikenFlag, box.NextWinBoxNo, box.NextLoseBoxNo, box.NextWinGameNo, box.NextLoseGameNo, ");
                query.AppendLine("player.KanjiSei, player.KanjiMei, player.HomeName, player.HomeNameKana,");
                query.AppendLine("lank.ClassName");
                query.AppendLine($"from {tableName} as box");
                query.AppendLine("left outer join PlayerData as player");
                query.AppendLine("on box.PlayerNo = player.PlayerNo");
                query.AppendLine("left outer join PlayerLank as lank");
                query.AppendLine("on player.PlayerClass = lank.Id");
                query.AppendLine($"where box.BoxNo <= {tableMaxRowNum}");
                query.AppendLine("order by box.Kumi, box.BoxNo");

                var retList = new List<IW1BoxData>();

                using var reader = Select(query.ToString());
                while (reader.Read())
                {
                    var boxData = reader.DataReaderConverter<IW1BoxData>(container);
                    retList.Add(boxData);
                }
                return retList;
            }
            catch (Exception exp)
            {
                log.Error(exp);
                throw;
            }
        }

        /// <summary>
        /// Set only by GetW1BoxDataSelect. It keeps its default until that method has run.
        /// </summary>
        public GameInfoGameMatch W1GameInfoGameMatch { get; set; } = default!;

        /// <summary>
        /// var data = new ObservableCollection<IBoxData>(BoxDataMethod.GetW1BoxData());
        /// でDataGridのItemsSourceにして表示する
        /// </summary>
        /// <returns></returns>
        public System.Collections.ObjectModel.ObservableCollection<IBoxData> GetW1BoxData()
        {
            var retList = new System.Collections.ObjectModel.ObservableCollection<IBoxData>();
            try
            {
                var datas = GetW1BoxDataSelect();

                string kanjiMei = null;
                string playerName = null;
                int cnt = 0;
                foreach (var p in datas)
                {
                    cnt++;
                    // The name is the family name, a full-width space, then the given name. A null
                    // given name leaves only the family name. A box with no player gives null +
                    // "", which is an empty string.
                    kanjiMei = p.KanjiMei;
                    playerName = p.KanjiSei;
                    playerName += kanjiMei != null ? "　" + kanjiMei : "";
                    // Each row is resolved from the container and filled field by field. Result
                    // and ClassPoint are not selected, so they keep their defaults.
                    var boxData = container.Resolve<IBoxData>();
                    boxData.Kumi = p.Kumi;
                    boxData.BoxNo = p.BoxNo;
                    boxData.PlayerNo = p.PlayerNo;
                    boxData.FreeSpace = p.FreeSpace;
                    boxData.KikenFlag = p.KikenFlag;

                    boxData.NextWinBoxNo = p.NextWinBoxNo;
                    boxData.NextLoseBoxNo = p.NextLoseBoxNo;
                    boxData.NextWinGameNo = p.NextWinGameNo;
                    boxData.NextLoseGameNo = p.NextLoseGameNo;
                    boxData.PlayerName = playerName;
                    boxData.PlayerClass = p.ClassName;
                    boxData.HomeName = p.HomeName;
                    boxData.HomeNameKana = p.HomeNameKana;
                    // RowNum runs from 1 to Count across all groups, and MaxRowNum equals Count,
                    // which sets MoveRowNum's valid range. Example: two groups of 8 boxes give
                    // RowNum 1 to 16 and MaxRowNum 16.
                    boxData.RowNum = cnt;
                    boxData.MaxRowNum = datas.Count;
                    retList.Add(boxData);
                }

                return retList;
            }
            catch (Exception exp)
            {
                log.Error(exp);
                throw;
            }
        }

        /// <summary>
        /// BoxInfoの情報を保存する
        /// </summary>
        /// <param name="boxData"></param>
        /// <returns></returns>
        public bool SaveValue(IBoxData boxData)
        {
            try
            {
                // ---- Update新メソッド
                if (boxData == null) return true;
                // A null box returns true above without writing anything. Only the player, free
                // space, withdrawal flag and result change here. The next-box links written by
                // InitValue stay as they are.
                var query = new StringBuilder(512);
                query.AppendLine($"update {tableName}");
                query.AppendLine("set PlayerNo = @PlayerNo, ");
                query.AppendLine("    FreeSpace = @FreeSpace, ");
                query.AppendLine("    KikenFlag = @KikenFlag, ");
                query.AppendLine("    Result = @Result ");
                query.AppendLine("where 1 = 1");
                query.AppendLine("  and Kumi = @Kumi");
                query.AppendLine("  and BoxNo = @BoxNo");

                SQLiteParameter[] sqlParams =
                {
                    new SQLiteParameter("@PlayerNo", boxData.PlayerNo),
                    new SQLiteParameter("@FreeSpace", (int)boxData.FreeSpace),
                    new SQLiteParameter("@KikenFlag", (int)boxData.KikenFlag),
                    new SQLiteParameter("@Result", (int)boxData.Result),
                    new SQLiteParameter("@Kumi", boxData.Kumi),
                    new SQLiteParameter("@BoxNo", boxData.BoxNo)
                };

                // An update that matches no row changes nothing, and the method still returns
                // true.
                ExecQuery(query.ToString(), sqlParams);
            }
            catch (Exception exp)
            {
                log.Error(exp);
                throw;
            }
            return true;
        }

        /// <summary>
        /// 取消選択肢の選手をクリアする
        /// </summary>
        /// <param name="kumi"></param>
        /// <param name="boxNo1"></param>
        /// <param name="boxNo2"></param>
        /// <returns></returns>
        public int TorikeshiUpdate(int kumi, int boxNo1, int boxNo2)
        {
            // Clears the player and free space of both boxes, but only where Result is still
            // NotStart, so boxes with a started or played game are kept. Returns ExecQuery's
            // result.
            StringBuilder query = new StringBuilder(256);
            try
            {
                query.AppendLine($"update {tableName}");
                query.AppendLine("set PlayerNo = @PlayerNo, ");
                query.AppendLine("    FreeSpace = @FreeSpace ");
                query.AppendLine("where 1 = 1");
                query.AppendLine("  and Result = @Result");
                query.AppendLine("  and Kumi = @Kumi");
                query.AppendLine("  and BoxNo in(@BoxNo1, @BoxNo2)");
                SQLiteParameter[] sqlParams = {
                    new SQLiteParameter("@PlayerNo", Consts.PlayerNotSet),
                    new SQLiteParameter("@FreeSpace", FreeSpace.NotFreeSpace),
                    new SQLiteParameter("@Result", Result.NotStart),
                    new SQLiteParameter("@Kumi", kumi),
                    new SQLiteParameter("@BoxNo1", boxNo1),
                    new SQLiteParameter("@BoxNo2", boxNo2)
                };

                return ExecQuery(query.ToString(), sqlParams);
            }
            catch (Exception exp)
            {
                log.Error(exp);
                throw;
            }
        }
    }
}
