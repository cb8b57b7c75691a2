/*
 * Declares the integer-backed enums shared by the models, from two-valued flags to the cell
 * property kinds and position codes used for Excel layout.
 */
namespace TMApp.Models {
  public enum KikenFlag {
    Normal = 0,
    Kiken = 1,
  }

  public enum PlayoffStatus {
    No = 0,
    Yes = 1,
  }

  /// <summary>
  /// NotStart has the zero value, so a default-initialized Result reads as NotStart, not Win or
  /// Lose.
  /// </summary>
  public enum Result {
    NotStart = 0,
    Win = 1,
    Lose = 2,
  }

  public enum TmExcelPropertyPositionType {
    T = 0,
    R = 1,
    B = 2,
    L = 3,
  }

  public enum TmExcelPropertyType {
    SetArea = 0,
    GameName = 1,
    Kaisaibi = 2,
    HoleName = 3,
    Kumi = 4,
    PlayerName = 5,
    HomeName = 6,
    LineBoxNext = 7,
    LineBoxResult = 8,
    LineGameResult = 9,
    GameNo = 10,
    Point = 11,
    NotUse = 12,
  }

  public enum UseClassStatus {
    Use = 0,
    NotUse = 1,
  }

  /// <summary>
  /// Invalid has the zero value, so a default WinFlagType is neither Lose nor Win.
  /// </summary>
  public enum WinFlagType {
    Invalid = 0,
    Lose = 1,
    Win = 2,
  }
}
