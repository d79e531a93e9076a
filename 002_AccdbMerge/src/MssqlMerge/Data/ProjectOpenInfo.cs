/*
 * Describes how to reach one SQL Server database. It uses either a full connection string, which
 * takes precedence whenever present, or separate server, authentication, user, password and
 * database fields. GetConnectionString turns these into a string. OpenConnection builds a
 * SqlConnection from it and, when asked to open it, wraps a failed open in
 * SqlExceptionWithOpenInfo. StartOperation runs a script on an opened connection and stamps the
 * result with a process-wide revision number. FromClipboardText builds an instance from pasted
 * text. The alias tables and switch arrays list the spellings accepted for object types and
 * command-line options.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using GarmeZo.Data;
using MssqlMerge.App;

namespace MssqlMerge.Data
{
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
        internal bool ShouldSaveSettings { get; private set; }

        public string ServerName { get; set; }
        public Authentication Authentication { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Database { get; set; }
        public string ConnString { get; set; }
        /// <summary>
        /// When true, GetConnectionString and GetDisplayName read ConnString and ignore ServerName,
        /// Authentication, UserName, Password and Database.
        /// </summary>
        public bool HasConnString => !string.IsNullOrEmpty(ConnString);
        public string SavedSettingsFile { get; set; }
        public List<ProjectItemType> ObjectsToLoad { get; set; }
        /// <summary>
        /// A name filter per object type (the settings' FileOpenItem.Filter); see ProjectLoader.PassesFilter.
        /// </summary>
        public Dictionary<ProjectItemType, string> ObjectFilters { get; set; }

        /// <summary>
        /// Shared by all instances and incremented atomically in StartOperation, so revisions from
        /// concurrent operations never repeat.
        /// </summary>
        private static int operationCount;

        /// <summary>
        /// withoutDatabase leaves the database out, so the login's default database is used.
        /// </summary>
        internal string GetConnectionString(bool withoutDatabase = false)
        {
            // A given connection string is parsed as it is. Only without one is a new builder
            // started from ServerName, with null treated as empty.
            var builder = HasConnString ? new SqlConnectionStringBuilder(ConnString)
                : new SqlConnectionStringBuilder { DataSource = ServerName ?? string.Empty };
            if (!HasConnString)
            {
                // SQL Server authentication sends UserName and Password, with nulls sent as empty
                // strings. Any other Authentication value uses integrated security.
                if (Authentication == Authentication.SqlServer)
                {
                    builder.UserID = UserName ?? string.Empty;
                    builder.Password = Password ?? string.Empty;
                }
                else
                {
                    builder.IntegratedSecurity = true;
                }
                // An empty Database leaves Initial Catalog unset.
                if (!string.IsNullOrEmpty(Database))
                    builder.InitialCatalog = Database;
            }
            // This also strips Initial Catalog from a supplied ConnString. Removing a key that is
            // absent does nothing.
            if (withoutDatabase)
                builder.Remove("Initial Catalog");
            return builder.ConnectionString;
        }

        /// <summary>
        /// withoutDatabase connects without the database; unopened returns the connection unopened; progress is not needed.
        /// </summary>
        internal override DbConnection OpenConnection(bool withoutDatabase = false, bool unopened = false, IProjectActions progress = null)
        {
            // With unopened set, the caller gets a closed connection it must open and dispose.
            var connection = new SqlConnection(GetConnectionString(withoutDatabase));
            if (unopened)
                return connection;
            try
            {
                // Only SqlException is wrapped. The failed connection is disposed first, and the
                // new exception records which open info failed.
                connection.Open();
            }
            catch (SqlException ex)
            {
                connection.Dispose();
                throw new SqlExceptionWithOpenInfo(this, ex);
            }
            return connection;
        }

        /// <summary>
        /// For example "Northwind (SQLPROD01)".
        /// </summary>
        internal override string GetDisplayName()
        {
            var server = ServerName;
            var database = Database;
            // A connection string overrides the separate fields, so "Data Source=SRV;Initial
            // Catalog=Sales" shows as "Sales (SRV)".
            if (HasConnString)
            {
                var builder = new SqlConnectionStringBuilder(ConnString);
                server = builder.DataSource;
                database = builder.InitialCatalog;
            }
            // With no server, only the database name is returned, for example "Sales".
            return string.IsNullOrEmpty(server) ? database : $"{database} ({server})";
        }

        /// <summary>
        /// Runs sql, giving every result set; cancellationTokenSource cancels it; the server's messages go to onMessage.
        /// </summary>
        internal override DataSetState StartOperation(string sql, CancellationTokenSource cancellationTokenSource, Action<string> onMessage)
        {
            // Opens with the database and disposes the connection once Run returns. A failed open
            // raises SqlExceptionWithOpenInfo.
            using (var connection = OpenConnection())
            {
                // The handler is attached before the script runs, so messages printed during the
                // run reach onMessage.
                if (onMessage != null && connection is SqlConnection sqlConnection)
                    sqlConnection.InfoMessage += (sender, e) => onMessage(e.Message);
                // A null token source runs the script without cancellation.
                var dataSet = new AccdbMerge.ViewModel.DiffQueryRunner().Run(connection, sql, cancellationTokenSource?.Token ?? CancellationToken.None);
                // Each call takes the next revision: the first operation gets 1 and the next gets
                // 2, so a larger revision marks a later operation.
                return new DataSetState { Data = dataSet, Revision = Interlocked.Increment(ref operationCount) };
            }
        }

        /// <summary>
        /// The path of an .acdms file or a connection string with a data source; else null.
        /// </summary>
        internal static ProjectOpenInfo FromClipboardText(string text)
        {
            // Strips whitespace, then surrounding double quotes, then whitespace again. For
            // example, '  "Server=db1;Database=Sales"  ' becomes Server=db1;Database=Sales. Blank
            // or null text gives null.
            var value = (text ?? string.Empty).Trim().Trim('"').Trim();
            if (value.Length == 0)
                return null;
            // The extension is matched case-insensitively. A path to a file that does not exist
            // gives null instead of an exception.
            if (value.EndsWith(AccdbMerge.Common.Acdms.Extension, StringComparison.OrdinalIgnoreCase))
                return System.IO.File.Exists(value) ? AccdbMerge.Common.Acdms.Load(value).ToOpenInfo() : null;
            try
            {
                // Malformed text throws ArgumentException in the builder, which is caught below.
                // Well-formed text with no data source, such as "Database=Sales", also gives null.
                // The trimmed text itself is stored as ConnString.
                return string.IsNullOrEmpty(new SqlConnectionStringBuilder(value).DataSource) ? null
                    : new ProjectOpenInfo { ConnString = value };
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Maps a type name to the spellings accepted for it, for example "proc" and "sp" for
        /// storedprocedures.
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
        /// Further accepted spellings, kept as one flat list with no type name attached.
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
        /// Each switch array holds the accepted long and short forms of one option, for example
        /// "-dbname", "-db" and "-d".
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
    /// Carries the open info whose connection failed, next to the original SQL error.
    /// </summary>
    public class SqlExceptionWithOpenInfo : System.Exception
    {
        private ProjectOpenInfo openInfo;
        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public ProjectOpenInfo OpenInfo { get; private set; }

        /// <summary>
        /// The message is the SQL error's, so the user sees what the server said.
        /// </summary>
        public SqlExceptionWithOpenInfo(ProjectOpenInfo openInfo, System.Exception innerException)
            : base(innerException.Message, innerException)
        {
            OpenInfo = openInfo;
        }
    }
}
