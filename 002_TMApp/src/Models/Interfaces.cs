/*
 * Declares the model contracts that the view models program against. Player data and IPlayerLank
 * data each have a method interface. Each one opens the database and reads all rows, either as a
 * raw SQLiteDataReader or as a list or ObservableCollection, and saves or deletes entries. Player
 * data also has CSV import and export and automatic placement into box data. Excel output goes
 * through ITmExcelPrintMethod, which holds an ITmExcelParam whose BlockItems list carries
 * ITmExcelBlock instances. ITmSelect and IPlayerDataSync raise PropertyChanged so bound views can
 * react when their flags change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SQLite;

namespace TMApp.Models {
  public interface IPlayerDataMethod {
    int InitValue(IBaseSetting baseSetting);
    bool SaveValue(IPlayerData playerData);
    void DatabaseOpen();
    SQLiteDataReader SelectAllData();
    /// <summary>
    /// playoffSelect defaults to false here, while CsvOutput requires the same kind of flag
    /// explicitly.
    /// </summary>
    List<IPlayerData> SelectAllData2List(bool playoffSelect = false);
    /// <summary>
    /// GetPlayerData is overloaded: with no argument it returns a bindable collection, and with
    /// playerNo it returns a single IPlayerData.
    /// </summary>
    ObservableCollection<IPlayerData> GetPlayerData();
    IPlayerData GetPlayerData(int playerNo);
    bool DeleteValue(IPlayerData playerData);
    bool CsvOutput(string filePath, bool playoffSelect);
    /// <summary>
    /// Success comes back as the bool, and the message text comes back through the ref errMsg, so
    /// the caller must pass a definitely assigned string variable.
    /// </summary>
    bool CsvInput(string filePath, ref string errMsg);
    /// <summary>
    /// BoxAutoSet and BoxAutoSetHome share one signature and return nothing, so any placement they
    /// make is visible only through the collections passed in.
    /// </summary>
    void BoxAutoSet(ObservableCollection<IPlayerData> playerDatas, ObservableCollection<IBoxData> boxDatas, List<int> selectPlayers);
    void BoxAutoSetHome(ObservableCollection<IPlayerData> playerDatas, ObservableCollection<IBoxData> boxDatas, List<int> selectPlayers);
    void ClearPosition();
    void Cleaning();
    void SetPlayoff();
    int GetPlayoffTargetCount();
  }

  public interface IPlayerDataSync {
    bool DataSync { get; set; }
    bool CsvOutputPlayoffSelect { get; set; }
    event PropertyChangedEventHandler PropertyChanged;
  }

  public interface IPlayerLank {
    int ID { get; set; }
    string ClassName { get; set; }
    /// <summary>
    /// Point is nullable, so an entry can have no point at all, and the get-only PointDisp gives
    /// the string used for display.
    /// </summary>
    int? Point { get; set; }
    string PointDisp { get; }
    bool HasErrors { get; }
    /// <summary>
    /// Both delegates return a bool for a value plus an int; GetPlayerLank accepts the same two
    /// delegate types, each defaulting to null, so callers may omit them.
    /// </summary>
    Func<string, int, bool> LankCheckFunc { get; set; }
    Func<int, int, bool> PointCheckFunc { get; set; }
  }

  public interface IPlayerLankMethod {
    int InitValue();
    void SaveValue(ObservableCollection<IPlayerLank> playerLanks);
    void DatabaseOpen();
    SQLiteDataReader SelectAllData();
    ObservableCollection<IPlayerLank> GetPlayerLank(Func<string, int, bool> lankCheckFunc = null, Func<int, int, bool> pointCheckFunc = null);
    string GetClassName(int id);
    List<IPlayerLank> SelectAllData2List();
    bool DeleteValue(IPlayerLank playerLank);
  }

  public interface ITmExcelBlock {
    /// <summary>
    /// All collections are get-only, so contents change by adding, removing or clearing, never by
    /// assigning a new collection; Kumi is a string here but an int in ITmSelect and IW1BoxData.
    /// </summary>
    ObservableCollection<int> GameNoDisp { get; }
    ObservableCollection<string> HomeName { get; }
    ObservableCollection<KikenFlag> Kiken { get; }
    string Kumi { get; set; }
    ObservableCollection<Result> LineBoxNext { get; }
    ObservableCollection<Result> LineBoxResult { get; }
    ObservableCollection<FreeSpace> LineFreeSpace { get; }
    ObservableCollection<Result> LineGameResult { get; }
    ObservableCollection<string> PlayerName { get; }
    ObservableCollection<int?> Point { get; }
  }

  public interface ITmExcelParam {
    List<ITmExcelBlock> BlockItems { get; }
    bool PointDisp { get; set; }
  }

  public interface ITmExcelPrintMethod {
    ITmExcelParam TmExcelParam { get; set; }
    string OutputPath { get; set; }
    void ExcelPrint();
    string GetOutputPath();
    /// <summary>
    /// Returns an ITmExcelBlock, the same element type that ITmExcelParam.BlockItems holds.
    /// </summary>
    ITmExcelBlock GetVmInstance();
  }

  public interface ITmExcelProperty {
    int Index { get; set; }
    TmExcelPropertyPositionType Position { get; set; }
    TmExcelPropertyType PropertyType { get; set; }
    string ToAddress { get; set; }
    string FromAddress { get; set; }
    string GetRangeStr(string fromAddress);
    void SetProperty(string property);
  }

  public interface ITmPrintMethod {
    /// <summary>
    /// Takes the same collection types that ITmExcelBlock exposes, plus the selection, the
    /// settings, the game results and plain lists of boxes and players.
    /// </summary>
    void SetOutputData(ITmSelect tmSelect,
                       IBaseSetting baseSetting,
                       ObservableCollection<IGameResult> GameResult,
                       ObservableCollection<string> PlayerName,
                       ObservableCollection<string> HomeName,
                       ObservableCollection<KikenFlag> Kiken,
                       ObservableCollection<Result> LineBoxResult,
                       ObservableCollection<Result> LineBoxNext,
                       ObservableCollection<FreeSpace> LineFreeSpace,
                       ObservableCollection<Result> LineGameResult,
                       ObservableCollection<int> GameNoDisp,
                       ObservableCollection<int?> Point,
                       List<IBoxData> boxDatas,
                       List<IPlayerData> playerDatas);
  }

  public interface ITmSelect {
    int Kumi { get; set; }
    bool Print { get; set; }
    bool InitDisp { get; set; }
    bool PointDisp { get; set; }
    bool DispUpdateFlag { get; set; }
    event PropertyChangedEventHandler PropertyChanged;
  }

  public interface ITournamentInfo {
    DbInfo DbInfo { get; set; }
    GameInfo GameInfo { get; set; }
  }

  public interface IW1BoxData {
    int BoxNo { get; set; }
    string ClassName { get; set; }
    FreeSpace FreeSpace { get; set; }
    string HomeName { get; set; }
    string HomeNameKana { get; set; }
    string KanjiMei { get; set; }
    string KanjiSei { get; set; }
    KikenFlag KikenFlag { get; set; }
    int Kumi { get; set; }
    /// <summary>
    /// Each next target, for win and for lose, is stored as a pair of a box number and a game
    /// number.
    /// </summary>
    int NextLoseBoxNo { get; set; }
    int NextLoseGameNo { get; set; }
    int NextWinBoxNo { get; set; }
    int NextWinGameNo { get; set; }
    int PlayerNo { get; set; }
  }
}
