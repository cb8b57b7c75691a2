/*
 * Contract for the match-result store: it is initialised from an IBaseSetting, opens its database,
 * loads results for a GetGameType filter together with the given box and player lists, saves
 * results and advances boxes, checks points and cancellations, counts matches and raises
 * GameResultChange.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TMApp.Models {
  public interface IGameResultMethod {
    int InitValue(IBaseSetting baseSetting);
    void DatabaseOpen();
    /// <summary>
    /// Every command parameter is optional and defaults to null, so callers can pass by name only
    /// the handlers they need.
    /// </summary>
    ObservableCollection<IGameResult> GetGameResult(GetGameType type, List<IBoxData> boxDatas, List<IPlayerData> playerDatas, Action PrintCommand = null, Action GameStartCommand = null, Action GameEndCommand = null, Action GameStopCommand = null, Action GameTorikeshiCommand = null, Action AutoSpeakCommand = null, Action<int> PlayerKikenCommand = null, Action RefreeSelectCommand = null);
    int AllGameCount();
    void SaveValue(IGameResult gameResult, bool teiseiFlag = false);
    void NextBoxSet(IGameResult gameResult, bool teiseiFlag = false);
    void PointCheck(IGameResult gameResult, int idx, bool lostFocus = true);
    bool TorikeshiCheck(int kumi, int gameNo1, int gameNo2);
    void AutoSetReferee(IGameResult gameResult, ObservableCollection<IGameResult> gameResults);
    int RemainingMatches();
    event EventHandler GameResultChange;
    void TruncateTable();
  }
}
