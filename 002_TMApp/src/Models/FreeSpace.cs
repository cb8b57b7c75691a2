/*
 * Free-space flag; the explicit 0 and 1 match TmLineBehavior's int conversion.
 */
namespace TMApp.Models {
  public enum FreeSpace {
    NotFreeSpace = 0,
    FreeSpace = 1,
  }
}
