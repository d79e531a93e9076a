/*
 * Modal dialog shown when a batch object script fails, asking whether to go on. Proceed and Stop
 * both ask the view model for a result, passing true or false, then close the window with the
 * matching DialogResult. The copy button puts the message box text on the clipboard.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public partial class BatchObjectScriptErrorWindow : Window
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private readonly ViewModel.BatchObjectScriptError viewModel;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public ViewModel.BatchObjectScriptError.Result Result { get; private set; }

        public BatchObjectScriptErrorWindow(ViewModel.BatchObjectScriptError viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            // Kept as long as neither Proceed nor Stop has run.
            Result = ViewModel.BatchObjectScriptError.Result.Default;
            InitializeComponent();
            SystemMenu.Remove(this, GetWindowLong, SetWindowLong);
        }

        void OnProceed(object sender, RoutedEventArgs e)
        {
            Result = viewModel.GetResult(true);
            DialogResult = true;
        }

        void OnStop(object sender, RoutedEventArgs e)
        {
            Result = viewModel.GetResult(false);
            DialogResult = false;
        }

        void OnCopy(object sender, RoutedEventArgs e)
        {
            // Clipboard.SetText rejects null, so a null text is copied as an empty string.
            Clipboard.SetText(messageBox.Text ?? string.Empty);
        }
    }
}
