using System.Collections.Generic;

namespace TMApp.Models {
  /// <summary>
  /// Bracket layout tree: format, then match order, then game number, then two boxes, each holding
  /// polyline points.
  /// </summary>
  public interface IGameInfo {
    List<IGameInfoGameFormat> GameFormat { get; set; }
  }

  public interface IGameInfoBox {
    /// <summary>
    /// 何番目のBoxの番号か
    /// </summary>
    int BoxNum { get; set; }
    /// <summary>
    /// vector で Polyline の座標を保持する
    /// </summary>
    List<IGameInfoLine> Lines { get; set; }
  }

  public interface IGameInfoGameFormat {
    List<IGameInfoGameMatch> GameMatch { get; set; }
    /// <summary>
    /// 何分間か
    /// </summary>
    string GameType { get; set; }
    /// <summary>
    /// S ならば 4分間 ないならば 5分間
    /// </summary>
    GameType Type { get; set; }
  }

  /// <summary>
  /// Games is the CSV form of the game numbers; GameNumber holds one element per game, so the two
  /// must stay in step.
  /// </summary>
  public interface IGameInfoGameMatch {
    /// <summary>
    /// この対戦順に出てくる対戦数分の要素
    /// </summary>
    List<IGameInfoGameNumber> GameNumber { get; set; }
    /// <summary>
    /// 対戦順たちの CSV表現
    /// </summary>
    string Games { get; set; }
    /// <summary>
    /// 表示される勝ち上がりチーム数
    /// </summary>
    int Winners { get; set; }
  }

  /// <summary>
  /// NextWinBox and NextLoseBox are strings where "0" means no box, so parse or compare as text
  /// before use.
  /// </summary>
  public interface IGameInfoGameNumber {
    /// <summary>
    /// Box 番号１
    /// </summary>
    IGameInfoBox Box1 { get; set; }
    /// <summary>
    /// Box 番号２
    /// </summary>
    IGameInfoBox Box2 { get; set; }
    IGameInfoLine NextLine { get; set; }
    /// <summary>
    /// 次のBlockで敗けだった場合の敗者復活戦 0 -> 番号なし
    /// </summary>
    string NextLoseBox { get; set; }
    /// <summary>
    /// 次のBlockで勝てば当たる番号　0 -> 番号なし
    /// </summary>
    string NextWinBox { get; set; }
    int Num { get; set; }
  }

  /// <summary>
  /// Coordinates are float; WPF geometry uses double, so values widen when drawn.
  /// </summary>
  public interface IGameInfoLine {
    float H { get; set; }
    float W { get; set; }
    float X { get; set; }
    float Y { get; set; }
  }
}
