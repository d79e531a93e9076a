/*
 * Dialog for an ID remap merge, owned by the application's main window. OK closes with the view
 * model's accepted result, but only when the view model allows it. Cancel closes and keeps the
 * IsOk false result set at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public partial class IdRemapMergeWindow : Window
    {
        private readonly ViewModel.IdRemapMerge viewModel;

        public ViewModel.IdRemapMerge.Result Result { get; private set; }

        public IdRemapMergeWindow(ViewModel.IdRemapMerge viewModel)
        {
            this.viewModel = viewModel;
            Result = new ViewModel.IdRemapMerge.Result { IsOk = false };
            DataContext = viewModel;
            // Stays null when there is no current application.
            Owner = Application.Current?.MainWindow;
            InitializeComponent();
        }

        void OnOk(object sender, RoutedEventArgs e)
        {
            // While CanOk is false, OK leaves the window open and the result unchanged.
            if (!viewModel.CanOk)
                return;
            Result = viewModel.Accept();
            DialogResult = true;
        }

        void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
