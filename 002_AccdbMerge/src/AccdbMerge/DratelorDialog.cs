/*
 * Two-choice dialog titled from the view model's caption. The first link records true and the text
 * box contents, then closes with DialogResult true. The second link records false and closes with
 * DialogResult false.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public partial class DratelorDialog : Window
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        private readonly ViewModel.DratelorDialog viewModel;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public bool Result { get; private set; }

        public string TextValue { get; private set; }

        /// <summary>
        /// InitializeComponent runs first here because the handlers below attach to firstLink,
        /// secondLink and textBox, which are only assigned inside it.
        /// </summary>
        public DratelorDialog(ViewModel.DratelorDialog viewModel)
        {
            InitializeComponent();
            this.viewModel = viewModel;
            DataContext = viewModel;
            Title = viewModel.Caption;
            firstLink.Click += (s, e) =>
            {
                Result = true;
                TextValue = textBox.Text;
                DialogResult = true;
            };
            secondLink.Click += (s, e) =>
            {
                // TextValue stays unset on this path.
                Result = false;
                DialogResult = false;
            };
            SystemMenu.Remove(this, GetWindowLong, SetWindowLong);
        }
    }
}
