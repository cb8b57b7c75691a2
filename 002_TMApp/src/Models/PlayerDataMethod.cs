/*
 * Reads and writes rows of the PlayerData table and places players into tournament boxes. Unity
 * injects the properties and calls Initialize, after which the inherited helpers (SelectAll,
 * Select, SelectCount, ExecQuery) work on that table. Each read resolves IPlayerData objects from
 * the container, copies group settings from BaseSetting onto them and attaches the matching rank
 * from PlayerLankMethod. CSV export and import go through SelectAllData2List and SaveValue. The
 * two box-placing methods pick empty boxes at random and call UpdatePlayer, which saves the player
 * through SaveValue and the box through BoxDataMethod, so the in-memory objects and the database
 * change in step.
 */
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;
using CsvHelper;
using FileEncodingCheck;
using log4net;
using TMApp.Extentions;
using TMApp.Models.Csv;
using TMApp.Models.Database;
using Unity;

namespace TMApp.Models;

/// <summary>
/// プレイヤーデータクラス
/// </summary>
public class PlayerDataMethod : MethodBase, IPlayerDataMethod
{
    /// <summary>
    /// Containerを取得します
    /// </summary>
    [Dependency]
    public IUnityContainer UnityContainer { get; set; }

    /// <summary>
    /// ログを取得します
    /// </summary>
    [Dependency]
    public ILog Log { get; set; }

    /// <summary>
    /// データベース接続を取得します
    /// </summary>
    [Dependency]
    public IDbConnection DbConnection { get; set; }

    /// <summary>
    /// 基本設定を取得します
    /// </summary>
    [Dependency]
    public IBaseSetting BaseSetting { get; set; }

    /// <summary>
    /// 選手クラスを取得します
    /// </summary>
    [Dependency]
    public IPlayerLankMethod PlayerLankMethod { get; set; }

    /// <summary>
    /// Boxデータ変更のメソッドを取得または設定します
    /// </summary>
    [Dependency]
    public IBoxDataMethod BoxDataMethod { get; set; }

    /// <summary>
    /// Tournament structure, used only by BoxAutoSetHome to find the game format matching
    /// BaseSetting.GameFormat and its "W" box tree.
    /// </summary>
    [Dependency]
    public TournamentInfo TournamentInfo { get; set; }

    /// <summary>
    /// 初期化
    /// </summary>
    [InjectionMethod]
    public void Initialize()
    {
        // Copies the injected services into the base-class fields that every query helper uses; no
        // other method here works until this has run, and Unity runs it after the [Dependency]
        // properties are set.
        this.log = this.Log;
        this.dbConnection = this.DbConnection;
        this.container = this.UnityContainer;
        // Every SQL statement below takes its table name from this field, so changing it redirects
        // all reads and writes.
        this.tableName = "PlayerData";
    }

    /// <summary>
    /// Databaseのオープン
    /// </summary>
    public void DatabaseOpen()
    {
        DbOpen();
    }

    /// <summary>
    /// 全てのデータを検索
    /// </summary>
    /// <returns></returns>
    public SQLiteDataReader SelectAllData()
    {
        return SelectAll();
    }

    /// <summary>
    /// プレイヤーデータを取得
    /// </summary>
    /// <param name="playerNo">プレイヤー番号</param>
    /// <returns>プレイヤー情報</returns>
    public IPlayerData GetPlayerData(int playerNo)
    {
        // Ranks are loaded once, before the query, so the row can be matched to its rank without
        // another database call.
        var lankList = PlayerLankMethod.SelectAllData2List();
        var result = container.Resolve<IPlayerData>();
        var sql = new StringBuilder(512);
        try
        {
            sql.AppendLine($"select * from {tableName}");
            sql.AppendLine("where 1 = 1");
            sql.AppendLine("and PlayerNo = @PlayerNo");
            var parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@PlayerNo", playerNo)
            };

            // No row for the number leaves the loop unentered, so the caller gets the freshly
            // resolved, unfilled object rather than null; if several rows matched, the last one
            // read would win.
            var reader = Select(sql.ToString(), parameters);
            while (reader.Read())
            {
                // The group limits and class switch are set before conversion; DataReaderConverter
                // then fills the same object from the current row, and its return value replaces
                // result.
                result.MaxKumiNumber = BaseSetting.Groups.Value;
                result.MaxKumiOfNumber = BaseSetting?.W1MaxKumiOfNumber ?? 0;
                result.UseClass = BaseSetting.UseClass;
                result = reader.DataReaderConverter(result);
                // The rank is found by comparing each rank ID with the stored PlayerClass; with no
                // match PlayerLank is null.
                result.PlayerLank = lankList.FirstOrDefault(x => x.ID == result.PlayerClass);
            }

            // Exceptions are logged and rethrown, so a normal return never signals failure.
            return result;
        }
        catch (Exception ex)
        {
            this.log.Error(ex);
            throw;
        }
    }

    /// <summary>
    /// 選手情報一覧(List)を検索
    /// </summary>
    /// <param name="playoffSelect">trueの場合は、Playoffの値が0以外のデータを取得</param>
    /// <returns>選手情報一覧</returns>
    public List<IPlayerData> SelectAllData2List(bool playoffSelect = false)
    {
        // Reads every row; the optional playoff filter is applied in memory after each row is
        // converted, not in SQL.
        var reader = SelectAll();
        var result = new List<IPlayerData>();
        var lankList = PlayerLankMethod.SelectAllData2List();
        while (reader.Read())
        {
            var wkPlayerData = container.Resolve<IPlayerData>();
            wkPlayerData.MaxKumiNumber = BaseSetting.Groups.Value;
            wkPlayerData.MaxKumiOfNumber = BaseSetting.W1MaxKumiOfNumber;
            wkPlayerData.UseClass = BaseSetting.UseClass;
            wkPlayerData = reader.DataReaderConverter(wkPlayerData);

            // With playoffSelect, players whose Playoff value is No are left out.
            if (playoffSelect && wkPlayerData.Playoff == PlayoffStatus.No)
            {
                continue;
            }

            var playerClass = wkPlayerData.PlayerClass;
            // The class is copied to a local first, and a null rank list leaves PlayerLank null
            // instead of throwing.
            wkPlayerData.PlayerLank = lankList?.FirstOrDefault(x => x.ID == playerClass);
            result.Add(wkPlayerData);
        }

        return result;
    }

    /// <summary>
    /// 選手情報一覧(ObservableCollection)を検索
    /// </summary>
    /// <returns>選手情報一覧</returns>
    public ObservableCollection<IPlayerData> GetPlayerData()
    {
        // Same per-row steps as SelectAllData2List without the playoff filter, but into an
        // ObservableCollection, and any failure is logged before being rethrown.
        try
        {
            var result = new ObservableCollection<IPlayerData>();
            var lankList = this.PlayerLankMethod.SelectAllData2List();
            var reader = this.SelectAllData();
            while (reader.Read())
            {
                var player = container.Resolve<IPlayerData>();
                player.MaxKumiNumber = this.BaseSetting.Groups.Value;
                player.MaxKumiOfNumber = this.BaseSetting.W1MaxKumiOfNumber;
                player.UseClass = this.BaseSetting.UseClass;
                player = reader.DataReaderConverter(player);
                player.PlayerLank = lankList.FirstOrDefault(x => x.ID == player.PlayerClass);
                result.Add(player);
            }

            return result;
        }
        catch (Exception ex)
        {
            this.log.Error(ex);
            throw;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <returns>0:成功</returns>
    public int InitValue(IBaseSetting baseSetting)
    {
        // Empties the table and resets its sequence; the return is always the normal code, since
        // failures surface only as exceptions from the helpers.
        TruncateTable();
        SequenceClear();
        return (int)ErrRetInfo.RetCodeType.RetInfoIsNormal;
    }

    /// <summary>
    /// 自動割り当て用の仮ホーム名をクリア
    /// </summary>
    /// <returns>true:成功</returns>
    public bool UpdateAutoSetTempHomeNameClear()
    {
        try
        {
            var sql = new StringBuilder(512);
            // Clears every home name that begins with the temporary prefix BoxAutoSetHome assigns,
            // e.g. names of the form prefix_0000 or prefix_0001.
            sql.AppendLine($"update {tableName}");
            sql.AppendLine("set HomeName = ''");
            sql.AppendLine("where 1= 1");
            sql.AppendLine("  and HomeName like @HomeName");
            // The trailing % makes LIKE match the prefix followed by anything, so all numbered
            // temporary names are caught by one statement.
            var parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@HomeName", $"{Consts.TmAppTempHomeName}%")
            };

            ExecQuery(sql.ToString(), parameters);
        }
        catch (Exception ex)
        {
            this.log.Error(ex);
            throw;
        }

        return true;
    }

    /// <summary>
    /// データベースにプレイヤーの内容を登録/更新
    /// </summary>
    /// <param name="playerData">プレイヤー情報</param>
    /// <returns>true:成功/false：失敗</returns>
    public bool SaveValue(IPlayerData playerData)
    {
        // A null player returns false; otherwise the method returns true or throws, so false means
        // only that no player was given.
        if (playerData == null)
        {
            return false;
        }

        try
        {
            var sql = new StringBuilder(512);
            // The player number is an integer written straight into the text; the count decides
            // below between insert and update for that number.
            sql.AppendLine($"select count(*) as cnt from {tableName}");
            sql.AppendLine($"where PlayerNo = {playerData.PlayerNo};");

            var result = SelectCount(sql.ToString());
            sql.Clear();
            // Zero rows means a new player and all thirteen columns are inserted; otherwise the
            // row with the same PlayerNo has every other column overwritten.
            if (result == 0)
            {
                sql.AppendLine($"insert into {tableName}");
                sql.AppendLine("(");
                sql.AppendLine("PlayerNo, HomeName, HomeNameKana, KanjiSei, KanjiMei, ");
                sql.AppendLine("KanaSei, KanaMei, PlayerClass, LoseCount, WinFlag, Playoff, ");
                sql.AppendLine("Kumi, KumiOfNumber");
                sql.AppendLine(")");
                sql.AppendLine("values");
                sql.AppendLine("(");
                sql.AppendLine("@PlayerNo, @HomeName, @HomeNameKana, @KanjiSei, @KanjiMei, ");
                sql.AppendLine("@KanaSei, @KanaMei, @PlayerClass, @LoseCount, @WinFlag, @Playoff, ");
                sql.AppendLine("@Kumi, @KumiOfNumber");
                sql.AppendLine(")");
            }
            else
            {
                sql.AppendLine($"update {tableName}");
                sql.AppendLine("set KanjiSei = @KanjiSei,");
                sql.AppendLine("    KanjiMei = @KanjiMei,");
                sql.AppendLine("    KanaSei = @KanaSei,");
                sql.AppendLine("    KanaMei = @KanaMei,");
                sql.AppendLine("    HomeName = @HomeName,");
                sql.AppendLine("    HomeNameKana = @HomeNameKana,");
                sql.AppendLine("    PlayerClass = @PlayerClass,");
                sql.AppendLine("    Kumi = @Kumi,");
                sql.AppendLine("    KumiOfNumber = @KumiOfNumber,");
                sql.AppendLine("    WinFlag = @WinFlag,");
                sql.AppendLine("    Playoff = @Playoff,");
                sql.AppendLine("    LoseCount = @LoseCount ");
                sql.AppendLine("where 1= 1");
                sql.AppendLine("  and PlayerNo = @PlayerNo");
            }

            // One parameter set serves both statements, because insert and update name the same
            // thirteen columns; WinFlag and Playoff are stored as their integer enum values.
            var parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@PlayerNo", playerData.PlayerNo),
                new SQLiteParameter("@HomeName", playerData.HomeName),
                new SQLiteParameter("@HomeNameKana", playerData.HomeNameKana),
                new SQLiteParameter("@KanjiSei", playerData.KanjiSei),
                new SQLiteParameter("@KanjiMei", playerData.KanjiMei),
                new SQLiteParameter("@KanaSei", playerData.KanaSei),
                new SQLiteParameter("@KanaMei", playerData.KanaMei),
                new SQLiteParameter("@PlayerClass", playerData.PlayerClass),
                new SQLiteParameter("@LoseCount", playerData.LoseCount),
                new SQLiteParameter("@WinFlag", (int)playerData.WinFlag),
                new SQLiteParameter("@Playoff", (int)playerData.Playoff),
                new SQLiteParameter("@Kumi", playerData.Kumi),
                new SQLiteParameter("@KumiOfNumber", playerData.KumiOfNumber)
            };

            ExecQuery(sql.ToString(), parameters);
        }
        catch (Exception ex)
        {
            this.log.Error(ex);
            throw;
        }

        // Reached for both the insert and the update path once ExecQuery returns.
        return true;
    }

    /// <summary>
    /// データベースからプレイヤー情報を削除
    /// </summary>
    /// <param name="playerData">プレイヤー情報</param>
    /// <returns>true:成功/false：失敗</returns>
    public bool DeleteValue(IPlayerData playerData)
    {
        // Deleting nothing counts as success, so a null player returns true.
        if (playerData == null)
        {
            return true;
        }

        try
        {
            var sql = new StringBuilder(512);
            sql.AppendLine($"delete from {tableName}");
            sql.AppendLine("where 1 = 1");
            sql.AppendLine("  and PlayerNo = @PlayerNo");
            var parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@PlayerNo", playerData.PlayerNo)
            };

            this.dbConnection.ExecQuery(sql.ToString(), parameters);
            return true;
        }
        catch (Exception ex)
        {
            this.log.Error(ex);
            throw;
        }
    }

    /// <summary>
    /// プレイヤー情報のCSVファイル出力
    /// </summary>
    /// <param name="filePath">ファイルパス</param>
    /// <returns>true：成功/false：失敗</returns>
    public bool CsvOutput(string filePath, bool playoffSelect)
    {
        try
        {
            // A null path returns false before any data is read.
            if (filePath == null)
            {
                return false;
            }

            var playerDataList = this.SelectAllData2List(playoffSelect);

            // Registering the code-pages provider makes the Shift-JIS encoding available to
            // Encoding.GetEncoding on .NET; registering it again on later calls is allowed.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            // The second argument false overwrites an existing file instead of appending, and the
            // CSV is written in Shift-JIS with the columns laid out by PlayerDataWriteMapper.
            using (var writer = new StreamWriter(filePath, false, Encoding.GetEncoding("shift-jis")))
            using (var csv = new CsvWriter(writer, CultureInfo.CurrentCulture, false))
            {
                // The class map decides the CSV headers and column order; the CsvWriter's third
                // argument false means it does not leave the writer open when disposed.
                csv.Context.RegisterClassMap<PlayerDataWriteMapper>();
                csv.WriteRecords(playerDataList);
                return true;
            }
        }
        catch (Exception ex) when (ex is IOException or SecurityException or UnauthorizedAccessException)
        {
            this.log.Error(ex);
            return false;
        }
    }

    /// <summary>
    /// プレイヤーデータのCSVファイル入力
    /// </summary>
    /// <param name="filePath">ファイルパス</param>
    /// <param name="errMsg">エラーメッセージ</param>
    /// <returns>true：成功/false：失敗</returns>
    public bool CsvInput(string filePath, ref string errMsg)
    {
        try
        {
            // errMsg is reset first, so a true result always comes with an empty message, and a
            // null path returns false with the message left empty.
            errMsg = "";
            if (filePath == null)
            {
                return false;
            }

            // The file's encoding is detected before reading; an empty name means detection
            // failed, and the user gets the resource error text.
            var encName = FileEncodingCheck.EncodingCheck.GetFileEncString(filePath);
            this.log.Info("CSV File : " + filePath + "  Encoding : " + encName);
            if (encName.IsNullOrEmpty())
            {
                errMsg = Properties.Resources.GetFileEncStringError;
                return false;
            }

            // The wait cursor is turned on here and turned off in finally on every exit, including
            // returns and exceptions.
            Consts.CursorsWait(true);

            // Existing players are read once; each imported player is added to this list so that
            // both the duplicate check and the next number take earlier rows of the same file into
            // account.
            var playerDataList = this.SelectAllData2List();
            var lankList = this.PlayerLankMethod.GetPlayerLank(null, null);

            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            using (var reader = new StreamReader(filePath, Encoding.GetEncoding(encName)))
            using (var csv = new CsvReader(reader, CultureInfo.CurrentCulture, false))
            {
                csv.Context.RegisterClassMap<PlayerDataReadMapper>();
                // GetRecords reads lazily, so header validation and row parsing errors are raised
                // inside the foreach below and reach the catch blocks.
                var lines = csv.GetRecords<PlayerDataReadCsv>();
                var idx = 0;
                foreach (var line in lines)
                {
                    idx++;
                    // A row counts as already present when both kanji and both kana name parts and
                    // the home name are equal; HomeNameKana is not compared.
                    if (playerDataList.Any(x => x.KanjiSei == line.KanjiSei
                                                && x.KanjiMei == line.KanjiMei
                                                && x.KanaSei == line.KanaSei
                                                && x.KanaMei == line.KanaMei
                                                && x.HomeName == line.HomeName))
                    {
                        this.log.Info($"{idx} 件目　同一選手情報が存在するため、読み飛ばし");
                        continue;
                    }

                    // New numbers continue after the highest number in use; with existing players
                    // 3 and 7, the next two imported rows get 8 and 9, and an empty table starts
                    // at 1.
                    var newPlayerNo = playerDataList.Count == 0 ? 1 : playerDataList.Max(x => x.PlayerNo) + 1;
                    var playerData = container.Resolve<IPlayerData>();
                    playerData.PlayerNo = newPlayerNo;
                    playerData.KanjiSei = line.KanjiSei;
                    playerData.KanjiMei = line.KanjiMei;
                    playerData.KanaSei = line.KanaSei;
                    playerData.KanaMei = line.KanaMei;
                    playerData.HomeName = line.HomeName;
                    playerData.HomeNameKana = line.HomeNameKana;
                    playerData.UseClass = this.BaseSetting.UseClass;

                    // The CSV holds the rank by its class name; an unknown name stores
                    // Consts.PlayerLankNotSet as the class.
                    var playerLank = lankList.FirstOrDefault(x => x.ClassName == line.PlayerLank);
                    playerData.PlayerClass = playerLank == null ? Consts.PlayerLankNotSet : playerLank.ID;

                    // Each row is saved as soon as it is built; Kumi, KumiOfNumber, WinFlag and
                    // the other fields not set here keep the values of the freshly resolved
                    // object.
                    SaveValue(playerData);
                    playerDataList.Add(playerData);
                    this.log.Info($"{idx} 件目　取り込み");
                }

                return true;
            }
        }
        catch (HeaderValidationException ex)
        {
            // Missing or wrong CSV headers return false with the column error text instead of
            // throwing.
            this.log.Error(ex);
            errMsg = Properties.Resources.CsvColumnError;
            return false;
        }
        catch (ArgumentException ex)
        {
            // ArgumentException is mapped to the file read error; Encoding.GetEncoding throws it
            // for an encoding name it does not know.
            this.log.Error(ex);
            errMsg = Properties.Resources.FileReadError;
            return false;
        }
        catch (Exception ex)
        {
            this.log.Error(ex);
            throw;
        }
        finally
        {
            // Runs after every exit from the try, including the early returns that come before the
            // cursor was set.
            Consts.CursorsWait(false);
        }
    }

    /// <summary>
    /// Box自動割り当て
    /// </summary>
    /// <param name="playerDatas">プレイヤー情報一覧</param>
    /// <param name="boxDatas">Boxデータ</param>
    /// <param name="selectPlayers">選択プレイヤーNOリスト</param>
    public void BoxAutoSet(ObservableCollection<IPlayerData> playerDatas, ObservableCollection<IBoxData> boxDatas, List<int> selectPlayers)
    {
        // Nothing to place for a null or empty selection.
        if (selectPlayers == null || selectPlayers.Count == 0)
        {
            return;
        }

        // The random generator is seeded from the clock, so repeated calls give different
        // placements.
        var random = new Random((int)DateTime.Now.Ticks);
        // Candidates are boxes that are not free spaces and have no player yet, shuffled once so
        // they are filled in random order.
        var notUsedBoxs = boxDatas.Where(x => x.FreeSpace == FreeSpace.NotFreeSpace && x.PlayerNo == Consts.PlayerNotSet).ToList().Shuffle();

        try
        {
            foreach (var box in notUsedBoxs)
            {
                // One random selected player per box; removing the picked entry keeps each player
                // from being placed twice.
                var idx = random.Next(0, selectPlayers.Count);
                // First throws when a selected number has no entry in playerDatas; the exception
                // is logged and rethrown below.
                var player = playerDatas.First(x => x.PlayerNo == selectPlayers[idx]);
                this.UpdatePlayer(player, box);
                // The caller's list is changed: each placed player's number is removed, so on
                // return it holds only those left unplaced.
                selectPlayers.RemoveAt(idx);
                // With 3 selected players and 5 empty boxes, three boxes are filled and the method
                // returns here; with 5 players and 3 boxes the loop ends after the boxes and 2
                // numbers stay in the list.
                if (selectPlayers.Count == 0)
                {
                    return;
                }
            }
        }
        catch (Exception ex)
        {
            this.log.Error(ex);
            throw;
        }
    }

    /// <summary>
    /// Box自動割り当て
    /// </summary>
    /// <param name="playerDatas">プレイヤー情報一覧</param>
    /// <param name="boxDatas">Boxデータ</param>
    /// <param name="selectPlayers">選択プレイヤーNOリスト</param>
    public void BoxAutoSetHome(ObservableCollection<IPlayerData> playerDatas, ObservableCollection<IBoxData> boxDatas, List<int> selectPlayers)
    {
        // Only null returns early; an empty list runs through the grouping but places nobody,
        // since every placement first checks that the player is selected.
        if (selectPlayers == null)
        {
            return;
        }

        // First throws when no game format has the type named in BaseSetting.GameFormat.
        var gameInfoGameFormat = this.TournamentInfo.GameInfo.GameFormat.First(t => t.GameType == BaseSetting.GameFormat);
        // Counts the rounds whose name starts with 'W'; this count is the highest round number
        // tried when looking for a box, e.g. 6 such rounds give W6 down to W2.
        var gameCnt = gameInfoGameFormat.GameMatch.Count(x => x.Games.StartsWith('W'));
        // For a format name ending in 'W' the highest round tried is lowered by two, e.g. from 6
        // to 4.
        if (this.BaseSetting.GameFormat.EndsWith('W'))
        {
            gameCnt -= 2;
        }

        // Only the tree of zone "W" is used to find the first-round boxes under each round box.
        var boxTree = gameInfoGameFormat.BoxTree.First(x => x.Zone == "W");

        // players starts as the selected players only; placed players are added further down for
        // grouping.
        var players = playerDatas.Where(x => selectPlayers.Contains(x.PlayerNo)).ToList();
        // Selected players without a home name get unique temporary names such as prefix_0000 and
        // prefix_0001, numbered only among the unnamed ones, so none of them is grouped with, or
        // kept apart from, another player.
        foreach (var (val, idx) in players.Where(x => x.HomeName.IsNullOrEmpty()).Select((val, idx) => (val, idx)))
        {
            val.HomeName = $"{Consts.TmAppTempHomeName}_{idx:D4}";
        }

        // Snapshot of boxes that were empty when placing began; it holds the same box objects, so
        // PlayerNo set by UpdatePlayer is seen in later lookups on it.
        var noneBoxDatas = boxDatas.Where(x => x.FreeSpace == FreeSpace.NotFreeSpace && x.PlayerNo == Consts.PlayerNotSet).ToList();

        // Players already placed join the grouping so a home's size includes them, but only
        // selected players are placed below.
        players.AddRange(playerDatas.Where(x => x.BoxSetOK));
        // Homes with the most players come first, so the largest groups choose boxes while most
        // blocks still have room.
        var homeNameGroup = GetSameHomePlayers(players);
        try
        {
            foreach (var groupKey in homeNameGroup.Keys)
            {
                foreach (var playerItem in homeNameGroup[groupKey])
                {
                    if (selectPlayers.Contains(playerItem.PlayerNo))
                    {
                        // The blocks that still have an empty box among the snapshot boxes.
                        var wkKumiList = noneBoxDatas.UnPlaced().Select(x => x.Kumi).Distinct().ToList();
                        // Boxes ran out first: as in BoxAutoSet, the remaining players stay unplaced.
                        if (wkKumiList.Count == 0)
                        {
                            continue;
                        }
                        // Blocks that already hold a box whose player has this player's home name;
                        // checked against all boxes, not just the empty ones.
                        var nextWinKumiList = boxDatas.Where(x => playerDatas.FirstOrDefault(px => px.PlayerNo == x.PlayerNo)?.HomeName == playerItem.HomeName).Select(x => x.Kumi).Distinct().ToList();
                        // Blocks with room and no player of the same home; when there are any, one
                        // is picked at random and the player gets a random empty box in it.
                        var kumiSelectList = wkKumiList.Except(nextWinKumiList).ToList();
                        if (kumiSelectList.Count > 0)
                        {
                            var kumi = kumiSelectList.Shuffle()[0];
                            var box = noneBoxDatas.UnPlaced(kumi).ToList().Shuffle()[0];
                            UpdatePlayer(playerItem, box);
                        }
                        else
                        {
                            // Here every block with room already holds a same-home player, so the
                            // search tries to place the player where no first-round opponent
                            // shares the home.
                            var completeNext = false;
                            // Blocks that already hold same-home players, ordered from the fewest
                            // such players to the most, so less crowded blocks are tried first.
                            var boxWork = playerDatas
                                          .Where(x => x.Kumi.HasValue && x.HomeName == playerItem.HomeName)
                                          .GroupBy(x => x.Kumi)
                                          .Select(x => new
                                          {
                                              Key = x.Key,
                                              Cnt = x.Count()
                                          })
                                          .OrderBy(x => x.Cnt)
                                          .Select(x => x.Key).ToList();
                            // Rounds are tried from the highest number counted above down to W2;
                            // the first block and round giving a fitting empty box win.
                            for (var gameMatch = gameCnt; gameMatch > 1; gameMatch--)
                            {
                                foreach (var block in boxWork.Select(v => v.Value))
                                {
                                    if (noneBoxDatas.UnPlaced(block).Count != 0)
                                    {
                                        // Returns box numbers under round boxes of this round
                                        // whose first-round opponents have no player of the same
                                        // home; only those still empty in the block can be used.
                                        var selectBox = GetPlaceableBoxNo(gameInfoGameFormat, block, boxTree, boxDatas, playerDatas, playerItem, gameMatch);
                                        if (selectBox.Count > 0)
                                        {
                                            // The intersection keeps only fitting box numbers that
                                            // are also still empty; one is chosen at random.
                                            if (selectBox.Intersect(noneBoxDatas.UnPlaced(block).Select(x => x.BoxNo).ToList()).Any())
                                            {
                                                var boxNo = selectBox.Intersect(noneBoxDatas.UnPlaced(block).Select(x => x.BoxNo).ToList()).ToList().Shuffle()[0];
                                                var nextWinBox = noneBoxDatas.First(x => x.Kumi == block && x.BoxNo == boxNo);
                                                UpdatePlayer(playerItem, nextWinBox);
                                                completeNext = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (completeNext)
                                {
                                    break;
                                }
                            }

                            // No fitting empty box was found, so a random block and random empty
                            // box are chosen as the target, and a swap with an already placed
                            // player is attempted first.
                            if (!completeNext)
                            {
                                var kumi = wkKumiList.Shuffle()[0];
                                var box = noneBoxDatas.UnPlaced(kumi).ToList().Shuffle()[0];
                                for (var gameMatch = gameCnt; gameMatch > 1; gameMatch--)
                                {
                                    foreach (var block in boxWork.Select(v => v.Value))
                                    {
                                        var selectBox = GetPlaceableBoxNo(gameInfoGameFormat, block, boxTree, boxDatas, playerDatas, playerItem, gameMatch);
                                        foreach (var w1BoxNo in selectBox)
                                        {
                                            // Only boxes from the start-of-run snapshot are looked
                                            // at, so any player found here was placed earlier in
                                            // this same run.
                                            var w1BoxPlayerNo = noneBoxDatas.FirstOrDefault(x => x.Kumi == block && x.BoxNo == w1BoxNo)?.PlayerNo ?? Consts.PlayerNotSet;
                                            if (w1BoxPlayerNo == Consts.PlayerNotSet)
                                            {
                                                continue;
                                            }

                                            // The player is looked up among the selected and
                                            // already placed players; First throws if the number
                                            // is not there.
                                            var player = players.First(x => x.PlayerNo == w1BoxPlayerNo);
                                            // The swap is made only if that player would also fit
                                            // the chosen target box in the target's block for this
                                            // round.
                                            var wkSelectBox = GetPlaceableBoxNo(gameInfoGameFormat, kumi, boxTree, boxDatas, playerDatas, player, gameMatch);
                                            // On a fit, this player takes the other player's box
                                            // and the other player moves into the target box, both
                                            // saved at once.
                                            if (wkSelectBox.Contains(box.BoxNo))
                                            {
                                                var nextBox = noneBoxDatas.First(x => x.Kumi == block && x.BoxNo == w1BoxNo);
                                                UpdatePlayer(playerItem, nextBox);
                                                UpdatePlayer(player, box);
                                                completeNext = true;
                                                break;
                                            }
                                        }

                                        if (completeNext)
                                        {
                                            break;
                                        }
                                    }

                                    if (completeNext)
                                    {
                                        break;
                                    }
                                }

                                // With no fit and no swap the player still goes into the random
                                // target box, so every selected player gets a box while boxes
                                // remain.
                                if (!completeNext)
                                {
                                    UpdatePlayer(playerItem, box);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The error is logged and rethrown; the finally block below still clears the temporary
            // names first.
            this.log.Error(ex);
            throw;
        }
        finally
        {
            // Temporary names are removed from players, boxes and the database, because
            // UpdatePlayer saved them, also when placing failed. This must stay after all placing.
            foreach (var playerItem in players.Where(x => x.HomeName.StartsWith(Consts.TmAppTempHomeName, StringComparison.Ordinal)))
            {
                playerItem.HomeName = "";
            }

            foreach (var boxItem in boxDatas.Where(x => x.HomeName?.StartsWith(Consts.TmAppTempHomeName, StringComparison.Ordinal) ?? false))
            {
                boxItem.HomeName = "";
            }

            UpdateAutoSetTempHomeNameClear();
        }
    }

    /// <summary>
    /// 配置する位置の適正をチェック
    /// </summary>
    /// <param name="gameInfoGameFormat">試合形式</param>
    /// <param name="block">ブロック</param>
    /// <param name="boxTree">ボックスツリー</param>
    /// <param name="boxDatas">Box情報一覧</param>
    /// <param name="playerList">プレイヤー情報一覧</param>
    /// <param name="playerItem">配置するプレイヤー</param>
    /// <param name="gameMatch">match戦</param>
    /// <returns>配置が適正な組番号のリスト</returns>
    private static List<int> GetPlaceableBoxNo(GameInfoGameFormat gameInfoGameFormat, int block, BoxTree boxTree, ObservableCollection<IBoxData> boxDatas, ObservableCollection<IPlayerData> playerList, IPlayerData playerItem, int gameMatch)
    {
        // Collects first-round box numbers in the given block that the player may take without a
        // same-home first-round opponent.
        var result = new List<int>();
        // The round's box numbers are shuffled, so the result order is random.
        foreach (var w1Box in GetMatchBoxNoList(gameInfoGameFormat, gameMatch).Shuffle())
        {
            var safe = true;
            // Each round box is expanded to the first-round boxes beneath it; the whole subtree is
            // accepted or rejected together.
            var targetBoxList = GetW1BoxNoList(boxTree, w1Box);
            foreach (var boxNo in targetBoxList)
            {
                // An empty opponent box gives no home name, which never equals a set home name, so
                // it does not reject the subtree.
                var oppHomeName = GetOppHomeName(boxDatas, playerList, block, boxNo);
                if (oppHomeName == playerItem.HomeName)
                {
                    safe = false;
                    break;
                }
            }

            // When one leaf's opponent shares the home, every leaf of that round box is left out,
            // not only that leaf.
            if (safe)
            {
                result.AddRange(targetBoxList);
            }
        }

        return result;
    }

    /// <summary>
    /// ホーム名ごとのプレイヤーを取得
    /// </summary>
    /// <param name="playerList">プレイヤーリスト</param>
    /// <returns>ホーム名ごとのプレイヤー一覧(人数の多い順)</returns>
    private static Dictionary<string, List<IPlayerData>> GetSameHomePlayers(List<IPlayerData> playerList)
    {
        // Groups players by home name; a null home name would throw, because Dictionary keys
        // cannot be null.
        var homeNamePlayers = new Dictionary<string, List<IPlayerData>>();
        foreach (var p in playerList)
        {
            // An empty home name is a valid key, so already placed players without a home are
            // grouped together under it.
            if (homeNamePlayers.TryGetValue(p.HomeName, out var value))
            {
                value.Add(p);
            }
            else
            {
                homeNamePlayers.Add(p.HomeName, [p]);
            }
        }

        foreach (var key in homeNamePlayers.Keys)
        {
            // Each home's players are shuffled, so placing order within a home is random.
            homeNamePlayers[key] = homeNamePlayers[key].Shuffle();
        }

        // The groups are inserted largest first, e.g. a home with 3 players ahead of one with 2,
        // and the caller walks the keys in that order.
        return homeNamePlayers.OrderByDescending(x => x.Value.Count).ToDictionary(x => x.Key, x => x.Value);
    }

    /// <summary>
    /// 配置できる位置のリストを取得
    /// </summary>
    /// <param name="boxTree">ボックスツリー</param>
    /// <param name="boxNo">組番号</param>
    /// <returns>位置情報リスト</returns>
    private static List<int> GetW1BoxNoList(BoxTree boxTree, int boxNo)
    {
        // Declared as null first so the lambda can call itself; the search checks all direct
        // children before going down a level, and never compares the root itself.
        Func<BoxInfo, BoxInfo> funcGetBoxInfo = null;
        funcGetBoxInfo = BoxInfo =>
        {
            foreach (var box in BoxInfo.ChildBox)
            {
                if (box.BoxNum == boxNo)
                {
                    return box;
                }
            }

            // Descends only when no direct child matched; the first match found in a subtree is
            // returned.
            foreach (var box in BoxInfo.ChildBox)
            {
                var selectBox = funcGetBoxInfo(box);
                if (selectBox != null)
                {
                    return selectBox;
                }
            }

            return null;
        };

        // The box number must exist below the root; if none matches, boxInfo is null and the leaf
        // collection below fails.
        var boxInfo = funcGetBoxInfo(boxTree.Box);

        var boxNoList = new List<int>();
        Action<BoxInfo> actGetBox = null;
        actGetBox = BoxInfo =>
        {
            // A box with no children is a first-round box; for a node with two children holding
            // two leaves each, four numbers are collected.
            if (BoxInfo.ChildBox.Count == 0)
            {
                boxNoList.Add(BoxInfo.BoxNum);
                return;
            }

            foreach (var box in BoxInfo.ChildBox)
            {
                actGetBox(box);
            }
        };

        actGetBox(boxInfo);
        return boxNoList;
    }

    /// <summary>
    /// match戦の位置情報リストを取得
    /// </summary>
    /// <param name="gameInfoGameFormat">試合形式</param>
    /// <param name="gameMatch">match戦</param>
    /// <returns>位置情報リスト</returns>
    private static List<int> GetMatchBoxNoList(GameInfoGameFormat gameInfoGameFormat, int gameMatch)
    {
        // Looks up the round named "W" plus the number, e.g. 3 gives "W3"; First throws if no such
        // round exists.
        var selectmatch = gameInfoGameFormat.GameMatch.First(x => x.Games == $"W{gameMatch}");

        var boxList = new List<int>();
        // Each game contributes two box numbers, so a round of 4 games yields 8 numbers.
        foreach (var g in selectmatch.GameNumber)
        {
            boxList.Add(g.Box1.BoxNum);
            boxList.Add(g.Box2.BoxNum);
        }

        return boxList;
    }

    /// <summary>
    /// 対戦相手のﾎｰﾑﾈｰﾑを取得
    /// </summary>
    /// <param name="boxList">Box情報リスト</param>
    /// <param name="playerList">プレイヤー情報リスト</param>
    /// <param name="block">ブロック</param>
    /// <param name="selectBoxNo">組番号</param>
    /// <returns>相手のﾎｰﾑﾈｰﾑ</returns>
    private static string GetOppHomeName(ObservableCollection<IBoxData> boxList, ObservableCollection<IPlayerData> playerList, int block, int selectBoxNo)
    {
        // 組番号２ﾌﾞﾛｯｸの場合
        // 組番号:11の場合
        //  上記の場合だと、
        //   1その組を取得(Box情報item):Kumi = 2 BoxNo = 11
        //   2次対戦ﾎﾞｯｸｽ(Box情報item):Kumi = null BoxNo = 1 ←選手が入っている
        //   3その組と同じ次対戦ﾎﾞｯｸｽを持つ組を取得(相手選手):Kumi = 2 BoxNo = 7 ←選手が入っている
        //   ①、③の選手NOは違ういため(check)OKとなる
        // 組　　　：2　　1　2　2  2　1　2
        // BoxNo ：1　 1　　2　3　4　 2　2
        // 次対戦BOX：null　1 1　2　3　　2　2
        // 組番号:31の場合
        // 組　　　：3　　2　3　　3　　2
        // BoxNo ：3　 4　　4　　5　　4
        // 次対戦BOX：null　 3　 4　　3　 4
        var selectBox = boxList.First(x => x.Kumi == block && x.BoxNo == selectBoxNo);
        // The opponent is the other box in the same block that leads to the same next box; First
        // throws if either box is missing.
        var oppPlayerNo = boxList.First(x => x.Kumi == block && x.NextWinBoxNo == selectBox.NextWinBoxNo && x.BoxNo != selectBox.BoxNo).PlayerNo;
        // Returns null when no player has the opponent box's number, for example when the box is
        // still empty.
        return playerList.FirstOrDefault(x => x.PlayerNo == oppPlayerNo)?.HomeName;
    }

    /// <summary>
    /// プレイヤー情報と位置情報をDBへ更新
    /// </summary>
    /// <param name="playerData">プレイヤー情報</param>
    /// <param name="box">配置するBox情報</param>
    private void UpdatePlayer(IPlayerData playerData, IBoxData box)
    {
        // The player takes the box's block and box number, is marked as winning and as placed, and
        // is saved before the box.
        playerData.Kumi = box.Kumi;
        playerData.KumiOfNumber = box.BoxNo;
        playerData.WinFlag = WinFlagType.Win;
        playerData.BoxSetOK = true;
        // The home name saved here may be a temporary one; BoxAutoSetHome clears those afterwards
        // in memory and in the database.
        SaveValue(playerData);

        // The box takes the player's number, full kanji name joined with a space, home name and
        // rank class name, so later checks in the same run see the box as filled.
        box.PlayerNo = playerData.PlayerNo;
        box.PlayerName = playerData.KanjiSei + " " + playerData.KanjiMei;
        box.HomeName = playerData.HomeName;
        box.PlayerClass = playerData.PlayerLank?.ClassName;
        // The box is saved separately through BoxDataMethod; a failure here leaves the player row
        // already saved.
        this.BoxDataMethod.SaveValue(box);
    }

    /// <summary>
    /// プレイヤー位置情報のクリア
    /// </summary>
    public void ClearPosition()
    {
        try
        {
            // There is no where clause, so block and box number are cleared for every player row.
            var sql = new StringBuilder(512);
            sql.AppendLine($"update {tableName}");
            sql.AppendLine("  set Kumi = null ,");
            sql.AppendLine("      KumiOfNumber = null ");
            this.dbConnection.ExecQuery(sql.ToString());
        }
        catch (Exception ex)
        {
            this.log.Error(ex);
            throw;
        }
    }

    /// <summary>
    /// プレイヤー情報のクリーニング
    /// </summary>
    public void Cleaning()
    {
        try
        {
            this.log.Info("Cleaning Start.");

            // Resets block, box, lose count, win flag and playoff status for every row, leaving
            // names, homes and classes unchanged.
            var sql = new StringBuilder(256);
            sql.AppendLine($"update {tableName}");
            sql.AppendLine("  set Kumi = null ,");
            sql.AppendLine("      KumiOfNumber = null,");
            sql.AppendLine("      LoseCount = 0,");
            sql.AppendLine($"      WinFlag = {(int)WinFlagType.Invalid},");
            sql.AppendLine($"      Playoff = {(int)PlayoffStatus.No}");
            this.dbConnection.ExecQuery(sql.ToString());
            this.log.Info("Cleaning End.");
        }
        catch (Exception ex)
        {
            this.log.Error(ex);
            throw;
        }
    }

    /// <summary>
    /// プレイヤー情報のプレイオフ対象フラグをセット
    /// </summary>
    public void SetPlayoff()
    {
        try
        {
            // Recomputes Playoff for every row from its WinFlag; players not winning get 0.
            var sql = new StringBuilder(256);
            sql.AppendLine($"update {tableName}");
            // Only players whose WinFlag is Win (still in play) are marked for the playoff; all others are reset to 0.
            sql.AppendLine("  set Playoff = case when WinFlag = @WinFlag then @PlayoffYes");
            sql.AppendLine("                     else 0");
            sql.AppendLine("                end");
            var parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@WinFlag", (int)WinFlagType.Win),
                new SQLiteParameter("@PlayoffYes", (int)PlayoffStatus.Yes),
                new SQLiteParameter("@PlayoffNo", System.Data.DbType.AnsiString)
            };
            this.dbConnection.ExecQuery(sql.ToString(), parameters);
        }
        catch (Exception ex)
        {
            this.log.Error(ex);
            throw;
        }
    }

    /// <summary>
    /// プレイオフ対象選手の件数を取得
    /// </summary>
    /// <returns>プレイオフ対象選手の件数</returns>
    public int GetPlayoffTargetCount()
    {
        // Reads only WinFlag, not Playoff, so the count can be taken before SetPlayoff writes the
        // flags.
        var sql = new StringBuilder(128);
        sql.AppendLine($"select count(*) as cnt from {tableName}");
        sql.AppendLine("where 1 = 1");
        // Counts players whose WinFlag is 2 (WinFlagType.Win, still in play).
        sql.AppendLine("  and WinFlag = 2");
        // Uses the same WinFlag condition as SetPlayoff, so after that call the count equals the
        // number of players marked for the playoff.
        return SelectCount(sql.ToString());
    }
}
