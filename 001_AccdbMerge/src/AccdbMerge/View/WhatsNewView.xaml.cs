using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace AccdbMerge.View
{
	/// <summary>
	/// Shows the update check's result of a what's-new tab.
	/// </summary>
	public partial class WhatsNewView : UserControl
	{
		public WhatsNewView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The download and what's-new links open in the browser.
		/// </summary>
		void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
			e.Handled = true;
		}
	}
}
