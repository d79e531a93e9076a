/*
 * Activates a licence key together with an email address; the dialog result is true only after a
 * successful activation. A failure is shown in a message box and the window stays open for another
 * try.
 */
using AccdbMerge.Common;
using GarmeZo.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GarmeZo.Updates;
using static GarmeZo.Updates.LicenseResponse;

namespace AccdbMerge
{
	public partial class LicenseWindow : Window , IDialogWindow
	{
		ILicenseSource licenseSource;
		string licenseKey;
		/// <summary>
		/// Stays false until activation succeeds; OnClose reads it to set DialogResult.
		/// </summary>
		object result = false;
		/// <summary>
		/// Set by the first OnClose, so a later call does not set DialogResult a second time.
		/// </summary>
		bool isClosing;

		internal LicenseWindow(ILicenseSource licenseSource, string licenseKey)
		{
			this.licenseSource = licenseSource;
			this.licenseKey = licenseKey;
			InitializeComponent();
			KeyTextBox.Text = licenseKey;
			EmailTextBox.Text = Settings.Instance.Misc?.Email;
		}

		/// <summary>Only an activated key is kept; then the settings are saved and the window closes.</summary>
		void OnActivate(object sender, RoutedEventArgs e)
		{
			licenseKey = KeyTextBox.Text?.Trim();
			var response = LicenseActivation.Activate(licenseSource, licenseKey, EmailTextBox.Text, Settings.Instance.License);
			if (response.Status != ResponseStatus.Activated)
			{
				AppMessageBox.Block("License", response.Message);
				return;
			}
			// Settings are saved only on success, after which the window closes with a true
			// result.
			Program.SaveSettings(true);
			result = true;
			OnClose(sender, e);
		}

		void OnSubmit(object sender, RoutedEventArgs e)
		{
			LicenseServer.Activate(AppId.Mssql.ToString(), null, EmailTextBox.Text, out string message);
			AppMessageBox.Block("License", message);
		}

		void OnClose(object sender, RoutedEventArgs e)
		{
			if (isClosing)
				return;
			isClosing = true;
			DialogResult = result is bool activated && activated;
		}
	}
}
