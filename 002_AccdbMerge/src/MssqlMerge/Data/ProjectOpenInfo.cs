using System.Collections.Generic;
using GarmeZo.Data;
using MssqlMerge.App;

namespace MssqlMerge.Data
{
    /// <summary>
    /// Connection and load options for opening a database project; HasConnString is true only for a
    /// non-empty ConnString.
    /// </summary>
    public class ProjectOpenInfo : XProjectOpenInfo
    {
        private string serverName;
        private Authentication authentication;
        private string userName;
        private string password;
        private string database;
        private string connString;
        private string savedSettingsFile;
        private List<ProjectItemType> objectsToLoad;
        private bool shouldSaveSettings;
        /// <summary>
        /// Read-only outside this class; only code inside ProjectOpenInfo can set it.
        /// </summary>
        internal bool ShouldSaveSettings { get; private set; }

        public string ServerName { get; set; }
        public Authentication Authentication { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Database { get; set; }
        public string ConnString { get; set; }
        /// <summary>
        /// Both null and the empty string count as no connection string.
        /// </summary>
        public bool HasConnString => !string.IsNullOrEmpty(ConnString);
        public string SavedSettingsFile { get; set; }
        public List<ProjectItemType> ObjectsToLoad { get; set; }

        /// <summary>
        /// Maps each canonical object type name to the spellings it accepts; every list also
        /// contains its own key, so "tables" matches "tables".
        /// </summary>
        private static readonly Dictionary<string, List<string>> typeAliases = new Dictionary<string, List<string>>()
        {
            ["tables"] = new List<string> { "tab", "table", "tables" },
            ["functions"] = new List<string> { "fn", "func", "function", "functions" },
            ["storedprocedures"] = new List<string> { "proc", "procedure", "sp", "storedprocedures" },
            ["udfs"] = new List<string> { "udf", "udfs", "udtt" },
            ["views"] = new List<string> { "view", "views" }
        };

        /// <summary>
        /// Further accepted type spellings with no canonical key in typeAliases; two spellings here
        /// can select the same kind of object.
        /// </summary>
        private static readonly List<string> extendedTypeAliases = new List<string>
        {
            "xv", "xview", "xviews",
            "xsc", "xmlschemacollection", "xmlschemacollections",
            "seq", "sequences",
            "ct", "changetracking",
            "trigger", "triggers", "dtrig", "dtrigger", "dtriggers", "ttrig", "ttrigger", "ttriggers",
            "indx", "index", "indexes"
        };

        /// <summary>
        /// Each switch has a long and a short form that share one meaning, for example "-dbname",
        /// "-db" and "-d".
        /// </summary>
        internal class ProjectOpenInfoLookups
        {
            static readonly string[] typeSwitches = new[] { "-type", "-t" };
            static readonly string[] savedSettingsSwitches = new[] { "-savedsettings", "-s" };
            static readonly string[] userSwitches = new[] { "-user", "-u" };
            static readonly string[] passwordSwitches = new[] { "-pass", "-p" };
            static readonly string[] databaseSwitches = new[] { "-dbname", "-db", "-d" };

            Dictionary<string, string> arguments;
        }
    }

    /// <summary>
    /// Carries the ProjectOpenInfo used for the failed open; OpenInfo can be set only inside this
    /// class.
    /// </summary>
    public class SqlExceptionWithOpenInfo : System.Exception
    {
        private ProjectOpenInfo openInfo;
        public ProjectOpenInfo OpenInfo { get; private set; }
    }
}
