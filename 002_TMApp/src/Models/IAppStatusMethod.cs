/*
 * Contract for an SQLite-backed IAppStatus store: open, close, read all, get, set.
 */
using System.Data.SQLite;

namespace TMApp.Models {
  public interface IAppStatusMethod {
    void GetValue(IAppStatus appStatus);
    SQLiteDataReader SelectAllData();
    void SetValue(IAppStatus appStatus);
    void DbClose();
    void DbOpen();
  }
}
