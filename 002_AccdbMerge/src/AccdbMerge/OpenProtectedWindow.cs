/*
 * Dialog for opening connections on a left and a right side. Each side has a pair of radio buttons
 * for Windows or SQL Server authentication, kept in step with the view model in both directions.
 * The view model closes the window by raising CloseRequested with the dialog result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MssqlMerge.Data;

namespace AccdbMerge
{
    public partial class OpenProtectedWindow : Window
    {
        private Common.Settings.RecentPair recentPair;

        public OpenProtectedWindow(ViewModel.OpenProtectedWindow viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
            // The radios are set from the view model before the Checked handlers are attached, so
            // this first setting does not write back into the view model.
            leftFirstRadio.IsChecked = viewModel.AuthenticationLeft == Authentication.Windows;
            leftSecondRadio.IsChecked = viewModel.AuthenticationLeft == Authentication.SqlServer;
            rightFirstRadio.IsChecked = viewModel.AuthenticationRight == Authentication.Windows;
            rightSecondRadio.IsChecked = viewModel.AuthenticationRight == Authentication.SqlServer;
            leftFirstRadio.Checked += (s, e) => viewModel.AuthenticationLeft = Authentication.Windows;
            leftSecondRadio.Checked += (s, e) => viewModel.AuthenticationLeft = Authentication.SqlServer;
            rightFirstRadio.Checked += (s, e) => viewModel.AuthenticationRight = Authentication.Windows;
            rightSecondRadio.Checked += (s, e) => viewModel.AuthenticationRight = Authentication.SqlServer;
            // Setting DialogResult closes the window and ends ShowDialog with that value.
            viewModel.CloseRequested += ok => DialogResult = ok;
            // A loaded .acdms or clipboard connection changes the authentication: the radios follow it.
            viewModel.PropertyChanged += (s, e) => {
                leftFirstRadio.IsChecked = viewModel.AuthenticationLeft == Authentication.Windows;
                leftSecondRadio.IsChecked = viewModel.AuthenticationLeft == Authentication.SqlServer;
                rightFirstRadio.IsChecked = viewModel.AuthenticationRight == Authentication.Windows;
                rightSecondRadio.IsChecked = viewModel.AuthenticationRight == Authentication.SqlServer; };
        }
    }
}
