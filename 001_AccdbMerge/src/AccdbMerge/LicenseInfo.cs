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

		/// <summary>
		/// Shows the key kept in the settings and what the licence check reads from it.
		/// </summary>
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
			KeyValueText.Text = string.IsNullOrEmpty(key) ? "(none)" : key;
			KeyTextBox.Text = key;
			TitleText.Text = isValid ? "Licensed to " + owner : string.IsNullOrEmpty(key) ? "No licence key" : "The licence key is not valid";
			ExpiryText.Text = isValid ? "Expires: " + expiry.ToShortDateString() : string.Empty;
			UsageText.Text = isValid ? "Users: " + count : string.Empty;
		}

		/// <summary>
		/// Opens the activation with the key typed here; afterwards the settings' key is shown again.
		/// </summary>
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
