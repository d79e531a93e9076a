/*
 * Binds the settings view model and hands it the window's Close, so the view model can close the
 * window.
 */
using AccdbMerge.Common;
using GarmeZo.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
	public partial class SettingsWindow : Window
	{
		public SettingsWindow(ViewModel.SettingsWindow viewModel)
		{
			viewModel.Close = Close;
			DataContext = viewModel;
			InitializeComponent();
		}
	}
}
