/*
 * Builds a list of SQL Server names: first the distinct servers found in recent pairs, then the
 * SQL Server services on this Windows machine. Search rebuilds the static recent-server map and
 * the stored result on each call, so both hold values only after a call.
 */
using System.Collections.Generic;
using System.Linq;
using AccdbMerge.Common;
using MssqlMerge.Data;

namespace MssqlMerge.Utils
{
    public static class SqlServerList
    {
        private static List<string> DataDirs;
        private static List<string> LogDirs;
        /// <summary>
        /// Keyed case-insensitively by trimmed server name; the first recent entry seen for a
        /// server wins, and later ones are ignored.
        /// </summary>
        private static Dictionary<string, RecentSingle> DefaultInfos;

        /// <summary>
        /// 検索したSQLServerのインスタンス名
        /// </summary>
        public static List<string> DbServerResult { get; private set; }

        /// <summary>
        /// The servers of the recent pairs first, then the SQL Server instances on this computer.
        /// </summary>
        public static List<string> Search(IEnumerable<Settings.RecentPair> recentPairs)
        {
            DefaultInfos = new Dictionary<string, RecentSingle>(System.StringComparer.OrdinalIgnoreCase);
            // A null argument is treated as empty, so the result then holds only local instances.
            foreach (var pair in recentPairs ?? new List<Settings.RecentPair>())
                foreach (var side in new[] { pair.Left, pair.Right })
                    if (side != null && side.Type == DataSourceType.MSSQL && !string.IsNullOrWhiteSpace(side.ServerName)
                        && !DefaultInfos.ContainsKey(side.ServerName.Trim()))
                        DefaultInfos[side.ServerName.Trim()] = side;
            var result = new List<string>(DefaultInfos.Keys);
            // A local name is skipped only on an exact match ignoring case; for example, a recent
            // MYPC\SQL does not hide the local .\SQL.
            foreach (var instance in LocalInstances())
                if (!result.Contains(instance, System.StringComparer.OrdinalIgnoreCase))
                    result.Add(instance);
            DbServerResult = result;
            return result;
        }

        /// <summary>
        /// MSSQLSERVER is the default instance ("."), MSSQL$NAME the named instance ".\NAME".
        /// </summary>
        static List<string> LocalInstances()
        {
            var instances = new List<string>();
            // WMI service queries work only on Windows, so other systems get an empty list.
            if (!System.OperatingSystem.IsWindows())
                return instances;
            try
            {
                using (var searcher = new System.Management.ManagementObjectSearcher(
                    "SELECT Name FROM Win32_Service WHERE Name = 'MSSQLSERVER' OR Name LIKE 'MSSQL$%'"))
                    foreach (var service in searcher.Get())
                    {
                        // The LIKE filter guarantees the MSSQL$ prefix on every non-default name,
                        // so Substring can drop its six characters.
                        var name = (string)service["Name"];
                        instances.Add(name.Equals("MSSQLSERVER", System.StringComparison.OrdinalIgnoreCase)
                            ? "." : ".\\" + name.Substring("MSSQL$".Length));
                    }
            }
            catch (System.Management.ManagementException)
            {
            }
            catch (System.UnauthorizedAccessException)
            {
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }
            // WMI, permission and COM failures are swallowed, so a failed query returns whatever
            // was collected before it, possibly nothing.
            return instances;
        }
    }
}
