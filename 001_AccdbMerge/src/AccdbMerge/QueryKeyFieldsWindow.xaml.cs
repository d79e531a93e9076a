/*
 * A dialog bound to the given view model. OK and Cancel set DialogResult, which closes a window
 * opened with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
	public partial class QueryKeyFieldsWindow : Window
	{
		AccdbMerge.ViewModel.QueryKeyFieldsWindow viewModel;

		public QueryKeyFieldsWindow(AccdbMerge.ViewModel.QueryKeyFieldsWindow viewModel)
		{
			this.viewModel = viewModel;
			DataContext = viewModel;
			InitializeComponent();
		}

		void OnOk(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		void OnCancel(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}
	}
}
