/*
 * Match progress states numbered 0 to 4 in order, with Invalid set apart at 99.
 */
namespace TMApp.Models {
  public enum GameStatus {
    NotStart = 0,
    StanbdBy = 1,
    PrintCard = 2,
    GameStart = 3,
    GameEnd = 4,
    Invalid = 99,
  }
}
