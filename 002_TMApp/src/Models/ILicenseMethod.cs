/*
 * Checks with or without a key argument, and registers a key.
 */
namespace TMApp.Models {
  /// <summary>
  /// ライセンスキーのチェック
  /// </summary>
  public interface ILicenseMethod {
    bool Check(string key);
    bool Check();
    void Regist(string key);
  }
}
