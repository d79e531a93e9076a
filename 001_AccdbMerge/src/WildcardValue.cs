using System.Data.Common;
using MssqlMerge.Data;
using GarmeZo.Data;

partial class WildcardValue : ILicenseSource
{
	/// <summary>
	/// This value matches any name.
	/// </summary>
	internal const string Wildcard = "*";

	/// <summary>
	/// The licence is read by ServerConnectionInfo; this class hands the calls on to it.
	/// </summary>
	readonly ILicenseSource licenseSource = new ServerConnectionInfo();

	public string GetLicenseKey()
	{
		return licenseSource.GetLicenseKey();
	}

	public string GetLicenseOwner()
	{
		return licenseSource.GetLicenseOwner();
	}

	public void TryReadLicense(string key, out string owner, out bool isValid, out System.DateTime expiry, out int count)
	{
		licenseSource.TryReadLicense(key, out owner, out isValid, out expiry, out count);
	}
}
