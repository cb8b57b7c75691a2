using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;

namespace TMApp.Models {
  /// <summary>
  /// Boxes are addressed by kumi and box number. SelectAllData returns a reader bound to the open
  /// connection; read it before the connection closes.
  /// </summary>
  public interface IBoxDataMethod {
    int InitValue();
    /// <summary>
    /// Must precede the query and update methods, which use the opened connection.
    /// </summary>
    void DatabaseOpen();
    /// <summary>
    /// 指定した組、番号のデータを取得
    /// </summary>
    /// <param name="kumi">Kumi</param>
    /// <param name="boxNo">Box番号</param>
    /// <returns>Box内容</returns>
    IBoxData SelectValue(int kumi, int boxNo);
    /// <summary>
    /// すべてのデータを取得
    /// </summary>
    /// <returns>Box内容</returns>
    SQLiteDataReader SelectAllData();
    /// <summary>
    /// すべてのデータを取得
    /// </summary>
    /// <returns>Box内容</returns>
    List<IBoxData> SelectAllData2List();
    /// <summary>
    /// 指定した組、番号のデータを取得
    /// </summary>
    /// <param name="kumi">Kumi</param>
    /// <param name="boxNo">Box番号</param>
    /// <returns>Box内容</returns>
    IBoxData GetBoxData(int kumi, int boxNo);
    /// <summary>
    /// W1Boxを作るために BoxData があるかをチェック
    /// </summary>
    List<IW1BoxData> GetW1BoxDataSelect();
    /// <summary>
    /// Wxで GameList の中にいるかをチェック
    /// </summary>
    /// <param name="games">ゲーム番号のリスト</param>
    /// <returns>W2Boxのチェック済BoxDataリスト</returns>
    List<IW1BoxData> GetWxBoxDataSelect(string games);
    /// <summary>
    /// W1Boxを作るためのBoxDataを取得
    /// </summary>
    ObservableCollection<IBoxData> GetW1BoxData();
    /// <summary>
    /// データベースのBox情報を更新する
    /// </summary>
    bool SaveValue(IBoxData boxData);
    /// <summary>
    /// 取消対象の対戦フラグをクリアして、表示順をいれかえる
    /// </summary>
    int TorikeshiUpdate(int kumi, int boxNo1, int boxNo2);
    void TruncateTable();
  }
}
