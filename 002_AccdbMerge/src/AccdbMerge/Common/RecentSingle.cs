/*
 * Stores one recently used database connection as a data contract, so it can be written to
 * settings and read back, and builds a connection string from it on demand. The stored members are
 * server, database, user, authentication mode, password, connection string and source type, and
 * Server and Username are aliases over ServerName and UserName. GetConnectionString copies these
 * values into a new ProjectOpenInfo and lets it build the string, so a stored member reaches the
 * connection string only if ToOpenInfo copies it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using AccdbMerge.ViewModel;
using GarmeZo.Common;
using MssqlMerge.Data;
using MssqlMerge.Properties;

namespace AccdbMerge.Common
{
    [DataContract(Namespace = "http://settings.example/mssql/settings/v1", Name = "RecentSingle")]
    public class RecentSingle : IRecentSingle
    {
        private string server_name;
        private string database;
        private string username;
        private string tooltip_caption;
        private Authentication auth;
        private string password;
        private string _ConnString;
        private RelayCommand cmd_open_recent;

        /// <summary>
        /// EmitDefaultValue = false leaves a member out of the serialized output while it is null,
        /// or while an enum holds its default value, so an entry saved without a password carries
        /// no Password element at all.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string ServerName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Database { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string UserName { get; set; }
        [DataMember(EmitDefaultValue = false)]
        public Authentication Authentication { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string Password { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string ConnString { get; set; }
        
        

        public bool HasConnString { get; }

        public bool HasSavedSettingsFile { get; }

        public string TooltipCaption { [MethodImpl(MethodImplOptions.NoInlining)] get; }
        
        public ICommand CmdOpenRecent { get; }

        /// <summary>A password not saved is left out of the stored connection string too.</summary>
        public bool RequiresPassword => this.Sa && string.IsNullOrEmpty(this.Password);

        [DataMember(EmitDefaultValue = false)]
        public DataSourceType Type { get; set; }

        public string Server { get => this.ServerName; set => this.ServerName = value; }

        public string Username { get => this.UserName; set => this.UserName = value; }

        /// <summary>
        /// Only SQL Server authentication counts here, and RequiresPassword depends on it, so any
        /// other mode never reports a missing password.
        /// </summary>
        public bool Sa => this.Authentication == Authentication.SqlServer;

        public bool IsType(DataSourceType type) => this.Type == type;

        /// <summary>
        /// Compares by plain equality with Type, the same as IsType.
        /// </summary>
        public bool HasType(DataSourceType type) => this.IsType(type);

        public string GetConnectionString() => this.ToOpenInfo().GetConnectionString();

        internal ProjectOpenInfo ToOpenInfo() => new ProjectOpenInfo
        {
            ServerName = this.ServerName,
            Authentication = this.Authentication,
            UserName = this.UserName,
            Password = this.Password,
            Database = this.Database,
            ConnString = this.ConnString,
        };
    }
}
