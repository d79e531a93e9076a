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
        /// <summary>
        /// Row states as the State column shows them.
        /// </summary>
        internal const string StateLeftNew = "LeftNew";
        internal const string StateRightNew = "RightNew";
        internal const string StateChanged = "Changed";
        internal const string StateUnchanged = "Unchanged";

        private List<ObjectDiffRow> _rows = new List<ObjectDiffRow>();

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
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(DiffType))
                    FillTable();
            };
            Load();
            DiffType = openArg.DiffType;
        }

        /// <summary>
        /// Pairs the objects of both sides by name and counts them: new on one side, on both
        /// sides with a different text (changed) or with the same text (unchanged).
        /// </summary>
        internal void Load()
        {
            var left = Items(Project.Left);
            var right = Items(Project.Right);
            var rows = new Dictionary<string, ObjectDiffRow>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in left)
                rows[Key(item)] = new ObjectDiffRow { Name = Key(item), LeftItem = item };
            foreach (var item in right)
            {
                if (rows.TryGetValue(Key(item), out var row))
                    row.RightItem = item;
                else
                    rows[Key(item)] = new ObjectDiffRow { Name = Key(item), RightItem = item };
            }
            foreach (var row in rows.Values)
            {
                row.IsLeftNew = row.RightItem == null;
                row.IsRightNew = row.LeftItem == null;
                row.IsDifferent = !row.IsChanged && !string.Equals(Normalize(row.LeftItem.Text), Normalize(row.RightItem.Text), StringComparison.Ordinal);
            }
            _rows = rows.Values.OrderBy(r => r.Name, StringComparer.OrdinalIgnoreCase).ToList();
            UpdateCounts();
        }

        /// <summary>
        /// Whether the row of that name is new on one side or differs between the sides.
        /// </summary>
        internal bool IsProjectItemDifferent(string name, StringComparison comparison)
        {
            return _rows.Any(r => string.Equals(r.Name, name, comparison) && (r.IsChanged || r.IsDifferent));
        }

        private void UpdateCounts()
        {
            LeftTotalCount = _rows.Count(r => r.LeftItem != null);
            RightTotalCount = _rows.Count(r => r.RightItem != null);
            LeftNewCount = _rows.Count(r => r.IsLeftNew);
            RightNewCount = _rows.Count(r => r.IsRightNew);
            ChangedCount = _rows.Count(r => r.IsDifferent);
            UnchangedCount = _rows.Count(r => !r.IsChanged && !r.IsDifferent);
            foreach (var name in new[] { nameof(LeftTotalCount), nameof(RightTotalCount), nameof(LeftNewCount), nameof(RightNewCount),
                nameof(ChangedCount), nameof(UnchangedCount), nameof(LeftNewPlusChangedCount), nameof(RightNewPlusChangedCount),
                nameof(ShowNewCount), nameof(ShowChangedCount), nameof(ShowUnchangedCount) })
                OnPropertyChanged(name);
            FillTable();
        }

        private List<ProjectItemBase> Items(Project project)
        {
            return project == null ? new List<ProjectItemBase>() : project.GetItems(ProjectItemType).ToList();
        }

        private static string Key(ProjectItemBase item)
        {
            return item.BracketName ?? item.Name;
        }

        private static string Normalize(string text)
        {
            return (text ?? string.Empty).Replace("\r\n", "\n").Trim();
        }

        private static string State(ObjectDiffRow row)
        {
            return row.IsLeftNew ? StateLeftNew : row.IsRightNew ? StateRightNew : row.IsDifferent ? StateChanged : StateUnchanged;
        }

        /// <summary>
        /// Whether a row is shown under the tab's diff type; no diff type shows all rows.
        /// </summary>
        private bool IsShown(ObjectDiffRow row)
        {
            switch (DiffType)
            {
                case ItemListDiffType.New:
                    return row.IsChanged;
                case ItemListDiffType.Changed:
                    return row.IsDifferent;
                case ItemListDiffType.NewAndChanged:
                    return row.IsChanged || row.IsDifferent;
                case ItemListDiffType.Unchanged:
                    return !row.IsChanged && !row.IsDifferent;
                default:
                    return true;
            }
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
            foreach (var row in _rows.Where(IsShown))
                table.Rows.Add(row.Name, State(row), row.LeftItem != null, row.RightItem != null);
            _tblData = table;
            OnPropertyChanged(nameof(TblData));
            OnPropertyChanged(nameof(HasCompareSelected));
            TblDataRow = table.Clone();
        }

        private ObjectDiffRow RowOf(DataRowView view)
        {
            var name = view?.Row["Name"] as string;
            return _rows.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The object rows of the selected table rows.
        /// </summary>
        private List<ObjectDiffRow> SelectedRows()
        {
            if (TblDataRow == null)
                return new List<ObjectDiffRow>();
            return TblDataRow.DefaultView.Cast<DataRowView>().Select(RowOf).Where(r => r != null).ToList();
        }

        /// <summary>
        /// Selects the row of the named object.
        /// </summary>
        internal void SelectName(string name)
        {
            var selection = TblData.Clone();
            foreach (DataRow row in TblData.Rows)
            {
                if (string.Equals(row["Name"] as string, name, StringComparison.OrdinalIgnoreCase))
                    selection.ImportRow(row);
            }
            TblDataRow = selection;
            SelectRow();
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
        /// Opens the diff of the selected object: the structure diff for a table, the text diff
        /// for any other object.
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

        private void OpenTableData(ObjectDiffRow row)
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
            foreach (var row in _rows.Where(r => (r.IsChanged || r.IsDifferent) && (r.LeftItem is Table || r.RightItem is Table) && IsShown(r)))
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
        /// this side's object first, after the user agreed; the rows then show both sides equal.
        /// </summary>
        private void Replace(bool toLeft)
        {
            var target = toLeft ? Project.Left : Project.Right;
            var rows = SelectedRows()
                .Where(r => (toLeft ? r.RightItem : r.LeftItem) is ProjectItemBase source && source.HasText && DropStatement(source) != null)
                .ToList();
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
                    if (toLeft)
                        row.LeftItem = source;
                    else
                        row.RightItem = source;
                    row.IsLeftNew = false;
                    row.IsRightNew = false;
                    row.IsDifferent = false;
                }
            }
            UpdateCounts();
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
