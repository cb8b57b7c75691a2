/*
 * Lists the database versions the application accepts, here only "1.0".
 */
using System.Collections.Generic;

namespace TMApp.Models
{
    /// <summary>
    /// 対応するDBバージョンの一覧
    /// </summary>
    public static class DbVersion
    {
        public static List<string> Version { get; } = new() { "1.0" };
    }
}
