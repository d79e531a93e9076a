/*
 * Declares the confirmation and licence-source interfaces and ServerConnectionInfo as a licence
 * source. It reads the key from settings and gets the owner through TryReadLicense.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.Common;
using GarmeZo.Updates;

interface IConfirmDialog
{
	void ConfirmAction(bool canCancel, bool isWarning, string message);
}

interface ILicenseSource
{
	string GetLicenseKey();
	string GetLicenseOwner();
	void TryReadLicense(string key, out string owner, out bool isValid, out DateTime expiry, out int count);
}

partial class ServerConnectionInfo : ILicenseSource
{
	private string serverName;

	public string GetLicenseKey()
	{
		// Null when the settings hold no licence.
		return AccdbMerge.Common.Settings.Instance.License?.Key;
	}

	public string GetLicenseOwner()
	{
		// The owner is returned only when the licence reads as valid; otherwise the result is
		// null.
		TryReadLicense(GetLicenseKey(), out string owner, out bool isValid, out DateTime expiry, out int count);
		return isValid ? owner : null;
	}

	/// <summary>
	/// There is no key format to read, so every key is reported as not valid.
	/// </summary>
	public void TryReadLicense(string key, out string owner, out bool isValid, out DateTime expiry, out int count)
	{
		owner = null;
		isValid = false;
		expiry = DateTime.MinValue;
		count = 0;
	}
}

static class PathHelper
{
	static string basePath;
}
