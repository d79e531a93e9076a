/*
 * Describes a SQL Server connection that is saved to and loaded from .acdms files with
 * DataContractSerializer. FromOpenInfo builds it from the app's open info and stores either no
 * password, a plain one, or one protected with DPAPI for the current Windows user. ToOpenInfo
 * reverses this and unprotects the password when needed. FilePath is not serialized; Save and Load
 * set it.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using MssqlMerge.Data;

namespace AccdbMerge.Common
{
	/// <summary>
	/// The contract name and namespace are written into the XML, so changing them stops existing
	/// files from loading.
	/// </summary>
	[DataContract(Name = "Msdbs", Namespace = "http://vendor.example/mssql/msdbs/v1")]
	public class Acdms
	{
		string filePath;

		[DataMember(Name = "Version", EmitDefaultValue = false)]
		public int Version;

		[DataMember(Name = "ServerName", EmitDefaultValue = false)]
		public string ServerName;

		/// <summary>
		/// Left out of the file when null; ToOpenInfo treats a null or empty user name as Windows
		/// authentication.
		/// </summary>
		[DataMember(Name = "UserName", EmitDefaultValue = false)]
		public string UserName;

		/// <summary>
		/// Written only when passwords are saved without encryption; ToOpenInfo prefers it over
		/// EncryptedPassword.
		/// </summary>
		[DataMember(Name = "Password", EmitDefaultValue = false)]
		public string Password;

		/// <summary>
		/// Base64 of DPAPI output; only the same Windows user can unprotect it, and for anyone else
		/// Unprotect throws.
		/// </summary>
		[DataMember(Name = "EncryptedPassword", EmitDefaultValue = false)]
		public string EncryptedPassword;

		[DataMember(Name = "Database", EmitDefaultValue = false)]
		public string Database;

		internal const int CurrentVersion = 1;

		internal const string Extension = ".acdms";

		internal string FilePath { get => filePath; set => filePath = value; }

		/// <summary>A file without a user name stands for Windows Authentication; the password only when passwords are
		/// saved, encrypted for the current Windows user when asked.
		/// A connection string gives its server, database and login.</summary>
		internal static Acdms FromOpenInfo(ProjectOpenInfo info, bool savePassword, bool encrypt = false) =>
			info.HasConnString ? FromOpenInfo(FromConnString(info.ConnString), savePassword, encrypt) : new Acdms
		{
			Version = CurrentVersion,
			ServerName = info.ServerName,
			Database = info.Database,
			UserName = info.Authentication == Authentication.SqlServer ? info.UserName : null,
			Password = info.Authentication == Authentication.SqlServer && savePassword && !encrypt ? info.Password : null,
			EncryptedPassword = info.Authentication == Authentication.SqlServer && savePassword && encrypt
				&& info.Password != null
				? Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(info.Password), null,
					DataProtectionScope.CurrentUser)) : null,
		};

		/// <summary>
		/// Integrated security selects Windows authentication; the user name and password are
		/// copied over in either case.
		/// </summary>
		internal static ProjectOpenInfo FromConnString(string connString)
		{
			var builder = new System.Data.SqlClient.SqlConnectionStringBuilder(connString);
			return new ProjectOpenInfo { ServerName = builder.DataSource, Database = builder.InitialCatalog,
				UserName = builder.UserID, Password = builder.Password,
				Authentication = builder.IntegratedSecurity ? Authentication.Windows : Authentication.SqlServer };
		}

		/// <summary>
		/// OpenedWithSavePasswords is true when the file carried a password in either form;
		/// RecentHelper reads it to decide whether to keep the password in the recent list.
		/// </summary>
		internal ProjectOpenInfo ToOpenInfo() => new ProjectOpenInfo
		{
			ServerName = ServerName,
			Database = Database,
			Authentication = string.IsNullOrEmpty(UserName) ? Authentication.Windows : Authentication.SqlServer,
			UserName = UserName,
			Password = Password ?? (EncryptedPassword == null ? null
				: Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(EncryptedPassword), null,
					DataProtectionScope.CurrentUser))),
			FilePath = FilePath,
			OpenedWithSavePasswords = Password != null || EncryptedPassword != null,
		};

		/// <summary>
		/// File.Create truncates an existing file; FilePath changes only after the write has
		/// succeeded.
		/// </summary>
		internal void Save(string path)
		{
			using (var stream = System.IO.File.Create(path))
				new DataContractSerializer(typeof(Acdms)).WriteObject(stream, this);
			FilePath = path;
		}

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
