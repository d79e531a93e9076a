/*
 * Modal confirmation before a data export. OK takes the result the view model returns on
 * accepting, and Cancel builds a result with IsOk false. Each then closes the window by setting
 * DialogResult, which ends ShowDialog with that value.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public partial class DataExportConfirmWindow : Window
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private readonly ViewModel.DataExportConfirm viewModel;


        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Not assigned in the constructor, so until either handler runs it holds the type's
        /// default value rather than a cancel result.
        /// </summary>
        public ViewModel.DataExportConfirm.Result Result { get; private set; }

        public DataExportConfirmWindow(ViewModel.DataExportConfirm viewModel)
        {
            this.viewModel = viewModel;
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
            // IsOk false marks the cancel; the other members keep their defaults.
            Result = new ViewModel.DataExportConfirm.Result { IsOk = false };
            DialogResult = false;
        }
    }
}
