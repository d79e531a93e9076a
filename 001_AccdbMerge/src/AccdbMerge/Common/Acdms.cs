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
	}
}
