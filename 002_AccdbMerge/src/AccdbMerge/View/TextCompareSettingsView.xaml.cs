/*
 * Code-behind that only loads the XAML of a settings user control.
 */
using System.Windows.Controls;

namespace AccdbMerge.View
{
	public partial class TextCompareSettingsView : UserControl
	{
		public TextCompareSettingsView()
		{
			InitializeComponent();
		}
	}
}
