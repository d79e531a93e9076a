using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public class DratelorDialog : Window
    {
        /// <summary>
        /// Style index and bit used to drop the system menu.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private readonly ViewModel.DratelorDialog viewModel;

        internal StackPanel root;
        internal TextBox textBox;
        internal Hyperlink firstLink;
        internal Hyperlink secondLink;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// True when the user confirms the dialog.
        /// </summary>
        public bool Result { get; private set; }

        /// <summary>
        /// Text entered in the dialog; read it only when Result is true.
        /// </summary>
        public string TextValue { get; private set; }

        public DratelorDialog(ViewModel.DratelorDialog viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            Title = viewModel.Caption;
        }
    }
}
