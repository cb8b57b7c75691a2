/*
 * Reads the stored database version from the Version table and compares it with a given string,
 * either exactly or as a number. Both checks read every row and keep the last version value. Unity
 * must run Initialize before either check so that the inherited table name and connection are set.
 */
using System;
using System.Data;
using TMApp.Extentions;
using Unity;

namespace TMApp.Models
{
    /// <summary>
    /// DBテーブルにマップするクラス
    /// </summary>
    public class DbVersionMethod : MethodBase, IDbVersionMethod
    {
        [Dependency]
        public IUnityContainer UnityContainer { get; set; } = default!;
        [Dependency]
        public log4net.ILog Log { get; set; } = default!;
        [Dependency]
        public TMApp.Models.Database.IDbConnection DbConnection { get; set; } = default!;


        [InjectionMethod]
        public void Initialize()
        {
            log = Log;
            dbConnection = DbConnection;
            tableName = "Version";
            container = UnityContainer;
        }

        public DbVersionMethod()
        {
        }

        /// <summary>
        /// DBに記録されているバージョンが引数の値と一致するかの確認
        /// 一致しない場合は作成したアプリと整合性がない為、エラー
        /// </summary>
        /// <returns></returns>
        public bool DbVersionCheck(string ver)
        {
            try
            {
                // An empty table leaves outVersion empty, so the exact check fails for any
                // non-empty version.
                using var reader = SelectAll();
                string outVersion = "";
                while (reader.Read())
                {
                    outVersion = reader["version"].ToString();
                }
                return outVersion == ver;
            }
            catch (Exception exp)
            {
                log.Error(exp);
                throw;
            }
        }

        /// <summary>
        /// DBに記録されているバージョンが引数の版より以前かの確認
        /// </summary>
        /// <param name="ver"></param>
        /// <returns></returns>
        public bool DbVersionCheckBefore(string ver)
        {
            try
            {
                using var reader = SelectAll();
                string outVersion = "";
                while (reader.Read())
                {
                    outVersion = reader["version"].ToString();
                }
                return outVersion.ToDouble() < ver.ToDouble();
            }
            catch (Exception exp)
            {
                log.Error(exp);
                throw;
            }
        }
    }
}
