using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public class DataMergeConfirmWindow : Window
    {
        /// <summary>
        /// Clearing this style bit hides the close button, so the dialog must be closed by its own
        /// choices.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private readonly ViewModel.DataMergeConfirm viewModel;

        internal StackPanel root;
        internal CheckBox firstOptionCheckBox;
        internal CheckBox secondOptionCheckBox;
        internal CheckBox thirdOptionCheckBox;
        internal CheckBox fourthOptionCheckBox;
        internal Hyperlink firstLink;
        internal Hyperlink secondLink;

        /// <summary>
        /// GetWindowLong and SetWindowLong are used as a pair: read the style, clear the bit, write
        /// it back.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Outcome of the dialog together with the four checkbox choices.
        /// </summary>
        public ViewModel.DataMergeConfirm.Result Result { get; private set; }
    }
}
