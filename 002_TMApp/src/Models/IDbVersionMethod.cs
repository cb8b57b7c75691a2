/*
 * Contract that checks a version string, with a separate Before variant.
 */
namespace TMApp.Models {
  public interface IDbVersionMethod {
    bool DbVersionCheck(string ver);
    bool DbVersionCheckBefore(string ver);
  }
}
