/*
 * Backs a dialog in which the user picks the tables to merge with ID remapping and, for each other
 * parent those tables point to, the table its IDs map through. The constructor builds one
 * selection row per table that MergeModel.IsIdRemapTable does not match, and gives each row
 * OnSelectionChanged as its callback. Ticking a row runs OnSelectionChanged, which asks
 * MergeModel.IdRemapSelect for the whole selected set, writes that set back to every row, and
 * rebuilds MapOtherParents with a default mapping choice for each parent. Accept then returns the
 * selected tables in MergeModel.IdRemapMergeOrder order inside a Result.
 */
using GarmeZo.Data;
using GarmeZo.Dal;
using GarmeZo.ViewModel.Progress;
using GarmeZo.Ui.Tab;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GarmeZo.Ui;
using MssqlMerge.Ui.Tab;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MssqlMerge.Data;
using MssqlMerge.Ui;
using GarmeZo;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace AccdbMerge.ViewModel
{
    public class IdRemapMerge : ViewModelBase, IDialogWindow
    {
        internal const string MappingTablePrefix = "~map_";
        internal string mapTableSuffix;
        internal static Regex tableNameRegex;
        internal static int mapTableCounter;

        /// <summary>
        /// Title of the first entry in every MapTableList, the entry that maps a parent through its
        /// own table; the static constructor loads it once from the resources.
        /// </summary>
        public static readonly string MapTableItselfTo;

        static IdRemapMerge()
        {
            MapTableItselfTo = Resources.MapTableItselfTo;
        }

        public string Database { get; private set; }

        public string MergeWhat { get; private set; }
        public List<MergeTableSelection> MergeTables { get; private set; }
        public List<MapParentSelection> MapOtherParents { get; private set; }
        /// <summary>
        /// False both when the list is null and when it is empty, because a null Count compared
        /// with 0 gives false.
        /// </summary>
        public bool HasOtherParents => MapOtherParents?.Count > 0;
        public bool RemoveNewMappingTables { get; set; } = true;
        /// <summary>
        /// Read by the view after OnSelectionChanged raises its change. At least one table must be
        /// selected, and no selected table may have its IdParent selected too, so selecting both a
        /// child and its direct parent turns OK off.
        /// </summary>
        public bool CanOk
        {
            get
            {
                var tablesToMerge = MergeTables.Where(x => x.IsSelected).ToList();

                if (tablesToMerge.Count == 0)
                    return false;

                // don't allow merging tables whose direct parent is also being merged
                if (tablesToMerge.Any(x => tablesToMerge.Any(y => ReferenceEquals(y.Table, x.Table.IdParent))))
                    return false;

                return true;
            }
        }
        /// <summary>
        /// Inverse of CanOk for bindings that need the opposite value.
        /// </summary>
        public bool CanNotOk => !CanOk;

        /// <summary>
        /// Kept so that OnSelectionChanged can offer the mapping tables it lists and Accept can
        /// return it as Result.Requested.
        /// </summary>
        OpenArg openArg;

        /// <summary>The selection rules of MergeModel hold between the rows.</summary>
        public IdRemapMerge(OpenArg arg, string database)
        {
            openArg = arg;
            Database = database;
            MergeWhat = arg.TargetIsRight ? "Merge to the right" : "Merge to the left";
            // Mapping tables get no row of their own; they come back later only as choices in
            // MapTableList.
            var tables = arg.Tables.Where(t => !MergeModel.IsIdRemapTable(t.Name)).ToList();
            // Tables without a level, such as those in a circle of parents, sort as int.MaxValue
            // and so come last; tables on the same level sort by name with case ignored.
            MergeTables = tables
                .OrderBy(t => MergeModel.IdRemapLevel(t) ?? int.MaxValue).ThenBy(t => t.Name, StringComparer.OrdinalIgnoreCase)
                .Select(t =>
                {
                    // Only for a Table: each foreign key with exactly one column pair and a known
                    // referenced table maps its column name, case ignored, to that table. When
                    // several keys use the same column, the first key wins. For any other IFkTable
                    // the map is null.
                    var parentByCol = (t as Table)?.ForeignKeyList
                        .Where(k => k.ColumnPairs?.Count == 1 && k.ReferencedTable != null)
                        .GroupBy(k => k.ColumnPairs[0].ParentColumnName, StringComparer.OrdinalIgnoreCase)
                        .ToDictionary(g => g.Key, g => (IFkTable)g.First().ReferencedTable, StringComparer.OrdinalIgnoreCase);
                    // OtherParents leaves out the table itself and its IdParent and holds each
                    // parent once.
                    return new MergeTableSelection
                    {
                        Table = t,
                        DirectChildren = MergeModel.IdRemapDirectChildren(t, tables),
                        // A table's own foreign keys name its parents; other tables tell theirs by their children.
                        OtherParents = parentByCol != null
                            ? parentByCol.Values.Where(p => !ReferenceEquals(p, t) && !ReferenceEquals(p, t.IdParent))
                                .Distinct().ToList()
                            : MergeModel.IdRemapOtherParents(t, tables),
                        MapTable = MergeModel.IdRemapTableName(t),
                        ParentByCol = parentByCol,
                        selectionChanged = OnSelectionChanged,
                    };
                }).ToList();
            // Starts empty, so HasOtherParents stays false until the first selection change.
            MapOtherParents = new List<MapParentSelection>();
        }

        /// <summary>
        /// Set while the computed selection is written back to the rows; each changed row calls
        /// OnSelectionChanged again, and this flag makes those nested calls skip straight to
        /// rebuilding the parent list.
        /// </summary>
        bool isApplyingSelection;

        void OnSelectionChanged(MergeTableSelection row, bool value)
        {
            if (!isApplyingSelection)
            {
                isApplyingSelection = true;
                var all = MergeTables.Select(x => x.Table).ToList();
                // The row's own new value is passed on its own and is left out of the current set,
                // so IdRemapSelect can decide the effect of this one change. The row may end up
                // with a different value than the one the user clicked.
                var selected = MergeModel.IdRemapSelect(
                    new HashSet<IFkTable>(MergeTables.Where(x => x.IsSelected && x != row).Select(x => x.Table)),
                    row.Table, value, all);
                foreach (var other in MergeTables)
                {
                    // The setter calls back only when the value changes, and it raises no change
                    // notification. RefreshSelection therefore notifies for every row, including
                    // rows whose value stayed the same.
                    other.IsSelected = selected.Contains(other.Table);
                    other.RefreshSelection();
                }
                isApplyingSelection = false;
            }
            // Existing mapping tables in the opened set become the extra choices offered for each
            // parent.
            var mapTables = openArg.Tables.Where(t => MergeModel.IsIdRemapTable(t.Name)).ToList();
            // A parent merged in this run always maps through its new mapping table.
            var merged = MergeModel.IdRemapMergeOrder(MergeTables.Where(x => x.IsSelected).Select(x => x.Table),
                MergeTables.Select(x => x.Table));
            // The parents are those of all selected rows, each taken once, excluding tables merged
            // in this run. Only Table instances are kept. Each list starts with the parent itself,
            // under MapTableItselfTo, followed by every mapping table.
            MapOtherParents = MergeTables.Where(x => x.IsSelected).SelectMany(x => x.OtherParents ?? new List<IFkTable>())
                .Distinct().Where(p => !merged.Contains(p)).OfType<Table>()
                .Select(parent => new MapParentSelection
                {
                    ParentTable = parent,
                    MapTableList = new ObservableCollection<MapParentLookupValue>(
                        new[] { new MapParentLookupValue { Title = MapTableItselfTo, TableBracketName = parent.BracketName } }
                        .Concat(mapTables.Select(m =>
                            new MapParentLookupValue { Title = m.Name, TableBracketName = m.BracketName }))),
                }).ToList();
            // The default choice is the mapping table named by MergeModel.IdRemapTableName for the
            // parent. If there is none, the choice falls back to entry 0, which always exists
            // because it is the parent itself.
            foreach (var parent in MapOtherParents)
                parent.MapTable = parent.MapTableList
                    .FirstOrDefault(m => m.Title == MergeModel.IdRemapTableName(parent.ParentTable))
                    ?? parent.MapTableList[0];
            // These values are computed, so the view learns of the new selection only through the
            // notifications raised here.
            OnPropertyChanged(nameof(MapOtherParents));
            OnPropertyChanged(nameof(HasOtherParents));
            OnPropertyChanged(nameof(CanOk));
            OnPropertyChanged(nameof(CanNotOk));
        }

        /// <summary>
        /// Always reports OK. Each table's ColumnMappings starts as an empty dictionary to be
        /// filled during the merge.
        /// </summary>
        internal Result Accept()
        {
            var all = MergeTables.Select(x => x.Table).ToList();
            return new Result
            {
                IsOk = true,
                Requested = openArg,
                RemoveNewMappingTables = RemoveNewMappingTables,
                OrderedTablesToMerge = MergeModel.IdRemapMergeOrder(
                    MergeTables.Where(x => x.IsSelected).Select(x => x.Table), all)
                    .Select(t => new Result.MergeTable { Table = t,
                        ColumnMappings = new Dictionary<string, MergeExecutionViewModel.IdRemapEntry>() }).ToList(),
            };
        }

        public class MergeTableSelection : ViewModelBase
        {
            /// <summary>
            /// Set by IdRemapMerge's constructor; it is called after the new value has been stored.
            /// </summary>
            internal Action<MergeTableSelection, bool> selectionChanged;
            bool isSelected;
            public bool IsSelected
            {
                get => isSelected;
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    // This guard stops loops: writing back an unchanged value from
                    // OnSelectionChanged does not call back again.
                    if (isSelected == value)
                        return;

                    isSelected = value;
                    selectionChanged?.Invoke(this, value);
                }
            }

            public IFkTable Table { get; set; }
            /// <summary>
            /// The level the merge orders by (MergeModel.IdRemapLevel); empty for a circle of parents.
            /// </summary>
            public int? Depth => MergeModel.IdRemapLevel(Table);

            public List<IFkTable> DirectChildren { get; set; }
            /// <summary>
            /// Null when there are no children, so the view shows nothing. Otherwise the children
            /// are sorted by BracketName and joined with ", ", so children B and A give "Direct
            /// children: A, B".
            /// </summary>
            public string DirectChildrenDesc
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get =>
                    DirectChildren?.Count > 0 ?
                        $"Direct children: {DirectChildren.OrderBy(x => x.BracketName).Select(x => x.BracketName).JoinToString(", ")}" : null;
            }

            public List<IFkTable> OtherParents { get; set; }
            public string OtherParentsDesc
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get => OtherParents?.Count > 0 ? $"Other parents: {OtherParents.OrderBy(x => x.BracketName).Select(x => x.BracketName).JoinToString(", ")}" : null;
            }

            /// <summary>
            /// Column name, case ignored, to the parent that the column's single-column foreign key
            /// references; null when the row's table is not a Table.
            /// </summary>
            internal Dictionary<string, IFkTable> ParentByCol { get; set; }
            /// <summary>
            /// Name from MergeModel.IdRemapTableName for this row's table.
            /// </summary>
            public string MapTable { get; set; }

            /// <summary>
            /// Needed because the IsSelected setter raises no change notification of its own.
            /// </summary>
            internal void RefreshSelection()
            {
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public class MapParentLookupValue : ViewModelBase
        {
            public string Title { get; set; }
            public string TableBracketName { get; set; }
        }

        /// <summary>
        /// One row per other parent; MapTable holds the entry the user chose from MapTableList.
        /// </summary>
        public class MapParentSelection : ViewModelBase
        {
            public Table ParentTable { get; set; }
            public ObservableCollection<MapParentLookupValue> MapTableList { get; set; }
            public MapParentLookupValue MapTable { get; set; }
        }

        public class OpenArg
        {
            /// <summary>
            /// Only chooses the text in MergeWhat; Tables supplies the rows as well as the mapping
            /// tables.
            /// </summary>
            public bool TargetIsRight { get; set; }

            internal List<IFkTable> Tables { get; set; }
            internal List<int> PageIds { get; set; }
            internal PageType PageType { get; set; }
        }

        public class Result
        {
            public bool IsOk { get; set; }
            public OpenArg Requested { get; set; }

            public static Result Default;

            public class MergeTable
            {
                public IFkTable Table { get; set; }

                internal Dictionary<string, MergeExecutionViewModel.IdRemapEntry> ColumnMappings { get; set; }
            }

            /// <summary>
            /// Already ordered by MergeModel.IdRemapMergeOrder, so the tables run in that order.
            /// </summary>
            public List<MergeTable> OrderedTablesToMerge { get; set; }
            public bool RemoveNewMappingTables { get; set; }
        }
    }
}
