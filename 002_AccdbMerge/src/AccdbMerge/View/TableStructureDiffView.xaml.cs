/*
 * Shows a table-structure comparison as pairs of left and right grids for columns, keys, check and
 * default constraints, foreign keys, indexes, triggers and change tracking, with a summary grid.
 * Each pair shares one DataView taken from the TableStructureDiffTab in the DataContext, and the
 * view rebuilds the lists whenever the tab reports new data. Selecting rows in one grid selects
 * the same rows in its partner grid. The selected rows are copied into a new table, which goes to
 * the matching tab property and to the detail grid. A new tab gets three callbacks from this view
 * through JoinView.
 */
namespace AccdbMerge.View
{
    using ListType = AccdbMerge.ViewModel.TableStructureDiffTab.ListType;
    using AccdbMerge.ViewModel;
    using MssqlMerge.Data;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public partial class TableStructureDiffView : UserControl
    {
        private TableStructureDiffView.ListPosition? leftPosition;
        private TableStructureDiffView.ListPosition? rightPosition;
        private TableStructureDiffView.ListPosition? savedLeftPosition;
        private TableStructureDiffView.ListPosition? savedRightPosition;
        /// <summary>
        /// Sends a selection to the right tab property; every grid in gridPairs has an entry.
        /// </summary>
        private Dictionary<DataGrid, TableStructureDiffTab.ListType> gridListTypes;
        private DataGrid activeGrid;
        private UIElement[] visibleElements;
        /// <summary>
        /// Groups the grids by list type: Constraints holds six grids, and each other type holds
        /// its one pair.
        /// </summary>
        private Dictionary<TableStructureDiffTab.ListType, UIElement[]> listTypeElements;
        /// <summary>
        /// Each entry holds a left grid and then its right partner, and each grid is in exactly one
        /// pair; Show and OnGridSelectionChanged both depend on this.
        /// </summary>
        private DataGrid[][] gridPairs;
        private static readonly Type ownerType;

        /// <summary>Guards the selection copied to a grid's partner from copying back.</summary>
        private bool syncingSelection;

        public TableStructureDiffView()
        {
            InitializeComponent();
            gridPairs = new[]
            {
                new[] { columnGridLeft, columnGridRight },
                new[] { keyGridLeft, keyGridRight },
                new[] { constraintGridLeft, constraintGridRight },
                new[] { foreignKeyGridLeft, foreignKeyGridRight },
                new[] { indexGridLeft, indexGridRight },
                new[] { triggerGridLeft, triggerGridRight },
                new[] { structureGridLeft, structureGridRight },
            };
            // The key, constraint and foreign-key grids all map to Constraints, so a selection in
            // any of them is written to ConstraintsDataRow.
            gridListTypes = new Dictionary<DataGrid, TableStructureDiffTab.ListType>
            {
                [columnGridLeft] = ListType.Columns,
                [columnGridRight] = ListType.Columns,
                [keyGridLeft] = ListType.Constraints,
                [keyGridRight] = ListType.Constraints,
                [constraintGridLeft] = ListType.Constraints,
                [constraintGridRight] = ListType.Constraints,
                [foreignKeyGridLeft] = ListType.Constraints,
                [foreignKeyGridRight] = ListType.Constraints,
                [indexGridLeft] = ListType.Indexes,
                [indexGridRight] = ListType.Indexes,
                [triggerGridLeft] = ListType.Triggers,
                [triggerGridRight] = ListType.Triggers,
                [structureGridLeft] = ListType.ChangeTracking,
                [structureGridRight] = ListType.ChangeTracking,
            };
            listTypeElements = gridListTypes.GroupBy(x => x.Value)
                .ToDictionary(x => x.Key, x => x.Select(g => (UIElement)g.Key).ToArray());
            // Each of the fourteen grids, left and right, shares one selection handler.
            foreach (var grid in gridListTypes.Keys)
                grid.SelectionChanged += OnGridSelectionChanged;
            DataContextChanged += OnDataContextChanged;
        }

        private TableStructureDiffTab Tab => DataContext as TableStructureDiffTab;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is TableStructureDiffTab old)
                old.PropertyChanged -= OnTabPropertyChanged;
            var tab = e.NewValue as TableStructureDiffTab;
            // When the new DataContext is not a tab, the grids keep the rows they last showed.
            if (tab == null)
                return;
            // Hands the tab three callbacks into this view: SelectTable, SelectField and
            // UpdateTableCaption.
            tab.JoinView(SelectTable, SelectField, UpdateTableCaption);
            tab.PropertyChanged += OnTabPropertyChanged;
            ShowLists();
            contentHost.Content = tab.TextDiff;
        }

        private void OnTabPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these five data properties trigger a rebuild; other tab notifications are
            // ignored.
            if (e.PropertyName == nameof(TableStructureDiffTab.FieldData)
                || e.PropertyName == nameof(TableStructureDiffTab.ConstraintsData)
                || e.PropertyName == nameof(TableStructureDiffTab.IndexData)
                || e.PropertyName == nameof(TableStructureDiffTab.TriggersData)
                || e.PropertyName == nameof(TableStructureDiffTab.ChangeTrackingData))
                ShowLists();
        }

        private void ShowLists()
        {
            var tab = Tab;
            if (tab == null)
                return;
            // Show takes only the left grid and gives the same view to its partner.
            Show(columnGridLeft, tab.FieldData?.DefaultView);
            // Keys, check and default constraints, and foreign keys are three filtered views over
            // the one ConstraintsData table.
            Show(keyGridLeft, KindView(tab.ConstraintsData, TableStructureRows.KindPrimaryKey, TableStructureRows.KindUnique));
            Show(constraintGridLeft, KindView(tab.ConstraintsData, TableStructureRows.KindCheck, TableStructureRows.KindDefault));
            Show(foreignKeyGridLeft, KindView(tab.ConstraintsData, TableStructureRows.KindForeignKey));
            Show(indexGridLeft, tab.IndexData?.DefaultView);
            Show(triggerGridLeft, tab.TriggersData?.DefaultView);
            Show(structureGridLeft, tab.ChangeTrackingData?.DefaultView);
            summaryGrid.ItemsSource = TableStructureRows.Summary(new[] { tab.FieldData, tab.ConstraintsData,
                tab.IndexData, tab.TriggersData, tab.ChangeTrackingData }).DefaultView;
        }

        private void Show(DataGrid left, DataView rows)
        {
            // Matching is on the first element of each pair, so Show must be given a left grid;
            // First throws InvalidOperationException for any other grid.
            foreach (var grid in gridPairs.First(x => x[0] == left))
                grid.ItemsSource = rows;
        }

        private static DataView KindView(DataTable constraints, params string[] kinds)
        {
            // A null table gives a null view, which empties both grids of the pair.
            if (constraints == null)
                return null;
            // Each kind is quoted and the kinds are joined by commas; two kinds give a filter of
            // the form KindColumn IN ('a', 'b').
            var filter = TableStructureRows.KindColumn + " IN (" + string.Join(", ", kinds.Select(x => "'" + x + "'")) + ")";
            // The filter leaves out deleted rows because of DataViewRowState.CurrentRows, and a
            // null sort keeps the table's row order.
            return new DataView(constraints, filter, null, DataViewRowState.CurrentRows);
        }

        private void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tab = Tab;
            // Copying a selection into the partner raises the partner's SelectionChanged event;
            // this guard returns at once so the copy is not sent back and does not overwrite
            // activeGrid or the tab rows.
            if (syncingSelection || tab == null)
                return;
            var grid = (DataGrid)sender;
            // Remembers the grid the user last selected in; SelectTable and SelectField use it.
            activeGrid = grid;
            var pair = gridPairs.First(x => x.Contains(grid));
            var partner = pair[0] == grid ? pair[1] : pair[0];
            // Both grids of a pair are bound to the same DataView, so the DataRowView items picked
            // here can be added directly to the partner's SelectedItems.
            var selected = grid.SelectedItems.OfType<DataRowView>().ToList();
            syncingSelection = true;
            // The finally block resets the flag even if Add throws; otherwise every later
            // selection would be ignored.
            try
            {
                partner.SelectedItems.Clear();
                foreach (var item in selected)
                    partner.SelectedItems.Add(item);
            }
            finally
            {
                syncingSelection = false;
            }

            DataTable rows = null;
            if (selected.Count > 0)
            {
                // Clone copies only the schema, and ImportRow adds each selected row with its
                // values; selecting two rows gives a two-row table with the same columns, and an
                // empty selection leaves rows null.
                rows = selected[0].Row.Table.Clone();
                foreach (var item in selected)
                    rows.ImportRow(item.Row);
            }
            switch (gridListTypes[grid])
            {
                case ListType.Columns:
                    tab.FieldDataRow = rows;
                    break;
                case ListType.Constraints:
                    tab.ConstraintsDataRow = rows;
                    break;
                case ListType.Indexes:
                    tab.IndexDataRow = rows;
                    break;
                case ListType.Triggers:
                    tab.TriggersDataRow = rows;
                    break;
                case ListType.ChangeTracking:
                    tab.ChangeTrackingDataRow = rows;
                    break;
            }
            // A null table clears the detail grid.
            detailGrid.ItemsSource = rows?.DefaultView;
            // TextDiff is read again after the row property has been set, so the host shows the
            // tab's current text diff.
            contentHost.Content = tab.TextDiff;
        }

        /// <summary>
        /// Returns false only when there is no tab; otherwise it can open the tab in the main
        /// window and focus the last active grid, or the left column grid before any selection.
        /// </summary>
        private bool SelectTable(bool makeCurrent, bool focusControl)
        {
            var tab = Tab;
            if (tab == null)
                return false;
            if (makeCurrent)
                AccdbMerge.ViewModel.MainWindow.Instance.OpenTab(tab);
            if (focusControl)
                (activeGrid ?? columnGridLeft).Focus();
            return true;
        }

        private void SelectField(bool otherList, bool expanded)
        {
            // Does nothing unless expanded is set and a grid has already been selected in.
            if (!expanded || activeGrid == null)
                return;
            // Records every grid that shares the active grid's list type; for a key grid that is
            // all six constraint grids.
            visibleElements = listTypeElements[gridListTypes[activeGrid]];
            activeGrid.BringIntoView();
        }

        private void UpdateTableCaption()
        {
            // With no tab in the DataContext there is no caption to refresh.
            Tab?.RefreshCaption();
        }

        internal struct ListPosition
        {
            private TableStructureDiffTab.ListType kind;
            private int index;

            internal TableStructureDiffTab.ListType Kind { get; private set; }

            internal int Index { get; private set; }
        }
    }
}
