using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public class IdRemapMergeWindow : Window
    {
        private readonly ViewModel.IdRemapMerge viewModel;

        internal DockPanel root;
        internal Hyperlink firstLink;
        internal Hyperlink secondLink;
        internal DataGrid leftGrid;
        internal DataGrid rightGrid;

        /// <summary>
        /// Outcome of the remap dialog, showing the left and right grids side by side.
        /// </summary>
        public ViewModel.IdRemapMerge.Result Result { get; private set; }
    }
}
