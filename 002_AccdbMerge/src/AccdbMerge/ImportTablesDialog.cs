/*
 * A modal window bound to an ImportTablesWindow view model, with the data context and owner set
 * before the XAML loads. OK and Cancel set DialogResult, which closes a window shown with
 * ShowDialog.
 */
using System.Windows;

namespace AccdbMerge
{
    public partial class ImportTablesDialog : Window
    {
        public ImportTablesDialog(ViewModel.ImportTablesWindow viewModel)
        {
            DataContext = viewModel;
            Owner = Application.Current?.MainWindow;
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
