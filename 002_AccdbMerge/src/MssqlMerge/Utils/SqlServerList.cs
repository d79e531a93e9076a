using System.Collections.Generic;
using AccdbMerge.Common;
using MssqlMerge.Data;

namespace MssqlMerge.Utils
{
    /// <summary>
    /// Holds the state of one server search, so every caller sees the same lists.
    /// </summary>
    public static class SqlServerList
    {
        private static List<string> DataDirs;
        private static List<string> LogDirs;
        /// <summary>
        /// Keyed by string; a second entry under the same key replaces the first.
        /// </summary>
        private static Dictionary<string, RecentSingle> DefaultInfos;

        /// <summary>
        /// 検索したSQLServerのインスタンス名
        /// </summary>
        public static List<string> DbServerResult { get; private set; }
    }
}
