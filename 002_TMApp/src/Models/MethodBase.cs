/*
 * Gives model classes shared helpers over a SQLite-backed connection held in fields: opening and
 * closing, clearing a table and its AUTOINCREMENT counter, and running queries that return
 * readers, affected-row counts or one count. Each method hands its SQL to the connection and
 * rethrows any exception unchanged. The fields are not assigned here, so a derived or
 * same-assembly class must set them before any call.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using TMApp.Models.Database;

namespace TMApp.Models
{
    public class MethodBase
    {
        #region メンバー
        internal log4net.ILog log;
        /// <summary>
        /// None of the query methods opens this connection; DbOpen and DbClose are the only calls
        /// here that change its open state.
        /// </summary>
        internal IDbConnection dbConnection;
        internal Unity.IUnityContainer container;
        /// <summary>
        /// Concatenated straight into the SQL of TruncateTable and SelectAll, and bound as a
        /// parameter in SequenceClear.
        /// </summary>
        internal string tableName;
        #endregion

        public void DbOpen()
        {
            try
            {
                this.dbConnection.Open();
            }
            catch
            {
                throw;
            }
        }

        public void DbClose()
        {
            this.dbConnection.Close();
        }

        public void TruncateTable()
        {
            try
            {
                // Deletes every row but leaves the table's AUTOINCREMENT counter in
                // sqlite_sequence as it was; SequenceClear resets it separately.
                string strSql = "delete from " + this.tableName + ";";
                this.dbConnection.ExecQuery(strSql);
            }
            catch
            {
                throw;
            }
        }

        public void SequenceClear()
        {
            // SQLite keeps one row per AUTOINCREMENT table in sqlite_sequence; deleting that row
            // makes the next inserted id start again from 1.
            string strSql = "delete from sqlite_sequence where name=@name;";
            try
            {
                SQLiteParameter[] param = { new SQLiteParameter("@name", this.tableName) };
                this.dbConnection.ExecQuery(strSql, param);
            }
            catch
            {
                throw;
            }
        }

        public SQLiteDataReader SelectAll()
        {
            string strSql = "select * from " + this.tableName;

            try
            {
                // The reader stays tied to the connection, so the caller must dispose of it, as
                // SelectCount does with using.
                return this.dbConnection.SelectData(strSql);
            }
            catch
            {
                throw;
            }
        }

        public SQLiteDataReader Select(string sql)
        {
            try
            {
                return this.dbConnection.SelectData(sql);
            }
            catch
            {
                throw;
            }
        }

        public SQLiteDataReader Select(string sql, SQLiteParameter[] param)
        {
            try
            {
                return this.dbConnection.SelectData(sql, param);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// クエリ実行
        /// </summary>
        /// <param name="sql">SQLクエリ</param>
        /// <returns>影響を受けた行数</returns>
        public int ExecQuery(string sql)
        {
            try
            {

                return this.dbConnection.ExecQuery(sql);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public int ExecQuery(string sql, SQLiteParameter[] param)
        {
            try
            {
                return this.dbConnection.ExecQuery(sql, param);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public int SelectCount(string sql, SQLiteParameter[] param = null)
        {
            try
            {
                int count = 0;
                using (SQLiteDataReader dr = this.dbConnection.SelectData(sql, param))
                {
                    // Each row overwrites count, so the result is the last row's cnt column, and 0
                    // when there are no rows; the query must alias its count as cnt, e.g. "select
                    // count(*) as cnt from t" returning 7 gives 7.
                    while (dr.Read())
                    {
                        count = int.Parse(dr["cnt"].ToString(), System.Globalization.CultureInfo.CurrentCulture);
                    }
                    return count;
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
