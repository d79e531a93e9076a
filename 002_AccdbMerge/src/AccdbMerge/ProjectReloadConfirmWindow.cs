/*
 * Modal question of whether to reload a project. Two radio buttons choose between
 * ProjectReloadOption.Reload and LeaveClosed and write the choice into the view model. OK returns
 * the view model's result and Cancel the default, each closing the window through DialogResult.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GarmeZo.Common.SettingOptions;

namespace AccdbMerge
{
    public partial class ProjectReloadConfirmWindow : Window
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private readonly ViewModel.ProjectReloadConfirm viewModel;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public ViewModel.ProjectReloadConfirm.Result Result { get; private set; }

        /// <summary>The one the view model holds starts checked.</summary>
        public ProjectReloadConfirmWindow(ViewModel.ProjectReloadConfirm viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            Result = ViewModel.ProjectReloadConfirm.Result.Default;
            InitializeComponent();
            // Any option other than LeaveClosed checks the first radio; for example, Reload checks
            // the first radio and clears the second.
            firstRadio.IsChecked = viewModel.Option != ProjectReloadOption.LeaveClosed;
            secondRadio.IsChecked = !firstRadio.IsChecked;
            // Attached after the initial check, so setting IsChecked above cannot overwrite the
            // view model's option, for instance by turning an option other than Reload and
            // LeaveClosed into Reload.
            firstRadio.Checked += (s, e) => viewModel.Option = ProjectReloadOption.Reload;
            secondRadio.Checked += (s, e) => viewModel.Option = ProjectReloadOption.LeaveClosed;
            SystemMenu.Remove(this, GetWindowLong, SetWindowLong);
        }

        void OnOk(object sender, RoutedEventArgs e)
        {
            Result = viewModel.GetResult();
            DialogResult = true;
        }

        void OnCancel(object sender, RoutedEventArgs e)
        {
            Result = ViewModel.ProjectReloadConfirm.Result.Default;
            DialogResult = false;
        }
    }
}
