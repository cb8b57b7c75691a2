/*
 * Orders matches by game number (0) or by Kumi (1).
 */
namespace TMApp.Models {
  public enum GameMatchOrderPriority {
    GameNumber = 0,
    Kumi = 1,
  }
}
