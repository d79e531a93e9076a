using MssqlMerge.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows;
using Profile = global::GarmeZo.Data.DiffProfile;

namespace AccdbMerge.ViewModel
{
    public partial class ObjectListDiffTab
    {
        private ObjectListDiff _diff;

        /// <summary>
        /// The object list of one object type over the loaded projects, showing the rows of the
        /// argument's diff type.
        /// </summary>
        public ObjectListDiffTab(OpenArg openArg)
        {
            _openArg = openArg;
            TabKey = openArg.TabKey;
            DisplayName = openArg.TabKey;
            _forceShowTextPreviewHeight = _gridLengthZero;
            _filterApply = FillTable;
            _canShowOrHideFilter = () => new CanExecuteWithReason { CanExecute = true };
            _quickFilter = new QuickFilter(this, _filterApply, _canShowOrHideFilter);
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(DiffType))
                    FillTable();
            };
            Load();
            DiffType = openArg.DiffType;
        }

        /// <summary>
        /// The quick filter bar of the list: rows whose name holds its text.
        /// </summary>
        public QuickFilter QuickFilter
        {
            get { return _quickFilter; }
        }

        /// <summary>
        /// Pairs the objects of both sides by name and counts them: new on one side, on both
        /// sides with a different text (changed) or with the same text (unchanged).
        /// </summary>
        internal void Load()
        {
            _diff = new ObjectListDiff(Project.Left, Project.Right, ProjectItemType);
            UpdateCounts();
        }

        /// <summary>
        /// Whether the row of that name (bracketed or plain) is new on one side or differs between
        /// the sides.
        /// </summary>
        internal bool IsProjectItemDifferent(string name, StringComparison comparison)
        {
            return _diff.Rows.Any(r => (string.Equals(r.Name, name, comparison) || string.Equals((r.LeftItem ?? r.RightItem).Name, name, comparison)) && !r.IsUnchanged);
        }

        private void UpdateCounts()
        {
            LeftTotalCount = _diff.LeftTotalCount;
            RightTotalCount = _diff.RightTotalCount;
            LeftNewCount = _diff.LeftNewCount;
            RightNewCount = _diff.RightNewCount;
            ChangedCount = _diff.ChangedCount;
            UnchangedCount = _diff.UnchangedCount;
            foreach (var name in new[] { nameof(LeftTotalCount), nameof(RightTotalCount), nameof(LeftNewCount), nameof(RightNewCount),
                nameof(ChangedCount), nameof(UnchangedCount), nameof(LeftNewPlusChangedCount), nameof(RightNewPlusChangedCount),
                nameof(ShowNewCount), nameof(ShowChangedCount), nameof(ShowUnchangedCount) })
                OnPropertyChanged(name);
            FillTable();
        }

        /// <summary>
        /// The rows shown under the show filter and the quick filter.
        /// </summary>
        private List<ObjectListDiff.Row> ShownRows()
        {
            return _diff.Shown(DiffType, _quickFilter?.FilterText).ToList();
        }

        /// <summary>
        /// One table row per shown object: its name, its state and whether each side has it.
        /// </summary>
        private void FillTable()
        {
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
            TblDataRow = table.Clone();
        }

        private ObjectListDiff.Row RowOf(DataRowView view)
        {
            return _diff.Find(view?.Row["Name"] as string);
        }

        /// <summary>
        /// The object rows of the selected table rows.
        /// </summary>
        private List<ObjectListDiff.Row> SelectedRows()
        {
            if (TblDataRow == null)
                return new List<ObjectListDiff.Row>();
            return TblDataRow.DefaultView.Cast<DataRowView>().Select(RowOf).Where(r => r != null).ToList();
        }

        /// <summary>
        /// Selects the given object rows (MainWindow's select and navigation commands).
        /// </summary>
        private void SelectRows(IEnumerable<ObjectListDiff.Row> rows)
        {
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

        /// <summary>
        /// Selects all, none or the inverse of the shown rows that the left or right side has.
        /// </summary>
        internal void SelectSide(bool right, ObjectListDiff.SelectionChange change)
        {
            SelectRows(ObjectListDiff.Select(ShownRows(), SelectedRows(), right, change));
        }

        /// <summary>
        /// Selects the first, next, previous or last new or changed row from the selected one.
        /// </summary>
        internal void NavigateChange(bool forward, bool toEnd)
        {
            var shown = ShownRows();
            var current = SelectedRows().FirstOrDefault();
            int index = ObjectListDiff.NavigateChange(shown, current == null ? -1 : shown.IndexOf(current), forward, toEnd);
            if (index >= 0)
                SelectRows(new[] { shown[index] });
        }

        internal bool CanNavigateChange(bool forward, bool toEnd)
        {
            var shown = ShownRows();
            var current = SelectedRows().FirstOrDefault();
            return ObjectListDiff.NavigateChange(shown, current == null ? -1 : shown.IndexOf(current), forward, toEnd) >= 0;
        }

        /// <summary>
        /// Selects the row of the named object.
        /// </summary>
        internal void SelectName(string name)
        {
            var row = _diff.Find(name);
            SelectRows(row == null ? new ObjectListDiff.Row[0] : new[] { row });
        }

        /// <summary>
        /// Follows the selection the view put into TblDataRow: the preview shows the first
        /// selected object.
        /// </summary>
        private void SelectRow()
        {
            if (ObjectListShowTextPreview && TblDataRow != null && TblDataRow.DefaultView.Count > 0)
                PopulateQueryTextDiff(TblDataRow.DefaultView[0]);
            OnPropertyChanged(nameof(HasLeftSelected));
            OnPropertyChanged(nameof(HasRightSelected));
            OnPropertyChanged(nameof(ObjectListCanShowTableDL));
            OnPropertyChanged(nameof(ObjectListHasShowTableDL));
        }

        /// <summary>
        /// A text diff of the two sides of one object.
        /// </summary>
        private TextDiffTab CreateTextDiff(ProjectItemType type, string name, ProjectItemBase left, ProjectItemBase right)
        {
            var tab = new TextDiffTab
            {
                _openArg = new TextDiffTab.OpenArg(type, name)
                {
                    SelectedNames = new CompareSelectedNames { Name1 = left?.Name, Name2 = right?.Name, IsRight2 = true },
                    // Objects of one name on different tables get tabs of their own.
                    Diffkey = Diffkey.CreateDiffkey(type, left == null ? null : ObjectListDiff.Key(left), right == null ? null : ObjectListDiff.Key(right)),
                },
                TextLeft = left?.Text,
                TextRight = right?.Text,
            };
            tab.CreateDiff();
            return tab;
        }

        /// <summary>
        /// Shows the text of the row's object on both sides in the preview.
        /// </summary>
        private void PopulateQueryTextDiff(DataRowView newRow)
        {
            var row = RowOf(newRow);
            if (row == null)
                return;
            var preview = CreateTextDiff(ProjectItemType, row.Name, row.LeftItem, row.RightItem);
            preview.IsFromObjectList = true;
            preview.SelectedLineNo = SelectedLineNo;
            TextDiff = preview;
            OnPropertyChanged(nameof(TextDiff));
            OnPropertyChanged(nameof(ObjectListHasShowTextPreview));
        }

        /// <summary>
        /// Opens the diff of the selected object: the structure diff for a table, the definition
        /// diff for a view, the text diff for any other object.
        /// </summary>
        private void DrillDown()
        {
            var row = SelectedRows().FirstOrDefault();
            if (row == null)
                return;
            if (row.LeftItem is Table || row.RightItem is Table)
            {
                var names = new CompareSelectedNames { Name1 = row.LeftItem?.Name, Name2 = row.RightItem?.Name, IsRight2 = true };
                Parent.OpenTab(Constructr<TableStructureDiffTab>(t => t._openArg = new TableStructureDiffTab.OpenArg { SelectedNames = names }));
                return;
            }
            if (row.LeftItem is MssqlMerge.Data.View || row.RightItem is MssqlMerge.Data.View)
            {
                var views = new CompareSelectedObjects { Item1 = row.LeftItem, Item2 = row.RightItem };
                Parent.OpenTab(Constructr<ViewDefinitionDiffTab>(t => t._openArg = new ViewDefinitionDiffTab.OpenArg(ProjectItemType.View, (row.LeftItem ?? row.RightItem).Name) { SelectedObjects = views }));
                return;
            }
            var tab = CreateTextDiff(ProjectItemType, row.Name, row.LeftItem, row.RightItem);
            Parent.OpenTab(tab);
        }

        /// <summary>
        /// Text diff of the first selected object's left side against the second one's right side.
        /// </summary>
        private void CompareSelected()
        {
            var rows = SelectedRows();
            if (rows.Count != 2)
                return;
            var tab = CreateTextDiff(ProjectItemType, rows[0].Name + " / " + rows[1].Name,
                rows[0].LeftItem ?? rows[0].RightItem, rows[1].RightItem ?? rows[1].LeftItem);
            // Each name says which side its object comes from.
            tab._openArg.SelectedNames.IsRight1 = rows[0].LeftItem == null;
            tab._openArg.SelectedNames.IsRight2 = rows[1].RightItem != null;
            Parent.OpenTab(tab);
        }

        /// <summary>
        /// Text diff of the scripts of the selected table.
        /// </summary>
        private void TableTextDiff()
        {
            var row = SelectedRows().FirstOrDefault();
            if (row == null)
                return;
            var tab = CreateTextDiff(ProjectItemType.TablesStructText, row.Name, row.LeftItem, row.RightItem);
            Parent.OpenTab(tab);
        }

        private void OpenTableData(ObjectListDiff.Row row)
        {
            Parent.OpenTab(Constructr<TablesDataDiffTab>(t => t._tableName = row.Name));
        }

        /// <summary>
        /// Data diff of the selected tables.
        /// </summary>
        private void CompareData()
        {
            foreach (var row in SelectedRows().Where(r => r.LeftItem is Table || r.RightItem is Table))
                OpenTableData(row);
        }

        /// <summary>
        /// Data diff of every shown table that is new or changed.
        /// </summary>
        private void CompareDataNewOrChanged()
        {
            foreach (var row in ShownRows().Where(r => !r.IsUnchanged && (r.LeftItem is Table || r.RightItem is Table)))
                OpenTableData(row);
        }

        /// <summary>
        /// Query diff reading all rows of the selected object on both sides.
        /// </summary>
        private void OpenInQrd()
        {
            var row = SelectedRows().FirstOrDefault();
            if (row == null)
                return;
            var query = new Profile.Query { Id = Guid.NewGuid(), Title = row.Name, Created = DateTime.Now, Text = "SELECT * FROM " + row.Name };
            Parent.OpenTab(Constructr<QueryDiffTab>(t => t.DiffProfileQuery = query));
        }

        private void ReplaceToLeft()
        {
            Replace(toLeft: true);
        }

        private void ReplaceToRight()
        {
            Replace(toLeft: false);
        }

        /// <summary>
        /// The statement that removes an object before its definition from the other side is run;
        /// null for objects that are not replaced by their definition.
        /// </summary>
        private static string DropStatement(ProjectItemBase item)
        {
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
                    return "DROP TRIGGER " + item.BracketName + " ON DATABASE";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Runs the definition of each selected object of the other side on this side, dropping
        /// this side's object first, after the user agreed; then this side is loaded again and the
        /// list rebuilt.
        /// </summary>
        private void Replace(bool toLeft)
        {
            var target = toLeft ? Project.Left : Project.Right;
            var rows = SelectedRows().Where(r => CanReplace(r, toLeft)).ToList();
            if (target == null || rows.Count == 0)
                return;
            var side = toLeft ? "left" : "right";
            if (MessageBox.Show($"Replace {rows.Count} object(s) on the {side} side with their definition from the other side?",
                App.ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            using (var connection = target.OpenInfo.OpenConnection())
            {
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                foreach (var row in rows)
                {
                    var source = toLeft ? row.RightItem : row.LeftItem;
                    var existing = toLeft ? row.LeftItem : row.RightItem;
                    if (existing != null)
                        Execute(connection, DropStatement(existing));
                    Execute(connection, source.Text);
                    _diff.Replaced(row, toLeft);
                }
                ProjectLoader.Load(target, connection);
            }
            Load();
        }

        /// <summary>
        /// An object can be replaced on a side when the other side has its definition text and it
        /// is an object kind that is replaced by running its definition.
        /// </summary>
        private static bool CanReplace(ObjectListDiff.Row row, bool toLeft)
        {
            var source = toLeft ? row.RightItem : row.LeftItem;
            return source != null && source.HasText && DropStatement(source) != null && !row.IsUnchanged;
        }

        internal bool CanReplaceSelected(bool toLeft)
        {
            return SelectedRows().Any(r => CanReplace(r, toLeft));
        }

        private static void Execute(DbConnection connection, string sql)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
    }
}
