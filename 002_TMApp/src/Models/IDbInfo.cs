namespace TMApp.Models {
  /// <summary>
  /// 接続文字列パスワードとユーザーID (権限により違う接続文字列を使用するため)
  /// </summary>
  public interface IDbInfo {
    /// <summary>
    /// Passwd and UserId form one connection credential and change together with the permission
    /// level.
    /// </summary>
    string Passwd { get; set; }
    string UserId { get; set; }
  }
}
