/*
 * Shows the current licence key and what the licence source reports for it: the owner, expiry and
 * user count when the key is valid, or otherwise why it is not. Activate opens LicenseWindow with
 * the typed key and refreshes the display when that window closes.
 */
using AccdbMerge.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GarmeZo.Updates;

namespace AccdbMerge
{
	public partial class LicenseInfo : Window, IDialogWindow
	{
		readonly ILicenseSource licenseSource;

		internal LicenseInfo(ILicenseSource licenseSource)
		{
			this.licenseSource = licenseSource;
			InitializeComponent();
			ShowLicense();
		}

		void ShowLicense()
		{
			var key = licenseSource.GetLicenseKey();
			licenseSource.TryReadLicense(key, out string owner, out bool isValid, out System.DateTime expiry, out int count);
			ProductText.Text = App.ApplicationName;
			// The label shows a placeholder when there is no key, while the text box gets the raw
			// key.
			KeyValueText.Text = string.IsNullOrEmpty(key) ? "(none)" : key;
			KeyTextBox.Text = key;
			TitleText.Text = isValid ? "Licensed to " + owner
				: string.IsNullOrEmpty(key) ? "No licence key" : "The licence key is not valid";
			ExpiryText.Text = isValid ? "Expires: " + expiry.ToShortDateString() : string.Empty;
			UsageText.Text = isValid ? "Users: " + count : string.Empty;
		}

		void OnActivate(object sender, RoutedEventArgs e)
		{
			new LicenseWindow(licenseSource, KeyTextBox.Text) { Owner = this }.ShowDialog();
			ShowLicense();
		}

		void OnClose(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
