using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;

namespace AccdbMerge.View
{
	public class BatchDataDiffView : UserControl
	{
		internal Grid RootGrid;
		internal Button RunButton;
		internal TextBlock StatusText;
		internal Hyperlink SelectLink;
		internal TextBlock CountText;
		internal DataGrid ResultGrid;
	}
}
