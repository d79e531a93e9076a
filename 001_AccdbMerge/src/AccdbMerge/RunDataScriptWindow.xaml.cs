/*
 * Bound to a merge execution view model and owned by the main window when there is one, so it
 * stays above it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GarmeZo.Data;
using GarmeZo.Updates;
using GarmeZo.View;

namespace AccdbMerge
{
	public partial class RunDataScriptWindow : Window
	{
		internal RunDataScriptWindow(MergeExecutionViewModel viewModel)
		{
			DataContext = viewModel;
			Owner = Application.Current?.MainWindow;
			InitializeComponent();
		}

		void OnClose(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
