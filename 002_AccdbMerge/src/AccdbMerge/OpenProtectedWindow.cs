using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public partial class OpenProtectedWindow : Window
    {
        /// <summary>
        /// Saved pair of recent connections whose left and right settings fill this window.
        /// </summary>
        private Common.Settings.RecentPair recentPair;

        /// <summary>
        /// The dialog for the view model: the radio buttons set each side's authentication, and
        /// the view model's close request ends the dialog with its result.
        /// </summary>
        public OpenProtectedWindow(ViewModel.OpenProtectedWindow viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
            leftFirstRadio.IsChecked = viewModel.AuthenticationLeft == MssqlMerge.Data.Authentication.Windows;
            leftSecondRadio.IsChecked = viewModel.AuthenticationLeft == MssqlMerge.Data.Authentication.SqlServer;
            rightFirstRadio.IsChecked = viewModel.AuthenticationRight == MssqlMerge.Data.Authentication.Windows;
            rightSecondRadio.IsChecked = viewModel.AuthenticationRight == MssqlMerge.Data.Authentication.SqlServer;
            leftFirstRadio.Checked += (s, e) => viewModel.AuthenticationLeft = MssqlMerge.Data.Authentication.Windows;
            leftSecondRadio.Checked += (s, e) => viewModel.AuthenticationLeft = MssqlMerge.Data.Authentication.SqlServer;
            rightFirstRadio.Checked += (s, e) => viewModel.AuthenticationRight = MssqlMerge.Data.Authentication.Windows;
            rightSecondRadio.Checked += (s, e) => viewModel.AuthenticationRight = MssqlMerge.Data.Authentication.SqlServer;
            viewModel.CloseRequested += ok => DialogResult = ok;
        }
    }
}
