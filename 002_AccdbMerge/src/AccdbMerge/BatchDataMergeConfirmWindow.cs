/*
 * Modal confirmation dialog for a batch data merge, bound to the given view model. Result starts
 * as the view model's default, becomes the view model's result on OK, and goes back to the default
 * on Cancel. Setting DialogResult in either handler closes the window and ends ShowDialog with
 * that value.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public partial class BatchDataMergeConfirmWindow : Window
    {
        /// <summary>
        /// Win32 index of the window style slot read by GetWindowLong, and the style bit for the
        /// title-bar system menu.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private readonly ViewModel.BatchDataMergeConfirm viewModel;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public ViewModel.BatchDataMergeConfirm.Result Result { get; private set; }

        public BatchDataMergeConfirmWindow(ViewModel.BatchDataMergeConfirm viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            Result = ViewModel.BatchDataMergeConfirm.Result.Default;
            InitializeComponent();
            SystemMenu.Remove(this, GetWindowLong, SetWindowLong);
        }

        void OnOk(object sender, RoutedEventArgs e)
        {
            Result = viewModel.GetResult();
            DialogResult = true;
        }

        void OnCancel(object sender, RoutedEventArgs e)
        {
            Result = ViewModel.BatchDataMergeConfirm.Result.Default;
            DialogResult = false;
        }
    }
}
