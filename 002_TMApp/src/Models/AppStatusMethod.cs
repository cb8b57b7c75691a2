/*
 * Reads and writes the AppStatus table through the query helpers SelectAll and ExecQuery. Unity
 * fills the three dependency properties and then calls Initialize, which copies them into fields
 * and sets tableName. The queries and error logging here use those fields, so an instance made
 * with new, not resolved from the container, has none of them set.
 */
using System;
using System.Xml.Serialization;
using Unity;
using TMApp.Models.Database;
using TMApp.Extentions;
using System.Data.SQLite;

namespace TMApp.Models
{
    public class AppStatusMethod : MethodBase, IAppStatusMethod
    {

        [Dependency]
        public IUnityContainer UnityContainer { get; set; }

        [Dependency]
        public log4net.ILog Log { get; set; }

        [Dependency]
        public IDbConnection DbConnection { get; set; }

        /// <summary>
        /// Unity runs injection methods after property injection, so the injected values are
        /// present when they are copied.
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            log = this.Log;
            dbConnection = this.DbConnection;
            tableName = "AppStatus";
            container = UnityContainer;
        }

        public AppStatusMethod()
        {
        }

        public SQLiteDataReader SelectAllData()
        {
            return SelectAll();
        }

        public void GetValue(IAppStatus appStatus)
        {
            try
            {
                // The using block disposes the reader even when converting a row throws.
                using (SQLiteDataReader data = SelectAllData())
                {
                    while (data.Read())
                    {
                        appStatus = data.DataReaderConverter<IAppStatus>(container);
                    }

                }

            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }

        }

        public void SetValue(IAppStatus appStatus)
        {
            try
            {

                // There is no WHERE clause, so every row of the table receives the same two
                // values; they go in through parameters, not string joins.
                string sql = "update " + tableName + @"
                        set GameStart = @GameStart ,
                            Settings  = @Settings ";
                SQLiteParameter[] param = new SQLiteParameter[]
                {
                    new SQLiteParameter("@GameStart", (int)appStatus?.GameStart),
                    new SQLiteParameter("@Settings", (int)appStatus?.Settings)
                };

                ExecQuery(sql, param);

            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
        }

    }
}
