/*
 * Code-behind whose hyperlinks open through the shell's default handler instead of navigating
 * inside the control.
 */
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace AccdbMerge.View
{
	public partial class WhatsNewView : UserControl
	{
		public WhatsNewView()
		{
			InitializeComponent();
		}

		void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
			// Marking the event handled stops the control's own navigation.
			e.Handled = true;
		}
	}
}
