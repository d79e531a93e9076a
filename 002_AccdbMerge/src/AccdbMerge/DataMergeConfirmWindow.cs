/*
 * Modal confirmation before a data merge. Result starts as the view model's default, OK replaces
 * it with what the view model returns on accepting, and Cancel puts the default back. Each handler
 * then closes the window through DialogResult.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public partial class DataMergeConfirmWindow : Window
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private readonly ViewModel.DataMergeConfirm viewModel;


        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public ViewModel.DataMergeConfirm.Result Result { get; private set; }

        public DataMergeConfirmWindow(ViewModel.DataMergeConfirm viewModel)
        {
            this.viewModel = viewModel;
            // Set before InitializeComponent so the default holds whenever neither handler has
            // run.
            Result = ViewModel.DataMergeConfirm.Result.Default;
            DataContext = viewModel;
            InitializeComponent();
            SystemMenu.Remove(this, GetWindowLong, SetWindowLong);
        }

        void OnOk(object sender, RoutedEventArgs e)
        {
            Result = viewModel.Accept();
            DialogResult = true;
        }

        void OnCancel(object sender, RoutedEventArgs e)
        {
            // Cancel takes nothing from the view model; it only restores the default.
            Result = ViewModel.DataMergeConfirm.Result.Default;
            DialogResult = false;
        }
    }
}
