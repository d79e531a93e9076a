/*
 * Dialog listing custom data diff items in a grid. OK records the left field name of the selected
 * item, lets the view model accept, and closes. Delete removes the selected item and selects
 * whatever index the view model returns.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
    public partial class CustomDataDiffWindow : Window
    {
        internal ViewModel.CustomDataDiffWindow viewModel;

        public List<string> FieldNames { get; private set; }

        internal string SelectedField { get; private set; }

        public CustomDataDiffWindow(ViewModel.CustomDataDiffWindow viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }

        void OnOk(object sender, RoutedEventArgs e)
        {
            var selected = diffGrid.SelectedItem as ViewModel.CustomDataDiffItem;
            // Null when nothing is selected, when the item is of another type, or when it has no
            // left field.
            SelectedField = selected?.LeftField?.Name;
            viewModel.Accept();
            DialogResult = true;
        }

        void OnDelete(object sender, RoutedEventArgs e)
        {
            diffGrid.SelectedIndex = viewModel.DeleteItem(diffGrid.SelectedItem);
        }

        void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
