/*
 * Shows a view definition diff: grids for the definition, indexes, triggers and columns, toggles
 * that expand sections, a column order box, and a host for the text diff. Each toggle click or
 * order change writes the choice into the tab view model and rebuilds the grid sources through
 * ShowLists. Selecting rows in the definition, index or trigger grid copies them into a new table.
 * The tab then builds a text diff from that table, and both are shown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AccdbMerge.View
{
    public partial class ViewDefinitionDiffView : UserControl
    {
        private ListSelection? leftSelection;
        private ListSelection? rightSelection;
        private ListSelection? sourceSelection;
        private ListSelection? targetSelection;
        private Dictionary<DataGrid, ViewModel.ViewDefinitionDiffTab.ListType> gridListTypes;
        private DataGrid activeGrid;
        private UIElement[] visibleElements;
        private Dictionary<ViewModel.ViewDefinitionDiffTab.ListType, UIElement[]> listElements;
        private DataGrid[][] gridGroups;
        private static readonly Type ownerType;

        /// <summary>The tab's lists do not notify, so the view shows them again after each action.</summary>
        public ViewDefinitionDiffView()
        {
            InitializeComponent();
            gridListTypes = new Dictionary<DataGrid, ViewModel.ViewDefinitionDiffTab.ListType>
            {
                [viewGrid] = ViewModel.ViewDefinitionDiffTab.ListType.ViewDefinition,
                [indexGrid] = ViewModel.ViewDefinitionDiffTab.ListType.Indexes,
                [triggerGrid] = ViewModel.ViewDefinitionDiffTab.ListType.Triggers,
                [columnGrid] = ViewModel.ViewDefinitionDiffTab.ListType.Columns,
            };
            // One single-element array per list type, holding that list's grid.
            listElements = gridListTypes.ToDictionary(x => x.Value, x => new UIElement[] { x.Key });
            // The column grid is not in this group, so selecting its rows does not reach
            // OnGridSelectionChanged.
            gridGroups = new[] { new[] { viewGrid, indexGrid, triggerGrid } };
            foreach (var grid in gridGroups[0])
                grid.SelectionChanged += OnGridSelectionChanged;
            // Runs ShowLists whenever DataContext changes; a DataContext that is not a tab leaves
            // the grids as they were.
            DataContextChanged += (sender, e) => ShowLists();
        }

        private ViewModel.ViewDefinitionDiffTab Tab => DataContext as ViewModel.ViewDefinitionDiffTab;

        private void ShowLists()
        {
            var tab = Tab;
            if (tab == null)
                return;
            definitionToggle.IsChecked = tab.IsViewDefinitionExpanded;
            indexesToggle.IsChecked = tab.IsIndexesExpanded;
            triggersToggle.IsChecked = tab.IsTriggersExpanded;
            columnsToggle.IsChecked = tab.IsColumnsExpanded;
            columnOrderBox.SelectedItem = tab.ColumnOrder;
            // Only the definition grid follows its toggle here; the other grids get their tables
            // regardless of their toggles, and a missing table gives a null source.
            viewGrid.ItemsSource = tab.IsViewDefinitionExpanded ? tab.ViewDefinitionData?.DefaultView : null;
            indexGrid.ItemsSource = tab.IndexData?.DefaultView;
            triggerGrid.ItemsSource = tab.TriggersData?.DefaultView;
            columnGrid.ItemsSource = tab.FieldDataRow?.DefaultView;
            // The grids that ended up with a source.
            visibleElements = gridListTypes.Where(x => x.Key.ItemsSource != null).Select(x => (UIElement)x.Key).ToArray();
            contentHost.Content = tab.TextDiff;
        }

        private void OnToggleClick(object sender, RoutedEventArgs e)
        {
            var tab = Tab;
            if (tab == null)
                return;
            var isChecked = ((ToggleButton)sender).IsChecked == true;
            // Any toggle other than the first three is treated as the columns toggle.
            if (sender == definitionToggle)
                tab.IsViewDefinitionExpanded = isChecked;
            else if (sender == indexesToggle)
                tab.IsIndexesExpanded = isChecked;
            else if (sender == triggersToggle)
                tab.IsTriggersExpanded = isChecked;
            else
                tab.IsColumnsExpanded = isChecked;
            ShowLists();
        }

        private void OnColumnOrderChanged(object sender, SelectionChangedEventArgs e)
        {
            var tab = Tab;
            // ShowLists sets the box to the tab's order, which raises this event; the equality
            // check returns at that point instead of rebuilding again.
            if (tab == null || !(columnOrderBox.SelectedItem is ViewModel.ColumnOrderType order) || order == tab.ColumnOrder)
                return;
            tab.ColumnOrder = order;
            ShowLists();
        }

        private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tab = Tab;
            if (tab == null)
                return;
            // Recorded before the empty check, so a grid whose selection was cleared still becomes
            // the active one.
            activeGrid = (DataGrid)sender;
            var selected = activeGrid.SelectedItems.OfType<DataRowView>().ToList();
            if (selected.Count == 0)
                return;
            // Clone copies the columns without any rows, and ImportRow then adds a copy of each
            // selected row; for example, two selected indexes give a two-row table.
            var rows = selected[0].Row.Table.Clone();
            foreach (var item in selected)
                rows.ImportRow(item.Row);
            if (gridListTypes[activeGrid] == ViewModel.ViewDefinitionDiffTab.ListType.Indexes)
                tab.IndexDataRow = rows;
            tab.PopulateQueryTextDiff(rows);
            scriptGrid.ItemsSource = rows.DefaultView;
            contentHost.Content = tab.TextDiff;
        }

        internal struct ListSelection
        {
            internal ViewModel.ViewDefinitionDiffTab.ListType ListType { get; private set; }

            internal int Index { get; private set; }
        }
    }
}
