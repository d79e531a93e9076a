using GarmeZo.Updates;
using static GarmeZo.Updates.LicenseResponse;

static class LicenseActivation
{
	/// <summary>
	/// A key the server accepts is kept only when it also reads as valid.
	/// </summary>
	internal static LicenseResponse Activate(ILicenseSource source, string key, string email,
		AccdbMerge.Common.Settings.LicenseSettings settings)
	{
		if (!LicenseServer.Activate(AppId.Mssql.ToString(), key, email, out string message))
			return new LicenseResponse { Status = ResponseStatus.Refused, Message = message };
		source.TryReadLicense(key, out string owner, out bool isValid, out System.DateTime expiry, out int count);
		if (!isValid)
			return new LicenseResponse { Status = ResponseStatus.Refused, Message = "The licence key is not valid." };
		settings.Key = key;
		return new LicenseResponse { Status = ResponseStatus.Activated, Message = message };
	}
}
