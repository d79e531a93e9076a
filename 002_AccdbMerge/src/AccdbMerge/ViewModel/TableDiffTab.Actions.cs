using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using AccdbMerge.Common;
using GarmeZo.Data;
using MssqlMerge.Data;

namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// The table data diff at work: it reads both sides' rows (DataTableRecordSet), matches them
    /// (DataRecordSetComparison), pages them (PageCache), keeps the record selection, and merges or
    /// deletes rows (MergeModel) after DataMergeConfirm, through MergeExecutionViewModel.
    /// </summary>
    public partial class TableDiffTab
    {
        const string StateColumn = "State";
        const string LeftSelectColumn = "SelL";
        const string RightSelectColumn = "SelR";

        PageCache pageCache;
        List<DataDiffRow> pageRows = new List<DataDiffRow>();
        string leftTable;
        string rightTable;
        List<string> leftColumns = new List<string>();
        List<string> rightColumns = new List<string>();
        internal List<string> leftKeys;
        internal List<string> rightKeys;
        bool loaded;

        public TableDiffTab()
        {
            selectedKeys = new Dictionary<bool, HashSet<string>>
                { [true] = new HashSet<string>(), [false] = new HashSet<string>() };
            selectedCounts = new Dictionary<bool, int> { [true] = 0, [false] = 0 };
            cmdPageFirst = new RelayCommand(p => GoToPage(0), p => PageNo > 0);
            cmdPagePrev = new RelayCommand(p => GoToPage(PageNo - 1), p => PageNo > 0);
            cmdPageNext = new RelayCommand(p => GoToPage(PageNo + 1), p => PageNo < TotalPages - 1);
            cmdPageLast = new RelayCommand(p => GoToPage(TotalPages - 1), p => PageNo < TotalPages - 1);
            cmdSelectRow = new RelayCommand(p => SelectRow(p as string));
            cmdFieldMapping = new RelayCommand(p => ChooseKeyFields(), p => leftRecordSet != null);
            cmdCompareDefinition = new RelayCommand(p => CompareDefinition(), p => leftTable != null);
            cmdCompareTextDefinition = new RelayCommand(p => CompareTextDefinition(), p => leftTable != null);
            cmdTextCompareOptionsIgnoreCase = new RelayCommand(p => { ButtonStateIgnoreCase = !ButtonStateIgnoreCase;
                Settings.Instance.DataDiff.StringCaseInsensitive = ButtonStateIgnoreCase; Recompare(); });
            cmdTextCompareOptionsIgnoreWhitespace = new RelayCommand(p => {
                ButtonStateIgnoreWhitespace = !ButtonStateIgnoreWhitespace;
                Settings.Instance.DataDiff.StringWhitespaceInsensitive = ButtonStateIgnoreWhitespace; Recompare(); });
            ButtonStateIgnoreCase = Settings.Instance.DataDiff.StringCaseInsensitive;
            ButtonStateIgnoreWhitespace = Settings.Instance.DataDiff.StringWhitespaceInsensitive;
            PageSize = Settings.Instance.DataDiff.DefaultPageSize > 0
                ? Settings.Instance.DataDiff.DefaultPageSize : CacheStateBase.PageSize;
            DiffType = ItemListDiffType.All;
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(DiffType) && pageCache != null)
                    Repage(0);
            };
            // The opener fills the fields after construction; the rows are read once the tab is
            // shown.
            MainWindow.Instance.ActiveTabChanged += (s, e) =>
            {
                if (e.Tab == this && !loaded)
                    Load();
            };
        }

        /// <summary>
        /// Table of each side as "schema.name".
        /// </summary>
        internal string LeftTable => leftTable;
        internal string RightTable => rightTable;

        /// <summary>
        /// From what the opener set (projects, tables, where-clauses, columns, key fields), kept once the rows are
        /// read, so an open tab of the same compare is reused.
        /// </summary>
        public override string TabKey => base.TabKey ?? string.Join("|", "Data", Side(true)?.OpenInfo?.GetDisplayName(),
            Side(false)?.OpenInfo?.GetDisplayName(), _tableName, RightTableName,
            _connLeft?.WhereClause, _connLeft?.Schema, _connRight?.WhereClause, _connRight?.Schema, _selectedLeft, _selectedRight,
            leftKeys == null ? null : string.Join(",", leftKeys), rightKeys == null ? null : string.Join(",", rightKeys));

        /// <summary>
        /// The right table as "schema.name" when it is not the left one's namesake.
        /// </summary>
        internal string RightTableName;

        /// <summary>
        /// The projects the tables come from: the loaded sides unless the opener names others, as
        /// a custom data diff of two tables of one project does.
        /// </summary>
        internal Project LeftProject;
        internal Project RightProject;

        Project Side(bool isLeft) => isLeft ? LeftProject ?? AppState.Instance.Left : RightProject ?? AppState.Instance.Right;

        static Table FindTable(Project project, string name)
        {
            if (project == null || string.IsNullOrEmpty(name))
                return null;
            string bracketed = DataTableRecordSet.BracketTableName(name);
            return project.Tables.FirstOrDefault(t =>
                DataTableRecordSet.BracketTableName((t.OwnerSchema ?? "dbo") + "." + t.Name) == bracketed);
        }

        static List<string> ColumnList(string text)
        {
            var list = new CommaDelimitedStringCollection();
            list.AddRange(text);
            return list.Where(c => !string.IsNullOrWhiteSpace(c)).ToList();
        }

        /// <summary>
        /// Reads both sides and compares them; an error is shown as the tab's warning.
        /// </summary>
        internal void Load()
        {
            loaded = true;
            base.TabKey = TabKey;
            IsWaiting = true;
            try
            {
                using (var left = Side(true).OpenInfo.OpenConnection())
                using (var right = Side(false).OpenInfo.OpenConnection())
                {
                    leftTable = (_connLeft != null ? _connLeft.FindTableName(left) : null) ?? _tableName;
                    rightTable = (_connRight != null ? _connRight.FindTableName(right) : null)
                        ?? RightTableName ?? _tableName ?? leftTable;
                    leftTable = leftTable ?? rightTable;
                    DisplayName = "Data: " + leftTable + (rightTable == leftTable ? string.Empty : " - " + rightTable);
                    var selectedLeft = ColumnList(_selectedLeft);
                    var selectedRight = ColumnList(_selectedRight);
                    // Without chosen columns both sides read the columns they share by name, in the left's order,
                    // but for rowversion ones: their values differ between databases, and no merge writes them.
                    if (selectedLeft.Count == 0 && selectedRight.Count == 0)
                    {
                        var rightNames = DataTableRecordSet.Read(right, rightTable, null, null, "1 = 0").ColumnNames
                            .Except(MergeModel.RowVersionColumns(FindTable(Side(true), leftTable),
                                FindTable(Side(false), rightTable)), StringComparer.OrdinalIgnoreCase).ToList();
                        selectedLeft = DataTableRecordSet.Read(left, leftTable, null, null, "1 = 0").ColumnNames
                            .Where(c => rightNames.Contains(c, StringComparer.OrdinalIgnoreCase)).ToList();
                    }
                    if (selectedRight.Count == 0)
                        selectedRight = selectedLeft;
                    if (leftKeys == null)
                    {
                        leftKeys = ((IFkTable)FindTable(Side(true), leftTable))?.PrimaryKeyFields;
                        rightKeys = ((IFkTable)FindTable(Side(false), rightTable))?.PrimaryKeyFields ?? leftKeys;
                    }
                    // Chosen columns are read with the key fields before them when they lack them.
                    if (selectedLeft.Count > 0 && leftKeys != null && rightKeys != null)
                    {
                        var missing = Enumerable.Range(0, leftKeys.Count)
                            .Where(i => !selectedLeft.Contains(leftKeys[i], StringComparer.OrdinalIgnoreCase)).ToList();
                        selectedRight = missing.Select(i => rightKeys[i]).Concat(selectedRight).ToList();
                        selectedLeft = missing.Select(i => leftKeys[i]).Concat(selectedLeft).ToList();
                    }
                    leftRecordSet = DataTableRecordSet.Read(left, leftTable, selectedLeft, leftKeys, null);
                    rightRecordSet = DataTableRecordSet.Read(right, rightTable, selectedRight, rightKeys, null);
                }
                leftColumns = ((DataTableRecordSet)leftRecordSet).ColumnNames;
                rightColumns = ((DataTableRecordSet)rightRecordSet).ColumnNames;
                if (leftKeys == null || leftKeys.Count == 0)
                {
                    // No primary key: the user names the key fields.
                    ChooseKeyFields();
                    return;
                }
                Recompare();
            }
            catch (Exception ex) when (ex is DbException || ex is InvalidOperationException || ex is SqlExceptionWithOpenInfo)
            {
                ResultWarning = ex.Message;
                OnPropertyChanged(string.Empty);
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Matches the rows read under the current options and shows the first page.
        /// </summary>
        void Recompare()
        {
            if (leftRecordSet == null || rightRecordSet == null)
                return;
            try
            {
                var comparison = new DataRecordSetComparison((DataTableRecordSet)leftRecordSet,
                    (DataTableRecordSet)rightRecordSet)
                {
                    IgnoreCase = ButtonStateIgnoreCase,
                    IgnoreWhitespace = ButtonStateIgnoreWhitespace,
                };
                var rows = comparison.Compare();
                LeftWarning = comparison.LeftDuplicateCount > 0 ? comparison.LeftDuplicateCount
                    + " row(s) on the left repeat a key; only the first is compared." : null;
                RightWarning = comparison.RightDuplicateCount > 0 ? comparison.RightDuplicateCount
                    + " row(s) on the right repeat a key; only the first is compared." : null;
                pageCache = new PageCache(rows, PageSize);
                ResultWarning = null;
                selectedKeys[true].Clear();
                selectedKeys[false].Clear();
                selectedCounts[true] = 0;
                selectedCounts[false] = 0;
                LeftTotalCount = rows.Count(r => r.HasLeft);
                RightTotalCount = rows.Count(r => r.HasRight);
                LeftNewCount = pageCache.Count(DataDiffRowState.LeftNew);
                RightNewCount = pageCache.Count(DataDiffRowState.RightNew);
                ChangedCount = pageCache.Count(DataDiffRowState.Changed);
                Repage(0);
            }
            catch (InvalidOperationException ex)
            {
                ResultWarning = ex.Message;
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Applies the show filter (DiffType) and shows the page.
        /// </summary>
        void Repage(int page)
        {
            pageCache = new PageCache(pageCache.AllRows, PageSize, DiffType ?? ItemListDiffType.All);
            TotalPages = pageCache.TotalPages;
            GoToPage(page);
        }

        void GoToPage(int page)
        {
            if (pageCache == null)
                return;
            PageNo = Math.Max(0, Math.Min(page, TotalPages - 1));
            pageRows = pageCache.GetPage(PageNo);
            PageLeftTotalCount = pageRows.Count(r => r.HasLeft);
            PageRightTotalCount = pageRows.Count(r => r.HasRight);
            PageLeftNewCount = pageCache.CountOnPage(PageNo, DataDiffRowState.LeftNew);
            PageRightNewCount = pageCache.CountOnPage(PageNo, DataDiffRowState.RightNew);
            PageChangedCount = pageCache.CountOnPage(PageNo, DataDiffRowState.Changed);
            TblData = BuildPageTable();
            TblDataRow = null;
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// One grid row per diff row: its state, a selection box per side, then the left values
        /// (L0, L1, ...) and the right values (R0, R1, ...); each column's caption is its name.
        /// </summary>
        DataTable BuildPageTable()
        {
            var table = new DataTable("Page");
            table.Columns.Add(StateColumn, typeof(string));
            table.Columns.Add(LeftSelectColumn, typeof(bool));
            for (int i = 0; i < leftColumns.Count; i++)
                table.Columns.Add("L" + i, typeof(string)).Caption = leftColumns[i];
            table.Columns.Add(RightSelectColumn, typeof(bool));
            for (int i = 0; i < rightColumns.Count; i++)
                table.Columns.Add("R" + i, typeof(string)).Caption = rightColumns[i];
            foreach (var row in pageRows)
            {
                var dataRow = table.NewRow();
                dataRow[StateColumn] = row.State.ToString();
                dataRow[LeftSelectColumn] = selectedKeys[true].Contains(row.Key);
                dataRow[RightSelectColumn] = selectedKeys[false].Contains(row.Key);
                for (int i = 0; i < leftColumns.Count; i++)
                    dataRow["L" + i] = row.Left == null ? null : Convert.ToString(row.Left[i]);
                for (int i = 0; i < rightColumns.Count; i++)
                    dataRow["R" + i] = row.Right == null ? null : Convert.ToString(row.Right[i]);
                table.Rows.Add(dataRow);
            }
            table.AcceptChanges();
            table.ColumnChanged += (s, e) =>
            {
                if (e.Column.ColumnName == LeftSelectColumn || e.Column.ColumnName == RightSelectColumn)
                    SetSelected(table.Rows.IndexOf(e.Row), e.Column.ColumnName == LeftSelectColumn,
                        e.ProposedValue is bool b && b);
            };
            return table;
        }

        /// <summary>
        /// Toggles the selection of the row at SelectedLineNo on the side named by the parameter
        /// ("Left" or "Right"), and shows that row column by column.
        /// </summary>
        void SelectRow(string side)
        {
            if (SelectedLineNo < 0 || SelectedLineNo >= pageRows.Count)
                return;
            if (side != null)
            {
                bool isLeft = side.StartsWith("L", StringComparison.OrdinalIgnoreCase);
                SetSelected(SelectedLineNo, isLeft, !selectedKeys[isLeft].Contains(pageRows[SelectedLineNo].Key));
                TblData.Rows[SelectedLineNo][isLeft ? LeftSelectColumn : RightSelectColumn]
                    = selectedKeys[isLeft].Contains(pageRows[SelectedLineNo].Key);
            }
            TblDataRow = BuildRowTable(pageRows[SelectedLineNo]);
            OnPropertyChanged(nameof(TblDataRow));
        }

        /// <summary>
        /// A row can be selected on a side only where it exists.
        /// </summary>
        void SetSelected(int index, bool isLeft, bool value)
        {
            if (index < 0 || index >= pageRows.Count)
                return;
            var row = pageRows[index];
            if (value && (isLeft ? row.HasLeft : row.HasRight))
                selectedKeys[isLeft].Add(row.Key);
            else
                selectedKeys[isLeft].Remove(row.Key);
            selectedCounts[isLeft] = selectedKeys[isLeft].Count;
            OnPropertyChanged(isLeft ? nameof(LeftSelectedCount) : nameof(RightSelectedCount));
            OnPropertyChanged(isLeft ? nameof(HasLeftSelected) : nameof(HasRightSelected));
        }

        /// <summary>
        /// Selects every row of a side, none, or inverts the selection, over every page.
        /// </summary>
        internal void SelectAll(bool isLeft, bool? value)
        {
            if (pageCache == null)
                return;
            foreach (var row in pageCache.Rows.Where(r => isLeft ? r.HasLeft : r.HasRight))
            {
                bool select = value ?? !selectedKeys[isLeft].Contains(row.Key);
                if (select)
                    selectedKeys[isLeft].Add(row.Key);
                else
                    selectedKeys[isLeft].Remove(row.Key);
            }
            selectedCounts[isLeft] = selectedKeys[isLeft].Count;
            GoToPage(PageNo);
        }

        DataTable BuildRowTable(DataDiffRow row)
        {
            var table = new DataTable("Row");
            table.Columns.Add("Column", typeof(string));
            table.Columns.Add("Left", typeof(string));
            table.Columns.Add("Right", typeof(string));
            table.Columns.Add("Differs", typeof(bool));
            for (int i = 0; i < Math.Max(leftColumns.Count, rightColumns.Count); i++)
                table.Rows.Add(
                    i < leftColumns.Count ? leftColumns[i] : rightColumns[i],
                    row.Left != null && i < row.Left.Length ? Convert.ToString(row.Left[i]) : null,
                    row.Right != null && i < row.Right.Length ? Convert.ToString(row.Right[i]) : null,
                    row.ChangedColumns != null && i < row.ChangedColumns.Length && row.ChangedColumns[i]);
            return table;
        }

        /// <summary>
        /// Asks for the key fields (QueryKeyFieldsWindow) among the columns read and compares
        /// again with them.
        /// </summary>
        void ChooseKeyFields()
        {
            var chosen = QueryKeyFieldsWindow.Ask(leftColumns, leftKeys);
            if (chosen == null || chosen.Count == 0)
            {
                ResultWarning = "The rows can't be matched without key fields.";
                OnPropertyChanged(string.Empty);
                return;
            }
            leftKeys = chosen;
            rightKeys = chosen.Select(k => (string.IsNullOrEmpty(_selectedLeft)
                ? rightColumns.FirstOrDefault(c => string.Equals(c, k, StringComparison.OrdinalIgnoreCase)) : null)
                ?? rightColumns[leftColumns.IndexOf(k)]).ToList();
            ((DataTableRecordSet)leftRecordSet).KeyColumns.Clear();
            ((DataTableRecordSet)leftRecordSet).KeyColumns.AddRange(leftKeys);
            ((DataTableRecordSet)rightRecordSet).KeyColumns.Clear();
            ((DataTableRecordSet)rightRecordSet).KeyColumns.AddRange(rightKeys);
            Recompare();
        }

        /// <summary>
        /// Opens the table structure diff of the two tables.
        /// </summary>
        void CompareDefinition()
        {
            var names = new CompareSelectedNames
            {
                Name1 = BatchTableComparison.GetDisplayName(FindTable(Side(true), leftTable)),
                Name2 = BatchTableComparison.GetDisplayName(FindTable(Side(false), rightTable)),
                IsRight1 = Side(true) != AppState.Instance.Left, IsRight2 = Side(false) != AppState.Instance.Left
            };
            Parent.OpenTab(Construct<TableStructureDiffTab>(t =>
                t._openArg = new TableStructureDiffTab.OpenArg { SelectedNames = names }));
        }

        /// <summary>
        /// The text diff of both tables' scripts.
        /// </summary>
        void CompareTextDefinition()
        {
            Table left = FindTable(Side(true), leftTable), right = FindTable(Side(false), rightTable);
            var tab = new TextDiffTab
            {
                _openArg = new TextDiffTab.OpenArg(ProjectItemType.TablesStructText, DisplayName)
                {
                    SelectedNames = new CompareSelectedNames { Name1 = left?.Name, Name2 = right?.Name, IsRight2 = true },
                    SelectedObjects = new CompareSelectedObjects { Item1 = left, Item2 = right },
                    Diffkey = Diffkey.CreateTabkey(ProjectItemType.TablesStructText, left?.BracketName, right?.BracketName),
                },
                TextLeft = left?.Text,
                TextRight = right?.Text,
            };
            tab.CreateDiff();
            Parent.OpenTab(tab);
        }

        /// <summary>
        /// The rows a merge or delete works on: the rows selected on the side given, or, with none
        /// selected, those of the page or of every page.
        /// </summary>
        List<DataDiffRow> RowsFor(bool isLeft, bool allPages)
        {
            if (selectedKeys[isLeft].Count > 0)
                return pageCache.Rows.Where(r => selectedKeys[isLeft].Contains(r.Key)).ToList();
            return pageCache.RowsOf(PageNo, allPages);
        }

        internal bool CanMerge => pageCache != null;

        /// <summary>
        /// Merges rows to the left or right side, or deletes them there (CmdMergeToLeft/Right,
        /// CmdDeleteLeft/Right): the confirmation, then the script in the run window, then the
        /// tab reads both sides again.
        /// </summary>
        internal void Merge(bool toRight, bool delete)
        {
            if (pageCache == null)
                return;
            bool sourceIsLeft = delete ? !toRight : toRight;
            var target = Side(!toRight);
            string targetTable = toRight ? rightTable : leftTable;
            var targetColumns = toRight ? rightColumns : leftColumns;
            var targetTypes = ((DataTableRecordSet)(toRight ? rightRecordSet : leftRecordSet)).ColumnTypes;
            var targetKeys = toRight ? rightKeys : leftKeys;
            var targetItem = FindTable(target, targetTable);
            // New IDs can be given where one key column, the primary key and an identity or integer one, identifies the rows.
            bool hasIdRemap = !delete && targetKeys.Count == 1
                && ((IFkTable)targetItem)?.PrimaryKeyFields?.SequenceEqual(targetKeys,
                    StringComparer.OrdinalIgnoreCase) == true
                && targetItem.Columns?.Any(c => string.Equals(c.Name, targetKeys[0], StringComparison.OrdinalIgnoreCase)
                    && (c.IsIdentity || c.TypeInfo is DataType.@int or DataType.bigint or DataType.smallint
                        or DataType.tinyint)) == true;
            var confirm = DataMergeConfirm.Ask(new DataMergeConfirm.OpenArg
            {
                TargetDb = target?.OpenInfo?.GetDisplayName(),
                Action = delete ? "Delete" : "Merge",
                ShowMergeAllPages = selectedKeys[sourceIsLeft].Count == 0 && TotalPages > 1,
                ShowUpdateOnlyChanged = !delete,
                HasIdRemap = hasIdRemap,
                HasIdRemapError_NoDL = hasIdRemap && MergeModel.IdRemapLevel(targetItem) == null,
            });
            if (!confirm.IsOk)
                return;
            var rows = RowsFor(sourceIsLeft, confirm.MergeAllPages);
            if (confirm.EnableIdRemap)
            {
                // Without a selection only the rows missing on the target get new IDs there.
                if (selectedKeys[sourceIsLeft].Count == 0)
                    rows = rows.Where(r => (toRight ? r.Right : r.Left) == null).ToList();
                MergeWithIdRemap(toRight, rows, target, targetItem);
                return;
            }
            var skip = MergeModel.ReadOnlyColumns(targetItem);
            var identity = MergeModel.IdentityColumns(targetItem);
            var model = MergeModel.ForDataMerge(targetTable, targetColumns, targetKeys, rows, toRight, delete,
                confirm.UpdateOnlyChanged, skip, identity, targetTypes);
            var execution = new MergeExecutionViewModel(model, target.OpenInfo, targetTable, delete)
            {
                HasIdentity = identity.Count > 0,
                AfterMergeAction = Load,
                BuildModel = withIdentity => MergeModel.ForDataMerge(targetTable, targetColumns, targetKeys, rows,
                    toRight, delete, confirm.UpdateOnlyChanged,
                    withIdentity ? skip : (skip ?? new List<string>()).Concat(identity).ToList(), identity, targetTypes),
            };
            new RunDataScriptWindow(execution).ShowDialog();
        }

        /// <summary>
        /// The merge with new IDs: IdRemapMerge shows the target's tables (this one selected)
        /// with their mapping tables, levels and parents; the tables chosen, and those whose IDs
        /// follow them, are merged in order: this table's rows as chosen, a following table's
        /// rows where its key holds a merged parent key, another chosen table's rows where a
        /// one-column foreign key refers to a merged key. Each table's new IDs go to its mapping
        /// table, which children and referring columns read. A table the source side lacks is shown,
        /// and nothing runs.
        /// </summary>
        void MergeWithIdRemap(bool toRight, List<DataDiffRow> rows, Project target, Table targetItem)
        {
            var tables = target.Tables.Cast<IFkTable>().ToList();
            var dialog = new IdRemapMerge(new IdRemapMerge.OpenArg { TargetIsRight = toRight, Tables = tables },
                target.OpenInfo.GetDisplayName());
            var own = dialog.MergeTables.FirstOrDefault(x => ReferenceEquals(x.Table, targetItem));
            if (own != null)
                own.IsSelected = true;
            var window = new AccdbMerge.IdRemapMergeWindow(dialog);
            if (window.ShowDialog() != true || !window.Result.IsOk)
                return;
            var ordered = window.Result.OrderedTablesToMerge.Select(x => (Table)x.Table).ToList();
            var models = new List<MergeModel>();
            var names = new List<string>();
            var mergedKeys = new Dictionary<Table, HashSet<string>>();
            var newMaps = new List<string>();
            using (var source = Side(toRight).OpenInfo.OpenConnection())
            {
                foreach (var table in ordered)
                {
                    string name = (table.OwnerSchema ?? "dbo") + "." + table.Name;
                    var keys = ((IFkTable)table).PrimaryKeyFields;
                    if (keys == null || keys.Count != 1)
                        continue;
                    DataTableRecordSet sourceRows;
                    try
                    {
                        sourceRows = DataTableRecordSet.Read(source, name, null, keys);
                    }
                    catch (DbException exc)
                    {
                        global::GarmeZo.Common.Log.Write.Line(exc);
                        AppMessageBox.Block(DisplayName,
                            $"{name} can't be read on the source side, so nothing was merged: {exc.Message}");
                        return;
                    }
                    List<DataDiffRow> tableRows = table == targetItem
                        ? rows
                        : MergeModel.IdRemapChildRows(sourceRows.Table, keys, table, mergedKeys, toRight);
                    mergedKeys[table] = new HashSet<string>(tableRows.Where(r => (toRight ? r.Left : r.Right) != null)
                        .Select(r => string.Join("\u001f", r.KeyValues
                            .Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)))));
                    // Columns that refer to a table merged now, or that has a mapping table, are mapped.
                    var parentMaps = ParentMapTables(target, table);
                    foreach (var key in table.ForeignKeyList
                        .Where(k => k.ColumnPairs?.Count == 1 && ordered.Contains(k.ReferencedTable)))
                        parentMaps[key.ColumnPairs[0].ParentColumnName] = MergeModel.IdRemapTableNameOf(
                            (key.ReferencedTable.OwnerSchema ?? "dbo") + "." + key.ReferencedTable.Name);
                    // A parent the user chose to map through another table, or to keep its IDs ("itself").
                    foreach (var key in table.ForeignKeyList.Where(k => k.ColumnPairs?.Count == 1))
                    {
                        var chosen = dialog.MapOtherParents
                            .FirstOrDefault(p => ReferenceEquals(p.ParentTable, key.ReferencedTable))?.MapTable;
                        if (chosen == null)
                            continue;
                        if (chosen.Title == IdRemapMerge.MapTableItselfTo)
                            parentMaps.Remove(key.ColumnPairs[0].ParentColumnName);
                        else
                            parentMaps[key.ColumnPairs[0].ParentColumnName] = chosen.Title;
                    }
                    bool createMap = FindTable(target, MergeModel.IdRemapTableNameOf(name)) == null;
                    if (createMap)
                        newMaps.Add(MergeModel.IdRemapTableNameOf(name));
                    string keyType = table.Columns
                        .First(c => string.Equals(c.Name, keys[0], StringComparison.OrdinalIgnoreCase)).SqlType;
                    // This table's rows are the tab's, paired by position with the target's columns.
                    models.Add(MergeModel.ForIdRemapMerge(name,
                        table == targetItem ? (toRight ? rightColumns : leftColumns) : sourceRows.ColumnNames,
                        keys[0], keyType, tableRows, toRight, parentMaps, createMap, false,
                        MergeModel.ReadOnlyColumns(table), MergeModel.IdentityColumns(table),
                        table == targetItem
                            ? ((DataTableRecordSet)(toRight ? rightRecordSet : leftRecordSet)).ColumnTypes
                            : sourceRows.ColumnTypes));
                    names.Add(name);
                }
            }
            if (window.Result.RemoveNewMappingTables && newMaps.Count > 0)
            {
                models.Add(MergeModel.ForDrop(newMaps));
                names.Add(string.Join(", ", newMaps));
            }
            var execution = new MergeExecutionViewModel(MergeModel.Combine(models), target.OpenInfo, names, false)
            {
                // Mapping tables made and kept by this run are read in, so the next remap finds them.
                AfterMergeAction = () =>
                {
                    if (newMaps.Count > 0 && !window.Result.RemoveNewMappingTables)
                    {
                        ProjectLoader.Load(target);
                        Parent.OnProjectsChanged();
                    }
                    Load();
                },
            };
            new RunDataScriptWindow(execution).ShowDialog();
        }

        /// <summary>
        /// The columns of a table that refer (by a one-column foreign key) to a table with a
        /// mapping table on that side, each with that mapping table.
        /// </summary>
        static Dictionary<string, string> ParentMapTables(Project project, Table table)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var key in table.ForeignKeyList
                .Where(k => k.ColumnPairs?.Count == 1 && k.ReferencedTable != null))
            {
                string map = MergeModel.IdRemapTableNameOf(
                    (key.ReferencedTable.OwnerSchema ?? "dbo") + "." + key.ReferencedTable.Name);
                if (FindTable(project, map) != null)
                    result[key.ColumnPairs[0].ParentColumnName] = map;
            }
            return result;
        }

        /// <summary>
        /// The tables an export writes: each side's rows of the page or of every page, after
        /// DataExportConfirm has asked which (when the settings say to ask); null when the user cancels.
        /// </summary>
        internal List<Tuple<string, DataTable>> ConfirmExportData()
        {
            if (pageCache == null)
                return null;
            var confirm = DataExportConfirm.Ask(TotalPages > 1);
            if (!confirm.IsOk)
                return null;
            return pageCache.ExportTables(PageNo, confirm.ExportAllPages, leftColumns, rightColumns);
        }
    }
}
