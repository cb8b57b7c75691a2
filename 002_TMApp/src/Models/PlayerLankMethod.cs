/*
 * Reads and writes the PlayerLank table through the MethodBase query helpers. Initialize copies
 * the injected services into the base fields and sets the table name, and every query depends on
 * those fields. Each row read is turned into an IPlayerLank resolved through the container.
 * GetPlayerLank also attaches the caller's duplicate-check functions to each row. SaveValue
 * replaces the table contents instead of updating rows in place.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using TMApp.Extentions;
using TMApp.Models.Database;
using Unity;

namespace TMApp.Models
{
    public class PlayerLankMethod : MethodBase, IPlayerLankMethod
    {
        [Dependency]
        public IUnityContainer UnityContainer { get; set; }
        [Dependency]
        public ILog Log { get; set; }
        [Dependency]
        public IDbConnection DbConnection { get; set; }
        /// <summary>
        /// Unity calls this injection method after filling the Dependency properties, so the base
        /// fields are set before any query helper runs.
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            log = Log;
            dbConnection = DbConnection;
            container = UnityContainer;
            tableName = "PlayerLank";
        }
        /// <summary>
        /// DBオープン
        /// </summary>
        public void DatabaseOpen()
        {
            DbOpen();
        }

        /// <summary>
        /// 全データ取得
        /// </summary>
        /// <returns></returns>
        public SQLiteDataReader SelectAllData()
        {
            return SelectAll();
        }
        public List<IPlayerLank> SelectAllData2List()
        {
            List<IPlayerLank> playerLanks = new List<IPlayerLank>();

            // The reader is disposed when the using block exits, after the list has been fully
            // built and returned.
            using (SQLiteDataReader reader = SelectAll())
            {
                while (reader.Read())
                {
                    IPlayerLank playerLank = reader.DataReaderConverter<IPlayerLank>(container);
                    playerLanks.Add(playerLank);
                }
                return playerLanks;
            }
        }

        /// <summary>
        /// Both functions default to null, in which case the rows skip their duplicate checks;
        /// otherwise each row's validators call them with the new value and the row's ID.
        /// </summary>
        public ObservableCollection<IPlayerLank> GetPlayerLank(Func<string, int,bool> lankCheckFunc = null, Func<int,int,bool> pointCheckFunc =null)
        {
            try
            {
                using var reader = SelectAllData();

                List<IPlayerLank> playerLanks = new();

                while (reader.Read())
                {
                    IPlayerLank playerLank = reader.DataReaderConverter<IPlayerLank>(container);
                    playerLank.LankCheckFunc = lankCheckFunc;
                    playerLank.PointCheckFunc = pointCheckFunc;
                    playerLanks.Add(playerLank);
                }

                return new ObservableCollection<IPlayerLank>(playerLanks);
            }
            catch (Exception ex)
            {
                // Errors are logged and then rethrown, so callers still see the original
                // exception.
                log.Error(ex);
                throw;
            }
        }
        /// <summary>
        /// The id is an int interpolated into the SQL. If several rows match, the last one read
        /// wins, and an empty string is returned when none match.
        /// </summary>
        public string GetClassName(int id)
        {

            StringBuilder sb = new StringBuilder(512);
            sb.AppendLine($"select * from {tableName}");
            sb.AppendLine($"where id = {id}");
            string className = "";
            using (SQLiteDataReader reader = Select(sb.ToString()))
            {

                while (reader.Read())
                {
                    IPlayerLank playerLank = reader.DataReaderConverter<IPlayerLank>(container);
                    className = playerLank.ClassName;
                }
                return className;
            }
        }
        /// <summary>
        /// Empties the table and always returns 0.
        /// </summary>
        public int InitValue()
        {
            TruncateTable();
            return 0;
        }
        /// <summary>
        /// A null list leaves the table untouched. Otherwise the table is truncated and its
        /// sequence cleared, and then every row in the list is inserted in order. Only ClassName
        /// and Point are written.
        /// </summary>
        public void SaveValue(ObservableCollection<IPlayerLank> playerLanks)
        {
            if (playerLanks == null)
            {
                return;
            }
            try
            {
                log.Debug("Start");

                InitValue();
                SequenceClear();
                string sql = "insert into " + tableName + @"
                         (ClassName, Point)
                         values(
                         @ClassName, @Point
                        )
                ";
                // Every item must be a concrete PlayerLank; Cast throws when it reaches any other
                // IPlayerLank implementation.
                foreach (var playerLank in playerLanks.Cast<PlayerLank>())
                {
                    SQLiteParameter[] p = new[]{

                        new SQLiteParameter("@ClassName", playerLank.ClassName),
                        new SQLiteParameter("@Point", playerLank.Point),
                    };
                    ExecQuery(sql, p);
                }

                log.Debug("End");

            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                throw;

            }

        }
        /// <summary>
        /// Returns true both for a null argument, which touches no data, and after a delete;
        /// failures are logged and rethrown, so false is never returned.
        /// </summary>
        public bool DeleteValue(IPlayerLank playerLank)
        {
            if (playerLank == null)
            {
                return true;
            }
            try
            {

                StringBuilder sb = new StringBuilder(128);
                // 削除処理
                sb.AppendLine($"delete from {tableName}");
                // The always-true condition lets each filter be appended uniformly with "and".
                sb.AppendLine("where 1 = 1");
                sb.AppendLine("  and Id = @Id");
                SQLiteParameter[] p = new[]
                {
                    new SQLiteParameter("@Id", playerLank.ID),
                };
                ExecQuery(sb.ToString(), p);
                return true;
            }
            catch (Exception ex)
            { log.Error(ex);
                throw; }
        }

    }
}
