/*
 * Builds a dialog for mapping the fields of two tables, one on each side, for a custom data diff.
 * The constructor reads each side's tables into case-insensitive dictionaries keyed by display
 * name. Choosing a left or right table reads that table's fields and refills Items through
 * CustomDataDiffMapping.AutoFill, which marks the left table's primary key fields as keys. Turning
 * TablesFromBothProjects on or off reloads the right list and clears the right choice. The user
 * can reorder or delete rows. On confirmation, Accept names the mapping and can store it, with the
 * ResultFieldMap pairs, in the open diff profile.
 */
using GarmeZo.Common.SettingOptions;
using MssqlMerge.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System;
using System.Data;
using System.Linq;
using AccdbMerge.Common;
using global::GarmeZo.Dal;
using Profile = global::GarmeZo.Data.DiffProfile;

namespace AccdbMerge.ViewModel
{
    public class CustomDataDiffWindow : ViewModelBase, IDialogWindow
    {
        string leftTable;
        string rightTable;
        List<string> leftTables;
        List<string> rightTables;
        List<CustomDataDiffField> leftFields;
        List<CustomDataDiffField> rightFields;
        bool tablesFromBothProjects;
        bool tablesFromBothProjectsEnabled;
        /// <summary>
        /// Display name to record set for each side, filled by TablesOf. The two table lists show
        /// these keys, and ResultLeftTable, ResultRightTable and FieldsOf look the chosen names up
        /// here.
        /// </summary>
        Dictionary<string, IRecordSet> leftRecordSets;
        Dictionary<string, IRecordSet> rightRecordSets;
        ObservableCollection<CustomDataDiffItem> items;
        bool canChooseTables;
        string customMappingName;
        CustomDataDiffAutofill autoFill;

        /// <summary>
        /// The owner may set these fields directly. _mustSaveToDiffProfile forces SaveToDiffProfile
        /// to read true and makes CanSaveToDiffProfile false, so the box shows checked and locked.
        /// </summary>
        public bool _canSaveToDiffProfile = true;
        public bool _mustSaveToDiffProfile = false;
        bool saveToDiffProfile;

        RelayCommand cmdAutoFill;
        RelayCommand cmdMappingTop;
        RelayCommand cmdMappingUp;
        RelayCommand cmdMappingDown;
        RelayCommand cmdMappingBottom;

        public ObservableCollection<CustomDataDiffItem> Items { get => items; set => Set(ref items, value); }
        public bool CanChooseTables { get => canChooseTables; set => Set(ref canChooseTables, value); }
        internal string CustomMappingName { get => customMappingName; private set => customMappingName = value; }
        /// <summary>
        /// Choosing a table reads its fields and fills the mapping anew.
        /// </summary>
        public string LeftTable { get => leftTable; set { if (Set(ref leftTable, value)) {
            // leftFields must be replaced before FillItems, because FillItems pairs whatever
            // leftFields and rightFields hold at that moment. FillItems also reads ResultLeftTable
            // for the key fields, which depends on the LeftTable value just set.
            leftFields = FieldsOf(LeftProject, value); OnPropertyChanged(nameof(LeftFields)); FillItems(); } } }
        public string RightTable { get => rightTable; set { if (Set(ref rightTable, value)) {
            // When TablesFromBothProjects is off, RightProject is the same project as LeftProject.
            // FieldsOf then finds the name among the left record sets, which were read from that
            // same project.
            rightFields = FieldsOf(RightProject, value); OnPropertyChanged(nameof(RightFields)); FillItems(); } } }
        public IEnumerable<string> LeftTables { get => leftTables; }
        public IEnumerable<string> RightTables { get => rightTables; }
        public IEnumerable<CustomDataDiffField> LeftFields { get => leftFields; }
        public IEnumerable<CustomDataDiffField> RightFields { get => rightFields; }
        /// <summary>
        /// Off, both tables come from the left project; on, the right table comes from the right
        /// project.
        /// </summary>
        public bool TablesFromBothProjects { get => tablesFromBothProjects;
            // Only a real change reloads the right list. LoadRightTables also clears RightTable,
            // so a right choice from the other project does not survive the switch.
            set { if (Set(ref tablesFromBothProjects, value)) LoadRightTables(); } }
        public bool TablesFromBothProjectsEnabled { get => tablesFromBothProjectsEnabled; }
        public CustomDataDiffAutofill AutoFill { get => autoFill; set { if (Set(ref autoFill, value)) FillItems(); } }
        /// <summary>
        /// Reads true whenever saving is required, whatever the user last chose, so Accept stores
        /// the mapping in that case.
        /// </summary>
        public bool SaveToDiffProfile { get => saveToDiffProfile || _mustSaveToDiffProfile;
            set => Set(ref saveToDiffProfile, value); }
        /// <summary>
        /// The box can be changed while a diff profile is open and saving is allowed and not
        /// required.
        /// </summary>
        public bool CanSaveToDiffProfile { get => _canSaveToDiffProfile && !_mustSaveToDiffProfile && Profile.Current != null; }
        public string SaveToDiffProfileTitle { get => "Save to the diff profile"; }

        public ICommand CmdAutoFill => cmdAutoFill;
        public ICommand CmdMappingTop => cmdMappingTop;
        public ICommand CmdMappingUp => cmdMappingUp;
        public ICommand CmdMappingDown => cmdMappingDown;
        public ICommand CmdMappingBottom => cmdMappingBottom;

        internal IRecordSet ResultLeftTable
            { get => LeftTable != null && leftRecordSets.TryGetValue(LeftTable, out var table) ? table : null; }
        internal IRecordSet ResultRightTable
            { get => RightTable != null && rightRecordSets.TryGetValue(RightTable, out var table) ? table : null; }
        /// <summary>
        /// The mapped rows in their order: a pair with both fields and a part other than None.
        /// </summary>
        internal List<FieldMapItem> ResultFieldMap
        {
            // Rows with only one field (left-only or right-only pairs from auto-fill) and rows of
            // type None drop out. The Items order is kept, so moving rows reorders the map.
            // Example: [Id/Id as Key, Name/(none), Qty/Qty as None] yields only Id.
            get => Items.Where(i => i.LeftField != null && i.RightField != null && i.MapItemType != FieldMapItemType.None)
                .Select(i => new FieldMapItem
                {
                    SourceName = i.LeftField.Name,
                    TargetName = i.RightField.Name,
                    ItemType = i.MapItemType,
                    SortDirection = CustomDataDiffMapping.ToSortDirection(i.SortDirection),
                    IsVisible = true,
                }).ToList();
        }

        /// <summary>
        /// The left tables come from the left project (the right one when only it is loaded);
        /// the auto-fill and the choice of projects start as the settings say.
        /// </summary>
        public CustomDataDiffWindow()
        {
            items = new ObservableCollection<CustomDataDiffItem>();
            canChooseTables = true;
            autoFill = Settings.Instance.DataDiff.DefaultCustomDataDiffAutofill;
            tablesFromBothProjectsEnabled = Project.Left != null && Project.Right != null;
            // With only one project loaded, the option is off and disabled, so both tables come
            // from that one project.
            tablesFromBothProjects = tablesFromBothProjectsEnabled
                && Settings.Instance.DataDiff.DefaultCustomDataDiffTablesFromBothProjects;
            leftFields = new List<CustomDataDiffField>();
            rightFields = new List<CustomDataDiffField>();
            // tablesFromBothProjects is set above this line on purpose. RightProject reads it, so
            // setting it later would read the right tables from the wrong project.
            leftRecordSets = TablesOf(LeftProject);
            leftTables = leftRecordSets.Keys.ToList();
            rightRecordSets = TablesOf(RightProject);
            rightTables = rightRecordSets.Keys.ToList();
            // Auto-fill is offered once at least one side has fields.
            cmdAutoFill = new RelayCommand(p => FillItems(), p => leftFields.Count > 0 || rightFields.Count > 0);
            // Each move command passes MoveTo the target index computed from the current one: 0
            // for top, index - 1 for up, index + 1 for down, and Count - 1 for bottom. The index
            // is -1 when the parameter is not a row of Items.
            cmdMappingTop = new RelayCommand(p => Move(p, index => 0), p => p is CustomDataDiffItem);
            cmdMappingUp = new RelayCommand(p => Move(p, index => index - 1), p => p is CustomDataDiffItem);
            cmdMappingDown = new RelayCommand(p => Move(p, index => index + 1), p => p is CustomDataDiffItem);
            cmdMappingBottom = new RelayCommand(p => Move(p, index => Items.Count - 1), p => p is CustomDataDiffItem);
        }

        /// <summary>
        /// Falls back to the right project when only it is loaded, so the left list is never empty
        /// just because the left side is missing.
        /// </summary>
        internal Project LeftProject => Project.Left ?? Project.Right;
        internal Project RightProject => TablesFromBothProjects ? Project.Right : LeftProject;

        /// <summary>
        /// The tables of a project by the name the lists show ("dbo.Orders").
        /// </summary>
        static Dictionary<string, IRecordSet> TablesOf(Project project)
        {
            // A null project gives an empty dictionary. Tables are added in display-name order.
            // Two names that differ only in case share one key, and the later table replaces the
            // earlier one.
            var tables = new Dictionary<string, IRecordSet>(StringComparer.OrdinalIgnoreCase);
            foreach (var table in (project?.Tables ?? new List<Table>())
                .OrderBy(BatchTableComparison.GetDisplayName, StringComparer.OrdinalIgnoreCase))
                tables[BatchTableComparison.GetDisplayName(table)] = table;
            return tables;
        }

        void LoadRightTables()
        {
            rightRecordSets = TablesOf(RightProject);
            rightTables = rightRecordSets.Keys.ToList();
            OnPropertyChanged(nameof(RightTables));
            // Cleared last so that its setter, when the value changes, empties rightFields
            // (FieldsOf returns nothing for null) and refills the mapping without the old table's
            // fields.
            RightTable = null;
        }

        /// <summary>
        /// The fields of a table: its loaded columns, else the columns the project's catalog
        /// gives.
        /// </summary>
        List<CustomDataDiffField> FieldsOf(Project project, string tableName)
        {
            // Looks in the left dictionary only when asked for the left project and the name is a
            // left key; otherwise it looks in the right one.
            var recordSets = project == LeftProject && tableName != null && leftRecordSets.ContainsKey(tableName)
                ? leftRecordSets : rightRecordSets;
            // Only Table record sets yield fields here. A null name, an unknown name or any other
            // record set gives an empty list.
            if (tableName == null || !recordSets.TryGetValue(tableName, out var recordSet) || !(recordSet is Table table))
                return new List<CustomDataDiffField>();
            if (table.Columns != null && table.Columns.Count > 0)
                return table.Columns.Select(c => new CustomDataDiffField { Name = c.Name, Type = c.TypeInfo }).ToList();
            // Used only when no columns are loaded. A null result gives no fields. DATA_TYPE is
            // parsed case-insensitively, and a type name DataType does not know becomes
            // default(DataType).
            var columns = project.SelectTableColumns(null, table.OwnerSchema, table.Name, false, null);
            if (columns == null)
                return new List<CustomDataDiffField>();
            return columns.Rows.Cast<DataRow>().Select(r => new CustomDataDiffField
            {
                Name = Convert.ToString(r["COLUMN_NAME"]),
                Type = Enum.TryParse(Convert.ToString(r["DATA_TYPE"]), true, out DataType type) ? type : default(DataType),
            }).ToList();
        }

        /// <summary>
        /// Fills the mapping from the fields of both tables as AutoFill says; the left table's
        /// primary key fields become the key, sorted ascending.
        /// </summary>
        void FillItems()
        {
            // Key fields come only from the left table and are read before Items is cleared. If
            // the left choice is not a Table, no row is made a key.
            var keyFields = ResultLeftTable is Table table ? BatchTableComparison.GetKeyFields(table) : new List<string>();
            Items.Clear();
            foreach (var pair in CustomDataDiffMapping.AutoFill(leftFields, rightFields, AutoFill))
            {
                var type = CustomDataDiffMapping.GetMapItemType(pair.Key, pair.Value, keyFields);
                Items.Add(new CustomDataDiffItem
                {
                    LeftField = pair.Key,
                    RightField = pair.Value,
                    MapItemType = type,
                    SortDirection = type == FieldMapItemType.Key ? CustomDataDiffSorting.Ascending : CustomDataDiffSorting.None,
                    CanMap = pair.Key != null && pair.Value != null,
                    CanSort = pair.Key != null && pair.Value != null,
                });
            }
        }

        void Move(object item, Func<int, int> wanted)
        {
            // Gives -1 when the parameter is not a CustomDataDiffItem of Items.
            var index = Items.IndexOf(item as CustomDataDiffItem);
            CustomDataDiffMapping.MoveTo(Items, index, wanted(index));
        }

        /// <summary>
        /// Removes a row of the mapping; returns the row to select next (-1 for none).
        /// </summary>
        internal int DeleteItem(object item)
        {
            // The chosen row's index, or -1 when it is not a row of Items, goes to
            // CustomDataDiffMapping.Delete, which also gives the row to select next.
            return CustomDataDiffMapping.Delete(Items, Items.IndexOf(item as CustomDataDiffItem));
        }

        /// <summary>
        /// Called when the dialog is confirmed: names the mapping after its tables and, when asked
        /// to, keeps it in the diff profile.
        /// </summary>
        internal void Accept()
        {
            // The name is set even when nothing is saved, so the caller can read it. Example:
            // dbo.Orders on both sides gives "dbo.Orders"; dbo.Orders and dbo.Orders2 give
            // "dbo.Orders - dbo.Orders2".
            CustomMappingName = string.Equals(LeftTable, RightTable, StringComparison.OrdinalIgnoreCase)
                ? LeftTable : LeftTable + " - " + RightTable;
            var profile = Profile.Current;
            // Nothing is stored unless saving was chosen or required and a diff profile is open.
            if (!SaveToDiffProfile || profile == null)
                return;
            profile.TableMappings = profile.TableMappings ?? new List<Profile.TableMapping>();
            // Each stored mapping gets a new Id. The batch data diff tab selects mappings for a
            // data slice by this Id.
            profile.TableMappings.Add(new Profile.TableMapping
            {
                Id = Guid.NewGuid(),
                DisplayName = CustomMappingName,
                Created = DateTime.Now,
                TableName1 = ToProfileName(ResultLeftTable as Table),
                TableName2 = ToProfileName(ResultRightTable as Table),
                ColumnMappings = ResultFieldMap.Select(f => new Profile.ColumnMapping { Type = f.ItemType,
                    SortOrder = f.SortDirection, Name1 = f.SourceName, Name2 = f.TargetName }).ToList(),
            });
            profile.Save();
        }

        static Profile.TableName ToProfileName(Table table)
        {
            // A null table, for example a chosen record set that is not a Table, is stored as a
            // null name.
            return table == null ? null : new Profile.TableName { Name = table.Name, Schema = table.OwnerSchema };
        }
    }
}
