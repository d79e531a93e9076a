using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public class BatchObjectScriptErrorWindow : Window
    {
        /// <summary>
        /// Index and bit used to remove the system menu from the window style.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private readonly ViewModel.BatchObjectScriptError viewModel;

        internal StackPanel root;
        internal TextBox messageBox;
        internal Hyperlink firstLink;
        internal Hyperlink secondLink;
        internal Hyperlink thirdLink;

        /// <summary>
        /// SetLastError lets a failed read be checked through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Choice the user made; set only from inside this window.
        /// </summary>
        public ViewModel.BatchObjectScriptError.Result Result { get; private set; }
    }
}
