using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.Common;
using GarmeZo.Updates;

interface IConfirmDialog
{
	/// <summary>
	/// When canCancel is false the dialog offers only a way to acknowledge.
	/// </summary>
	void ConfirmAction(bool canCancel, bool isWarning, string message);
}

interface ILicenseSource
{
	string GetLicenseKey();
	string GetLicenseOwner();
	/// <summary>
	/// Reads the key without throwing; isValid says whether owner, expiry and count hold anything
	/// meaningful.
	/// </summary>
	void TryReadLicense(string key, out string owner, out bool isValid, out DateTime expiry, out int count);
}

partial class ServerConnectionInfo : ILicenseSource
{
	private string serverName;
}

static class PathHelper
{
	static string basePath;
}
