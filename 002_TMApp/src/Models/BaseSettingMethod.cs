/*
 * Stores the tournament's basic settings in the BaseInfo table and runs a full settings reset.
 * Unity sets the [Dependency] properties and then calls Initialize. Initialize copies the logger,
 * connection, table name and container into the inherited MethodBase fields that DbOpen,
 * SelectAll, TruncateTable and ExecQuery use. SetBaseSettings opens the connection and overwrites
 * BaseInfo with the injected BaseSetting. It then clears player positions, rebuilds the box rows
 * and resets game results, and closes the connection on every path. GetBaseSetting reads the table
 * back through the row converter.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Text;
using TMApp.Extentions;
using Unity;

namespace TMApp.Models
{
    /// <summary>
    /// 基本情報メソッド
    /// </summary>
    public class BaseSettingMethod : MethodBase, IBaseSettingMethod
    {
        /// <summary>
        /// Property injection: Unity assigns these after construction, so they hold their defaults
        /// until injection completes and Initialize copies them.
        /// </summary>
        [Dependency]
        public IUnityContainer UnityContainer { get; set; } = default!;
        [Dependency]
        public log4net.ILog Log { get; set; } = default!;
        [Dependency]
        public TMApp.Models.Database.IDbConnection DbConnection { get; set; } = default!;
        [Dependency]
        public IPlayerDataMethod PlayerDataMethod { get; set; } = default!;
        [Dependency]
        public IBoxDataMethod BoxDataMethod { get; set; } = default!;
        [Dependency]
        public IGameResultMethod GameResultMethod { get; set; } = default!;
        [Dependency]
        public IBaseSetting BaseSetting { get; set; } = default!;


        /// <summary>
        /// Unity calls this after the [Dependency] properties are set, so the inherited fields are
        /// filled before any database method runs.
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            log = Log;
            dbConnection = DbConnection;
            // Every query in this class targets this table. The name is interpolated straight into
            // the SQL text, because SQL parameters cannot name tables.
            tableName = "BaseInfo";
            container = UnityContainer;
        }

        public BaseSettingMethod()
        {
        }

        /// <summary>
        /// データーベースを開く
        /// </summary>
        public void DatabaseOpen()
        {
            DbOpen();
        }

        public void DatabaseClose()
        {
            DbClose();
        }

        /// <summary>
        /// 基本情報の初期値設定
        /// </summary>
        /// <param name="BaseSetting"></param>
        public void InitValue(IBaseSetting BaseSetting)
        {
        }

        /// <summary>
        /// DBから基本情報を取得し、BaseSettingプロパティに入れる
        /// </summary>
        public void GetBaseSetting(IBaseSetting BaseSetting)
        {
            // A read or conversion error is logged with its full exception and rethrown unchanged,
            // so the caller chooses how to recover.
            try
            {
                // === BaseSetting取得
                using var reader = SelectAll();
                // The loop keeps only the last row read. The converter fills the container's
                // IBaseSetting, a singleton, which is the instance the callers pass.
                while (reader.Read())
                {
                    // 引数のBaseSettingに値を入れる
                    BaseSetting = reader.DataReaderConverter<IBaseSetting>(container);
                }
            }
            catch (Exception exp)
            {
                log.Error(exp);
                throw;
            }
        }

        /// <summary>
        /// 画面に入力した値を基本情報テーブルに設定する
        /// 
        /// </summary>
        /// <param name="BaseSetting"></param>
        public void SaveValue(IBaseSetting BaseSetting)
        {
            // A null setting writes nothing and leaves the current BaseInfo contents in place.
            if (BaseSetting == null) return;
            //--------------------
            // 基本情報設定
            //--------------------
            var query = new StringBuilder(512);
            query.AppendLine($"insert into {tableName}");
            // The column list, the values list and the parameter array must stay in the same
            // order. Adding a setting means editing all three.
            query.AppendLine("(GameName, HoleName, FromDay, ToDay, GameFormat, Groups, Remaining, TablePrefix, PlaceName, GameMatchOrder, UseClass, WinPoint,W1MaxKumiOfNumber, Playoff)");
            query.AppendLine("values");
            query.AppendLine("(@GameName, @HoleName, @FromDay, @ToDay, @GameFormat, @Groups, @Remaining, @TablePrefix, @PlaceName, @GameMatchOrder, @UseClass, @WinPoint,@W1MaxKumiOfNumber, @Playoff)");

            // Enum settings are cast to int so they are stored as numbers. Values such as Groups
            // pass through unchanged.
            SQLiteParameter[] sqlParams =
            {
                new SQLiteParameter("@GameName", BaseSetting.GameName),
                new SQLiteParameter("@HoleName", BaseSetting.HoleName),
                new SQLiteParameter("@FromDay", BaseSetting.FromDay),
                new SQLiteParameter("@ToDay", BaseSetting.ToDay),
                new SQLiteParameter("@GameFormat", BaseSetting.GameFormat),
                new SQLiteParameter("@Groups", BaseSetting.Groups),
                new SQLiteParameter("@Remaining", BaseSetting.Remaining),
                new SQLiteParameter("@TablePrefix", BaseSetting.TablePrefix),
                new SQLiteParameter("@PlaceName", BaseSetting.PlaceName),
                new SQLiteParameter("@GameMatchOrder", (int)BaseSetting.GameMatchOrder),
                new SQLiteParameter("@UseClass", (int)BaseSetting.UseClass),
                new SQLiteParameter("@WinPoint", BaseSetting.WinPoint),
                new SQLiteParameter("@W1MaxKumiOfNumber", BaseSetting.W1MaxKumiOfNumber),
                new SQLiteParameter("@Playoff", (int)BaseSetting.Playoff)
            };
            try
            {
                // Clearing the table before the insert keeps BaseInfo at a single row. If the
                // insert then throws, the table is left empty and the exception is rethrown.
                TruncateTable();
                // ---- Insert BaseSetting
                ExecQuery(query.ToString(), sqlParams);
            }
            catch (Exception exp)
            {
                // Only the exception message is logged here, while the other handlers in this
                // class log the whole exception.
                log.Error(exp.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns true on success. Returns false for InvalidOperationException or SQLiteException,
        /// and rethrows anything else. The finally block closes the connection in all three cases.
        /// </summary>
        public bool SetBaseSettings()
        {
            log.Info("設定初期化　開始");
            try
            {
                // Opened first because SaveValue and BoxDataMethod.InitValue issue queries without
                // opening a connection themselves.
                DatabaseOpen();

                // BaseInfoをTableに入力する
                SaveValue(BaseSetting);

                // --- 初期化
                // 選手・ボックス・管理系
                PlayerDataMethod.ClearPosition();
                // Rebuilds every BoxInfo row from the injected BaseSetting's GameFormat, Groups
                // and Remaining. If Groups or Remaining is null, .Value throws
                // InvalidOperationException there. The filter below turns that into a false return
                // instead of an exception.
                BoxDataMethod.InitValue();
                GameResultMethod.InitValue(BaseSetting);

                log.Info("設定初期化　正常終了");

                return true;
            }
            catch (Exception exp) when (exp is InvalidOperationException || exp is SQLiteException)
            {
                // Expected failures (an unset nullable setting or a database error) end the reset
                // with false.
                log.Error("設定初期化　異常終了");
                log.Error(exp);

                return false;
            }
            catch (Exception exp)
            {
                log.Error("設定初期化　異常終了");
                log.Error(exp);
                throw;
            }
            finally
            {
                // Runs after the return value is chosen and before any rethrown exception reaches
                // the caller.
                DatabaseClose();
            }
        }
    }
}
