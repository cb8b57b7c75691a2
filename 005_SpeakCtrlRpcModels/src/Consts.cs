using System;
using System.IO;

namespace SpeakCtrlRpc.Models;

/// <summary>
/// 定数値
/// </summary>
public static class Consts
{
    /// <summary>
    /// Relative path, so it resolves against the process working directory rather than the
    /// executable's folder.
    /// </summary>
    public const string ProcPath = "./SpeakCtrlRpc.exe";

    /// <summary>
    /// IPCサービスの既定ポート番号
    /// </summary>
    public const int ServicePortNo = 55001;

    /// <summary>
    /// ローカルのAppData ディレクトリを返す
    /// </summary>
    public static string LocalAppDirPath()
        => Path.Combine(
            Environment.GetEnvironmentVariable("LOCALAPPDATA") ?? "", "Example.Vendor.Apps");
}
