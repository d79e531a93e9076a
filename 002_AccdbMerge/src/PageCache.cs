/*
 * Paging and export support for data diffs. PageCache takes the full list of diff rows and keeps a
 * copy filtered by a show filter. From that copy it serves pages, page and state counts, and
 * per-side export tables, inheriting the paging constants and state fields of CacheStateBase. The
 * DiffSetBase subclasses each yield a diff key per side from their own nullable bounds, with null
 * for sub keys. FieldMapItem describes one mapped field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using GarmeZo.Dal;
using GarmeZo.LocalCache;

internal abstract class CacheStateBase
{
    public const int DefaultPage = 0;
    /// <summary>
    /// Page size used by a PageCache that is given zero or a negative size.
    /// </summary>
    public const int PageSize = 100;
    public const int MaxPages = 500;

    public virtual int TotalPages { get; set; }
    public virtual long ReadTicks { get; set; }
    public virtual long WriteTicks { get; set; }
    public virtual long CacheHitCount { get; set; }
    public virtual long CacheMissCount { get; set; }
    public virtual long LastAccessTicks { get; set; }

    internal List<FieldMapItem> FieldMapItems;
    internal DataTable ResultTable;
    internal int PageCount;
    internal PageType PageKind;
    internal List<int> RowIds;
    internal List<int> PageIds;
    internal List<int> KeyIds;
    internal List<int> SortIds;
    internal List<Func<object, object>> RowFilters;
    internal List<Func<object, object>> ValueSelectors;
    internal List<Func<object, object>> SortSelectors;
    internal List<Func<object, object>> GroupSelectors;
    internal int OffsetRows;
    internal int LimitRows;
    internal string FilterText;
    internal string SortText;
    internal string GroupText;
    internal string SearchText;
    internal string TableName;
    internal string ViewName;
    internal List<int> SelectedIds;
    internal List<int> HiddenIds;
    internal List<bool> ExpandedFlags;
    internal DataDiffCache DiffCache;

    internal class CachedPage
    {
        public int PageNo { get; private set; }

        private object[] values = null;

        // メモリ対策として、値設定時は応答和を確認し変更なしの場合は古い方に置き換える
        public object[] Values
        {
            get { return values; }
            // SequenceEqual compares element by element with Equals, so boxed values match by
            // value; for example, an old array {1, "a"} and a new {1, "a"} keep the old reference.
            set
            {
                // An equal array keeps the old reference so the new copy can be collected; null
                // clears the page.
                if (values == null || value == null || !values.SequenceEqual(value)) values = value;
            }
        }

        public bool IsLocked { get; set; }
    }
}

/// <summary>
/// A diff set whose key is null for every side and sub key; Instance is the one shared object.
/// </summary>
internal class NullDiffSet : DiffSetBase
{
    private static readonly NullDiffSet instance = new NullDiffSet();
    public static NullDiffSet Instance => instance;

    internal override Nullable<int> CalculateDiffKey(
        bool isSubKey, bool isLeft)
    {
        // 使われているようにみえて、常にnullを返している
        return null;
    }
}

internal class NullableRangeOptions : DiffSetBase
{
    internal Nullable<int> StartOffset { get; set; }
    internal Nullable<int> EndOffset { get; set; }
    internal Nullable<int> StepSize { get; set; }
    internal Nullable<int> MaxItems { get; set; }

    internal override Nullable<int> CalculateDiffKey(
        bool isSubKey, bool isLeft)
    {
        // Sub keys have no value. The left key comes from StartOffset and the right from
        // EndOffset, both passed through KeyOrderFixer.FormatKeyOrder.
        if (isSubKey == true) return null;

        return KeyOrderFixer.FormatKeyOrder(isLeft ? StartOffset : EndOffset);
    }
}

internal class FieldMapItem
{
    internal string SourceName { get; set; }
    internal string TargetName { get; set; }

    internal FieldMapItemType ItemType { get; set; }

    internal ListSortDirection? SortDirection { get; set; }

    internal bool IsVisible { get; set; }
    internal bool IsReadOnly { get; set; }

    /// <summary>
    /// Derived from SortDirection alone: an item with source and target names but no sort direction
    /// reports false.
    /// </summary>
    internal bool HasMapping => SortDirection != null;
}

internal class PartialDiffSet : DiffSetBase
{
    internal Nullable<int> FirstIndex { get; set; }
    internal Nullable<int> LastIndex { get; set; }

    internal override Nullable<int> CalculateDiffKey(
        bool isSubKey, bool isLeft)
    {
        // Left keys come from FirstIndex and right keys from LastIndex; sub keys are always null.
        if (isSubKey == true) return null;

        return isLeft ? FirstIndex : LastIndex;
    }
}

internal abstract class DiffSetBase
{
    /// <summary>
    /// Returns the key for the left or right side; every shown subclass gives null when isSubKey is
    /// true.
    /// </summary>
    internal abstract Nullable<int> CalculateDiffKey(
        bool isSubKey, bool isLeft);

    internal DataTable DiffTable { get; set; }
    internal List<RowRange> DiffItems { get; private set; }
    internal int AddedCount { get; set; }
    internal int ChangedCount { get; set; }
    internal int RemovedCount { get; set; }
    internal int MovedCount { get; set; }
    internal int UnchangedCount { get; set; }
    internal DataDiffCache DiffCache { get; set; }
}

/// <summary>
/// The rows of a data diff that the show filter lets through, in pages numbered from zero.
/// </summary>
internal class PageCache : CacheStateBase
{
    /// <summary>
    /// Held as given, while rows is filtered once in the constructor. Rows later added to or
    /// removed from the passed list therefore show in AllRows and Count, but not in Rows, pages or
    /// TotalPages.
    /// </summary>
    readonly List<DataDiffRow> allRows;
    readonly List<DataDiffRow> rows;
    readonly int pageSize;

    /// <summary>
    /// The name of the state column added before the columns read: longer than the 128
    /// characters a SQL Server column name may have, so no column read can take it. Its caption,
    /// State, is what the grid and the export show.
    /// </summary>
    internal static readonly string StateColumn = "State" + new string('_', 124);

    internal PageCache(List<DataDiffRow> allRows, int pageSize,
        AccdbMerge.ViewModel.ItemListDiffType filter = AccdbMerge.ViewModel.ItemListDiffType.All)
    {
        this.allRows = allRows;
        // Zero or a negative size falls back to PageSize, so 0 gives pages of 100.
        this.pageSize = pageSize > 0 ? pageSize : PageSize;
        rows = allRows.Where(r => Passes(r, filter)).ToList();
    }

    /// <summary>
    /// New: on one side only; Changed: on both with a difference; Unchanged: on both, equal.
    /// </summary>
    internal static bool Passes(DataDiffRow row, AccdbMerge.ViewModel.ItemListDiffType filter)
    {
        // New tests IsNew rather than State. NewAndChanged lets through every state except
        // Unchanged. All, and any value not listed, pass every row.
        switch (filter)
        {
            case AccdbMerge.ViewModel.ItemListDiffType.New:
                return row.IsNew;
            case AccdbMerge.ViewModel.ItemListDiffType.Changed:
                return row.State == DataDiffRowState.Changed;
            case AccdbMerge.ViewModel.ItemListDiffType.NewAndChanged:
                return row.State != DataDiffRowState.Unchanged;
            case AccdbMerge.ViewModel.ItemListDiffType.Unchanged:
                return row.State == DataDiffRowState.Unchanged;
            default:
                return true;
        }
    }

    /// <summary>
    /// Every row of the diff, whatever the filter.
    /// </summary>
    internal List<DataDiffRow> AllRows => allRows;

    internal List<DataDiffRow> Rows => rows;

    /// <summary>
    /// At least one page, even with no rows.
    /// </summary>
    public override int TotalPages
    {
        // Ceiling division: 250 rows at 100 a page give (250 + 99) / 100 = 3, while no rows give
        // 0, which is raised to 1.
        get { return Math.Max(1, (rows.Count + pageSize - 1) / pageSize); }
    }

    internal List<DataDiffRow> GetPage(int pageNo)
    {
        // Pages count from zero: page 2 of 250 rows skips 200 and returns the last 50, and a page
        // past the end returns an empty list.
        return rows.Skip(pageNo * pageSize).Take(pageSize).ToList();
    }

    internal List<DataDiffRow> RowsOf(int pageNo, bool allPages)
    {
        // With allPages set, the filtered list itself is returned, not a copy.
        return allPages ? rows : GetPage(pageNo);
    }

    /// <summary>
    /// Rows of the whole diff.
    /// </summary>
    internal int Count(DataDiffRowState state)
    {
        // Counts over every row, filtered or not, whereas CountOnPage counts only the filtered
        // rows of one page.
        return allRows.Count(r => r.State == state);
    }

    internal int CountOnPage(int pageNo, DataDiffRowState state)
    {
        return GetPage(pageNo).Count(r => r.State == state);
    }

    /// <summary>
    /// One table per side with the state of each row and the side's columns.
    /// </summary>
    internal List<Tuple<string, DataTable>> ExportTables(int pageNo, bool allPages, IList<string> leftColumns,
        IList<string> rightColumns)
    {
        var source = RowsOf(pageNo, allPages);
        // The same rows feed both tables, so a row present on both sides appears once in each.
        return new List<Tuple<string, DataTable>>
        {
            Tuple.Create("Left", ExportTable("Left", source, leftColumns, true)),
            Tuple.Create("Right", ExportTable("Right", source, rightColumns, false)),
        };
    }

    static DataTable ExportTable(string name, List<DataDiffRow> source, IList<string> columns, bool isLeft)
    {
        var table = new DataTable(name);
        table.Columns.Add(StateColumn, typeof(string)).Caption = "State";
        foreach (var column in columns)
            table.Columns.Add(column, typeof(object));
        foreach (var row in source)
        {
            var values = isLeft ? row.Left : row.Right;
            // A row missing on this side is left out of this side's table.
            if (values == null)
                continue;
            var exported = new object[columns.Count + 1];
            exported[0] = row.State.ToString();
            // Copies at most as many values as there are columns: with 3 columns, a 5-value row
            // keeps its first 3, and a 2-value row leaves the third cell empty.
            Array.Copy(values, 0, exported, 1, Math.Min(values.Length, columns.Count));
            table.Rows.Add(exported);
        }
        return table;
    }
}
