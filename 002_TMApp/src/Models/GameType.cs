/*
 * Two match types, S and D, stored as 0 and 1.
 */
namespace TMApp.Models {
  public enum GameType {
    S = 0,
    D = 1,
  }
}
