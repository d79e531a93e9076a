using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public class CustomDataDiffWindow : Window
    {
        internal ViewModel.CustomDataDiffWindow viewModel;

        internal DockPanel root;
        internal Hyperlink firstLink;
        internal Hyperlink secondLink;
        internal DataGrid diffGrid;

        /// <summary>
        /// Field names offered to the grid; assigned only from within the window.
        /// </summary>
        public List<string> FieldNames { get; private set; }

        /// <summary>
        /// Field the user picked; may stay null when none is chosen.
        /// </summary>
        internal string SelectedField { get; private set; }
    }
}
