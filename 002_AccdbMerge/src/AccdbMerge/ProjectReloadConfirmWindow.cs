using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public class ProjectReloadConfirmWindow : Window
    {
        /// <summary>
        /// With the system menu removed, the window closes only through its own choices.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private readonly ViewModel.ProjectReloadConfirm viewModel;

        internal StackPanel root;
        internal RadioButton firstRadio;
        internal RadioButton secondRadio;
        internal Hyperlink firstLink;
        internal Hyperlink secondLink;

        /// <summary>
        /// Reads the window style so the system-menu bit can be cleared before it is written back.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Which of the two reload options was chosen.
        /// </summary>
        public ViewModel.ProjectReloadConfirm.Result Result { get; private set; }
    }
}
