/*
 * Runs the object list diff of one item type between the left and right projects. Load builds an
 * ObjectListDiff, and UpdateCounts publishes its counts and fills a DataTable of the rows that
 * DiffType and the quick filter let through. The view's selection arrives in TblDataRow and is
 * mapped back to diff rows by name, so it drives the text preview, navigation and the drill-down
 * tabs. Replace runs the other side's definitions or table imports against one side, reloads that
 * project, then calls Load and the main window's count refresh.
 */
using MssqlMerge.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows;

namespace AccdbMerge.ViewModel
{
    public partial class ObjectListDiffTab
    {
        /// <summary>
        /// Rebuilt by every Load; rows are looked up in it by name.
        /// </summary>
        private ObjectListDiff _diff;

        /// <summary>
        /// The change handler is attached before Load and the DiffType assignment, so when DiffType
        /// raises its change the table is filled again with the opener's filter.
        /// </summary>
        public ObjectListDiffTab(OpenArg openArg)
        {
            _openArg = openArg;
            TabKey = openArg.TabKey;
            DisplayName = openArg.TabKey;
            _forceShowTextPreviewHeight = _gridLengthZero;
            _filterApply = FillTable;
            // Showing or hiding the filter is always allowed.
            _canShowOrHideFilter = () => new CanExecuteWithReason { CanExecute = true };
            _quickFilter = new QuickFilter(this, _filterApply, _canShowOrHideFilter);
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(DiffType))
                    FillTable();
            };
            Load();
            DiffType = openArg.DiffType;
            ObjectListShowTextPreview = Common.Settings.Instance.Appearance?.ObjectListShowTextPreview ?? false;
        }

        public QuickFilter QuickFilter
        {
            get { return _quickFilter; }
        }

        internal void Load()
        {
            // The diff reads Project.Left and Project.Right as they are now, so calling Load after
            // a reload or a replace picks up the new objects.
            _diff = new ObjectListDiff(Project.Left, Project.Right, ProjectItemType);
            UpdateCounts();
        }

        /// <summary>Whether the row of that name (bracketed or plain) is new or changed.</summary>
        internal bool IsProjectItemDifferent(string name, StringComparison comparison)
        {
            // A row matches on its own name or on its first existing item's name, and unchanged
            // rows never count; no match at all gives false.
            return _diff.Rows.Any(r => (string.Equals(r.Name, name, comparison)
                || string.Equals((r.LeftItem ?? r.RightItem).Name, name, comparison)) && !r.IsUnchanged);
        }

        private void UpdateCounts()
        {
            LeftTotalCount = _diff.LeftTotalCount;
            RightTotalCount = _diff.RightTotalCount;
            LeftNewCount = _diff.LeftNewCount;
            RightNewCount = _diff.RightNewCount;
            ChangedCount = _diff.ChangedCount;
            UnchangedCount = _diff.UnchangedCount;
            // The derived counts and Show flags are announced too, because they are computed from
            // the six set above.
            foreach (var name in new[] { nameof(LeftTotalCount), nameof(RightTotalCount), nameof(LeftNewCount),
                nameof(RightNewCount),
                nameof(ChangedCount), nameof(UnchangedCount), nameof(LeftNewPlusChangedCount), nameof(RightNewPlusChangedCount),
                nameof(ShowNewCount), nameof(ShowChangedCount), nameof(ShowUnchangedCount) })
                OnPropertyChanged(name);
            FillTable();
        }

        private List<ObjectListDiff.Row> ShownRows()
        {
            return _diff.Shown(DiffType, _quickFilter?.FilterText).ToList();
        }

        private void FillTable()
        {
            // The grid keeps only the name, the state and which sides have the object; RowOf finds
            // the diff row again through Name.
            var table = new DataTable(ProjectItemType.ToString());
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("State", typeof(string));
            table.Columns.Add("HasLeft", typeof(bool));
            table.Columns.Add("HasRight", typeof(bool));
            foreach (var row in ShownRows())
                table.Rows.Add(row.Name, row.State, row.LeftItem != null, row.RightItem != null);
            _tblData = table;
            OnPropertyChanged(nameof(TblData));
            OnPropertyChanged(nameof(HasCompareSelected));
            // Clone copies the columns but no rows, so every refill empties the selection.
            TblDataRow = table.Clone();
        }

        private ObjectListDiff.Row RowOf(DataRowView view)
        {
            return _diff.Find(view?.Row["Name"] as string);
        }

        internal List<ObjectListDiff.Row> SelectedRows()
        {
            if (TblDataRow == null)
                return new List<ObjectListDiff.Row>();
            // Selected names that are no longer in the diff are dropped rather than returned as
            // null.
            return TblDataRow.DefaultView.Cast<DataRowView>().Select(RowOf).Where(r => r != null).ToList();
        }

        private void SelectRows(IEnumerable<ObjectListDiff.Row> rows)
        {
            // Names are matched ignoring case, so two rows whose names differ only in case are
            // both selected.
            var names = new HashSet<string>(rows.Select(r => r.Name), StringComparer.OrdinalIgnoreCase);
            var selection = TblData.Clone();
            foreach (DataRow row in TblData.Rows)
            {
                if (names.Contains(row["Name"] as string))
                    selection.ImportRow(row);
            }
            TblDataRow = selection;
            SelectRow();
        }

        internal void SelectSide(bool right, ObjectListDiff.SelectionChange change)
        {
            SelectRows(ObjectListDiff.Select(ShownRows(), SelectedRows(), right, change));
        }

        internal void NavigateChange(bool forward, bool toEnd)
        {
            var shown = ShownRows();
            var current = SelectedRows().FirstOrDefault();
            // Nothing selected gives -1 as the start; a negative result means there is no further
            // change, and the selection stays.
            int index = ObjectListDiff.NavigateChange(shown, current == null ? -1 : shown.IndexOf(current), forward, toEnd);
            if (index >= 0)
                SelectRows(new[] { shown[index] });
        }

        internal bool CanNavigateChange(bool forward, bool toEnd)
        {
            var shown = ShownRows();
            var current = SelectedRows().FirstOrDefault();
            // This runs the same search as NavigateChange, so the command is enabled exactly when
            // navigating would move.
            return ObjectListDiff.NavigateChange(shown, current == null ? -1 : shown.IndexOf(current), forward, toEnd) >= 0;
        }

        internal void SelectName(string name)
        {
            var row = _diff.Find(name);
            // A found object the filters hide is shown first, so that it is selected.
            if (row != null && !ShownRows().Contains(row))
            {
                // The filter text is cleared and DiffType set to All, and then the table is filled
                // again so that the row is in TblData to be selected.
                _quickFilter.FilterText = null;
                DiffType = ItemListDiffType.All;
                FillTable();
            }
            // A name not found clears the selection.
            SelectRows(row == null ? new ObjectListDiff.Row[0] : new[] { row });
        }

        /// <summary>Follows the selection the view put into TblDataRow; the preview shows the first one.</summary>
        private void SelectRow()
        {
            // A line found by Find is for its drill-down only: a row selected afterwards opens at its top.
            _selectedLineNo = 0;
            // A preview is built only when previews are on and at least one row is selected.
            if (ObjectListShowTextPreview && TblDataRow != null && TblDataRow.DefaultView.Count > 0)
                PopulateQueryTextDiff(TblDataRow.DefaultView[0]);
            OnPropertyChanged(nameof(HasLeftSelected));
            OnPropertyChanged(nameof(HasRightSelected));
            OnPropertyChanged(nameof(ObjectListCanShowTableDL));
            OnPropertyChanged(nameof(ObjectListHasShowTableDL));
        }

        private TextDiffTab CreateTextDiff(ProjectItemType type, string name, ProjectItemBase left, ProjectItemBase right)
        {
            // Left is always the first item and right the second, with the second marked as right.
            var tab = new TextDiffTab
            {
                _openArg = new TextDiffTab.OpenArg(type, name)
                {
                    SelectedNames = new CompareSelectedNames { Name1 = left?.Name, Name2 = right?.Name, IsRight2 = true },
                    SelectedObjects = new CompareSelectedObjects { Item1 = left, Item2 = right },
                    // Objects of one name on different tables get tabs of their own.
                    Diffkey = Diffkey.CreateDiffkey(type, left == null ? null : ObjectListDiff.Key(left),
                        right == null ? null : ObjectListDiff.Key(right)),
                },
                TextLeft = left?.Text,
                TextRight = right?.Text,
            };
            // The diff is computed here, before the tab is shown or opened.
            tab.CreateDiff();
            return tab;
        }

        private void PopulateQueryTextDiff(DataRowView newRow)
        {
            var row = RowOf(newRow);
            if (row == null)
                return;
            var preview = CreateTextDiff(ProjectItemType, row.Name, row.LeftItem, row.RightItem);
            preview.IsFromObjectList = true;
            // SelectRow has just set the line to 0, so a preview opens at its top unless the line
            // is set between these calls.
            preview.SelectSourceLine(SelectedLineNo, SelectedLineIsRight);
            TextDiff = preview;
            OnPropertyChanged(nameof(TextDiff));
            OnPropertyChanged(nameof(ObjectListHasShowTextPreview));
        }

        private void DrillDown()
        {
            var row = SelectedRows().FirstOrDefault();
            if (row == null)
                return;
            // Tables open the structure diff, views the view definition diff, and every other kind
            // a text diff of its definitions.
            if (row.LeftItem is Table || row.RightItem is Table)
            {
                var names = new CompareSelectedNames { Name1 = BatchTableComparison.GetDisplayName(row.LeftItem),
                    Name2 = BatchTableComparison.GetDisplayName(row.RightItem), IsRight2 = true };
                Parent.OpenTab(Construct<TableStructureDiffTab>(t => t._openArg =
                    new TableStructureDiffTab.OpenArg { SelectedNames = names }));
                return;
            }
            if (row.LeftItem is MssqlMerge.Data.View || row.RightItem is MssqlMerge.Data.View)
            {
                var views = new CompareSelectedObjects { Item1 = row.LeftItem, Item2 = row.RightItem };
                Parent.OpenTab(Construct<ViewDefinitionDiffTab>(t => t._openArg =
                    new ViewDefinitionDiffTab.OpenArg(ProjectItemType.View, (row.LeftItem ?? row.RightItem).Name)
                    { SelectedObjects = views }));
                return;
            }
            var tab = CreateTextDiff(ProjectItemType, row.Name, row.LeftItem, row.RightItem);
            Parent.OpenTab(tab);
        }

        private void CompareSelected()
        {
            var rows = SelectedRows();
            if (rows.Count != 2)
                return;
            // Two objects from any sides are compared, titled "first / second". Example: a row A
            // only on the right and a row B only on the left give A's right item against B's left
            // item, with IsRight1 true and IsRight2 false.
            var tab = CreateTextDiff(ProjectItemType, rows[0].Name + " / " + rows[1].Name,
                rows[0].LeftItem ?? rows[0].RightItem, rows[1].RightItem ?? rows[1].LeftItem);
            // Each name says which side its object comes from.
            tab._openArg.SelectedNames.IsRight1 = rows[0].LeftItem == null;
            tab._openArg.SelectedNames.IsRight2 = rows[1].RightItem != null;
            Parent.OpenTab(tab);
        }

        private void TableTextDiff()
        {
            var row = SelectedRows().FirstOrDefault();
            if (row == null)
                return;
            var tab = CreateTextDiff(ProjectItemType.TablesStructText, row.Name, row.LeftItem, row.RightItem);
            Parent.OpenTab(tab);
        }

        private void CompareData()
        {
            // Only table rows of the selection are opened, one data diff each; other kinds are
            // skipped.
            foreach (var row in SelectedRows().Where(r => r.LeftItem is Table || r.RightItem is Table))
                OpenDataDiff(row.Name);
        }

        private void CompareDataNewOrChanged()
        {
            // This goes over every shown row, new or changed, not over the selection.
            foreach (var row in ShownRows().Where(r => !r.IsUnchanged && (r.LeftItem is Table || r.RightItem is Table)))
                OpenDataDiff(row.Name);
        }

        private void OpenInQrd()
        {
            var row = SelectedRows().FirstOrDefault();
            if (row == null)
                return;
            // Each side falls back to the other's item, so an object on one side only is queried
            // under the same name on both.
            OpenAllRowsQuery(row.Name, (row.LeftItem ?? row.RightItem).BracketName, (row.RightItem ?? row.LeftItem).BracketName);
        }

        /// <summary>
        /// Only the first selected row counts, as in TableTextDiff.
        /// </summary>
        internal bool CanTableTextDiff => SelectedRows().FirstOrDefault() is ObjectListDiff.Row row
            && (row.LeftItem is Table || row.RightItem is Table);

        internal bool CanOpenInQrd => SelectedRows().FirstOrDefault() is ObjectListDiff.Row row
            && (row.LeftItem ?? row.RightItem) is Table or MssqlMerge.Data.View;

        private void ReplaceToLeft()
        {
            Replace(toLeft: true);
        }

        private void ReplaceToRight()
        {
            Replace(toLeft: false);
        }

        /// <summary>Drops an object before the other side's definition is run; null for kinds not replaced so.</summary>
        private static string DropStatement(ProjectItemBase item)
        {
            // Any kind not listed gives null, and CanReplace then refuses it unless it is a table.
            switch (item.ProjectItemType)
            {
                case ProjectItemType.View:
                    return "DROP VIEW " + item.BracketName;
                case ProjectItemType.Procedure:
                    return "DROP PROCEDURE " + item.BracketName;
                case ProjectItemType.Function:
                    return "DROP FUNCTION " + item.BracketName;
                case ProjectItemType.TableTrigger:
                case ProjectItemType.ViewTrigger:
                    return "DROP TRIGGER " + item.BracketName;
                case ProjectItemType.DdlTrigger:
                    // DDL triggers are dropped with their database scope.
                    return "DROP TRIGGER " + item.BracketName + " ON DATABASE";
                default:
                    return null;
            }
        }

        /// <summary>
        /// After the user agrees, runs the other side's definitions here and reloads this side;
        /// tables new on the other side are imported.
        /// </summary>
        private void Replace(bool toLeft)
        {
            var target = toLeft ? Project.Left : Project.Right;
            // Rows that cannot be replaced toward this side are left out without a message.
            var rows = SelectedRows().Where(r => CanReplace(r, toLeft)).ToList();
            if (target == null || rows.Count == 0)
                return;
            // Only tables missing on the target pass CanReplace, so each table found here is
            // imported.
            var tables = rows.Select(r => (toLeft ? r.RightItem : r.LeftItem) as Table).Where(t => t != null).ToList();
            var side = toLeft ? "left" : "right";
            // The source connection is opened only when there are tables to import; otherwise it
            // stays null.
            using (var sourceConnection = tables.Count == 0 ? null
                : (toLeft ? Project.Right : Project.Left).OpenInfo.OpenConnection())
            {
                // The import dialog gets the table names, the first table's columns, and whether
                // any source table holds rows.
                var import = tables.Count == 0 ? null : new ImportTablesWindow(tables.Select(t => t.BracketName).ToList(),
                    tables[0].Columns?.Select(c => c.Name),
                    tables.Any(t => BatchTableComparison.CountRows(sourceConnection, t, false) > 0));
                // Cancelling the import dialog ends the replace before anything runs.
                if (import != null && new AccdbMerge.ImportTablesDialog(import).ShowDialog() != true)
                    return;
                // Only the non-table objects are confirmed. Example: three rows, one of them a
                // table, ask about replacing 2 object(s).
                if (rows.Count > tables.Count && MessageBox.Show($"Replace {rows.Count - tables.Count} object(s) on the"
                    + $" {side} side with their definition from the other side?",
                    App.ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;
                using (var connection = target.OpenInfo.OpenConnection())
                {
                    // The connection is opened here if OpenConnection returned it closed.
                    if (connection.State != ConnectionState.Open)
                        connection.Open();
                    try
                    {
                        foreach (var row in rows)
                        {
                            var source = toLeft ? row.RightItem : row.LeftItem;
                            var existing = toLeft ? row.LeftItem : row.RightItem;
                            // A table is imported, another object dropped and created, each in one transaction:
                            // a failure leaves the object as it was, and the user is told.
                            try
                            {
                                // import is not null here, because a table source means the tables
                                // list was not empty.
                                if (source is Table table)
                                    import.Import(table, sourceConnection, connection);
                                else
                                    using (var transaction = connection.BeginTransaction())
                                    {
                                        // The existing object is dropped first, so the CREATE from
                                        // the other side does not meet an object of the same name.
                                        if (existing != null)
                                            Execute(transaction, DropStatement(existing));
                                        Execute(transaction, source.Text);
                                        transaction.Commit();
                                    }
                                // The diff row is updated only after the import or the commit has
                                // succeeded.
                                _diff.Replaced(row, toLeft);
                            }
                            catch (DbException exc)
                            {
                                // A failure is logged and shown, and the loop goes on with the
                                // next row.
                                global::GarmeZo.Common.Log.Write.Line(exc);
                                AppMessageBox.Block(DisplayName,
                                    $"{source.BracketName} was not replaced on the {side} side: {exc.Message}");
                            }
                        }
                    }
                    finally
                    {
                        // The target project is read again over the same connection even when a
                        // non-database exception leaves the loop.
                        ProjectLoader.Load(target, connection);
                    }
                }
            }
            // The diff is rebuilt from the reloaded project, so counts and rows show the result.
            Load();
            // The start page counts follow the reloaded side.
            Parent.OnProjectsChanged();
        }

        private static bool CanReplace(ObjectListDiff.Row row, bool toLeft)
        {
            var source = toLeft ? row.RightItem : row.LeftItem;
            // A table is replaced only when the target side lacks it; an existing table is never
            // overwritten.
            if (source is Table)
                return (toLeft ? row.LeftItem : row.RightItem) == null;
            // Other objects need a text, a drop statement and a difference. Example: an unchanged
            // procedure gives false.
            return source != null && source.HasText && DropStatement(source) != null && !row.IsUnchanged;
        }

        internal bool CanReplaceSelected(bool toLeft)
        {
            return SelectedRows().Any(r => CanReplace(r, toLeft));
        }

        private static void Execute(DbTransaction transaction, string sql)
        {
            // The command is created on the transaction's connection and enlisted in the
            // transaction, so a failure rolls back the drop together with the create.
            using (var command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
    }
}
