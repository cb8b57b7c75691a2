namespace TMApp.Models {
  /// <summary>
  /// StartType is read together with DataFileName to decide how startup proceeds.
  /// </summary>
  public interface IAppArgs {
    /// <summary>
    /// 起動のために使用したファイル名
    /// </summary>
    public string DataFileName { get; set; }

    /// <summary>
    /// 起動方式 DataFileName も参照
    /// </summary>
    public string StartType { get; set; }
  }
}
