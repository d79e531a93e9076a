/// <summary>
/// Per-kind change counts for one object type; each count is nullable, so a missing count stays
/// distinct from zero.
/// </summary>
internal class ObjectChangeSummary
{
    private readonly string _objectType;
    private readonly int? _added;
    private readonly int? _removed;
    private readonly int? _modified;
    private readonly int? _renamed;
    private readonly int? _changed;
    private readonly int? _skipped;
    private readonly int? _conflicted;
    private readonly int? _unchanged;

    public string ObjectType { get; }
    public int? Added { get; }
    public int? Removed { get; }
    public int? Modified { get; }
    public int? Renamed { get; }
    public int? Changed { get; }
    public int? Skipped { get; }
    public int? Conflicted { get; }
    public int? Unchanged { get; }

    /// <summary>
    /// The categories the start page counts, one row each.
    /// </summary>
    internal static readonly MssqlMerge.Data.ProjectItemType[] Categories =
    {
        MssqlMerge.Data.ProjectItemType.Tables, MssqlMerge.Data.ProjectItemType.Views,
        MssqlMerge.Data.ProjectItemType.ProceduresAndFunctions,
        MssqlMerge.Data.ProjectItemType.Triggers, MssqlMerge.Data.ProjectItemType.Indexes, MssqlMerge.Data.ProjectItemType.Keys,
        MssqlMerge.Data.ProjectItemType.ForeignKeys, MssqlMerge.Data.ProjectItemType.Defaults,
    };

    internal ObjectChangeSummary(string objectType, int added, int removed, int changed, int unchanged)
    {
        ObjectType = objectType;
        Added = added;
        Removed = removed;
        Changed = changed;
        Modified = changed;
        Unchanged = unchanged;
    }

    /// <summary>
    /// Objects of the left side: those only there (Added), changed and unchanged.
    /// </summary>
    internal int? LeftTotal => Added + Changed + Unchanged;

    /// <summary>
    /// Objects of the right side: those only there (Removed), changed and unchanged.
    /// </summary>
    internal int? RightTotal => Removed + Changed + Unchanged;

    /// <summary>
    /// Counts one category over both projects as its object list pairs and compares them: a
    /// LeftNew object is Added, a RightNew one Removed.
    /// </summary>
    internal static ObjectChangeSummary Compute(MssqlMerge.Data.Project left, MssqlMerge.Data.Project right,
        MssqlMerge.Data.ProjectItemType category, AccdbMerge.Common.Settings.TextDiffSettings options)
    {
        var empty = System.Linq.Enumerable.Empty<MssqlMerge.Data.ProjectItemBase>();
        var diff = new MssqlMerge.Data.ObjectListDiff(left?.GetItems(category) ?? empty,
            right?.GetItems(category) ?? empty, options);
        return new ObjectChangeSummary(MssqlMerge.Data.ProjectItemTypeExtensions.Pluralize(category), diff.LeftNewCount,
            diff.RightNewCount, diff.ChangedCount, diff.UnchangedCount);
    }
}
