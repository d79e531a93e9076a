using System;
using System.Runtime.Serialization;

namespace AccdbMerge.Common
{
	/// <summary>
	/// The contract name and namespace are part of the stored format, so changing them stops
	/// existing files from loading.
	/// </summary>
	[DataContract(Name = "Msdbs", Namespace = "http://vendor.example/mssql/msdbs/v1")]
	public class Acdms
	{
		string filePath;

		/// <summary>
		/// With EmitDefaultValue false, a member left at its default (0 or null) is not written at
		/// all.
		/// </summary>
		[DataMember(Name = "Version", EmitDefaultValue = false)]
		public int Version;

		[DataMember(Name = "ServerName", EmitDefaultValue = false)]
		public string ServerName;

		[DataMember(Name = "UserName", EmitDefaultValue = false)]
		public string UserName;

		/// <summary>
		/// Both a plain and an encrypted password field exist in the stored format.
		/// </summary>
		[DataMember(Name = "Password", EmitDefaultValue = false)]
		public string Password;

		[DataMember(Name = "EncryptedPassword", EmitDefaultValue = false)]
		public string EncryptedPassword;

		[DataMember(Name = "Database", EmitDefaultValue = false)]
		public string Database;

		/// <summary>
		/// The version this program writes.
		/// </summary>
		internal const int CurrentVersion = 1;

		/// <summary>
		/// The file extension of a saved connection.
		/// </summary>
		internal const string Extension = ".acdms";

		/// <summary>
		/// The file the connection was read from or written to.
		/// </summary>
		internal string FilePath { get => filePath; set => filePath = value; }

		/// <summary>
		/// The connection of one side as the file keeps it: server, database, and for SQL Server
		/// Authentication the user and, when passwords are saved, the password. A file without a
		/// user name stands for Windows Authentication.
		/// </summary>
		internal static Acdms FromOpenInfo(MssqlMerge.Data.ProjectOpenInfo info, bool savePassword) => new Acdms
		{
			Version = CurrentVersion,
			ServerName = info.ServerName,
			Database = info.Database,
			UserName = info.Authentication == MssqlMerge.Data.Authentication.SqlServer ? info.UserName : null,
			Password = info.Authentication == MssqlMerge.Data.Authentication.SqlServer && savePassword ? info.Password : null,
		};

		/// <summary>
		/// The open info the file describes; its FilePath is the file.
		/// </summary>
		internal MssqlMerge.Data.ProjectOpenInfo ToOpenInfo() => new MssqlMerge.Data.ProjectOpenInfo
		{
			ServerName = ServerName,
			Database = Database,
			Authentication = string.IsNullOrEmpty(UserName) ? MssqlMerge.Data.Authentication.Windows : MssqlMerge.Data.Authentication.SqlServer,
			UserName = UserName,
			Password = Password,
			FilePath = FilePath,
			OpenedWithSavePasswords = Password != null,
		};

		/// <summary>
		/// Writes the connection to the file as the data contract XML.
		/// </summary>
		internal void Save(string path)
		{
			using (var stream = System.IO.File.Create(path))
				new DataContractSerializer(typeof(Acdms)).WriteObject(stream, this);
			FilePath = path;
		}

		/// <summary>
		/// Reads a connection file written by Save.
		/// </summary>
		internal static Acdms Load(string path)
		{
			using (var stream = System.IO.File.OpenRead(path))
			{
				var acdms = (Acdms)new DataContractSerializer(typeof(Acdms)).ReadObject(stream);
				acdms.FilePath = path;
				return acdms;
			}
		}
	}
}
