using GarmeZo.Updates;
using static GarmeZo.Updates.LicenseResponse;

/// <summary>
/// Activating a licence key: the licence server is asked, and a key it accepts is kept only when
/// it also reads as valid.
/// </summary>
static class LicenseActivation
{
	/// <summary>
	/// Sends the key and e-mail address to the licence server. An accepted key that reads as valid
	/// goes into the licence settings; otherwise the settings stay as they are.
	/// </summary>
	internal static LicenseResponse Activate(ILicenseSource source, string key, string email, AccdbMerge.Common.Settings.LicenseSettings settings)
	{
		var response = LicenseServer.Activate(AppId.Mssql, key, email);
		if (response.Status != ResponseStatus.Activated)
			return response;
		source.TryReadLicense(key, out string owner, out bool isValid, out System.DateTime expiry, out int count);
		if (!isValid)
			return new LicenseResponse { Status = ResponseStatus.Refused, Message = "The licence key is not valid." };
		settings.Key = key;
		return response;
	}
}
