using System.Windows.Controls;

namespace AccdbMerge.View
{
	/// <summary>
	/// The compare options of a text diff.
	/// </summary>
	public partial class TextCompareSettingsView : UserControl
	{
		public TextCompareSettingsView()
		{
			InitializeComponent();
		}
	}
}
