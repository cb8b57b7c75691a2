/*
 * Declares the SQLite-based database contracts. IDbCommon carries the login and data source.
 * IDbConnection covers opening, closing, reads, writes, schema changes and transactions.
 */
using System.Data;
using System.Data.SQLite;


namespace TMApp.Models.Database {
  public interface IDbCommon {
    string UserId { get; set; }
    string Passwd { get; set; }
    string DataSource { get; set; }
  }

  public interface IDbConnection {
    void Open();
    void Close();
    void Dispose();
    SQLiteDataReader SelectData(string sql);
    SQLiteDataReader SelectData(string sql, SQLiteParameter[] parameters);
    int ExecQuery(string sql);
    int ExecQuery(string sql, SQLiteParameter[] parameters);
    (bool Result, string Message) DbCreate(string path, string createTable);
    (bool Result, string Message) DbAlter(string alterTable);

    /// <summary>
    /// The transaction calls are separate, so a caller starts a transaction and then ends it with
    /// Commit or RollBack.
    /// </summary>
    void BeginTransaction();
    void Commit();
    void RollBack();
  }
}
