using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
	public class QueryKeyFieldsWindow : Window
	{
		/// <summary>
		/// The view model behind this window.
		/// </summary>
		AccdbMerge.ViewModel.QueryKeyFieldsWindow viewModel;

		internal StackPanel ButtonPanel;
		internal TextBlock PromptText;
		internal ListBox FieldList;
		internal Hyperlink OkLink;
		internal Hyperlink CancelLink;
	}
}
