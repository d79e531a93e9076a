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
        MssqlMerge.Data.ProjectItemType.Tables, MssqlMerge.Data.ProjectItemType.Views, MssqlMerge.Data.ProjectItemType.ProceduresAndFunctions,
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
    /// Counts one category over both projects: objects are paired by kind, schema, parent and
    /// name (ignoring case); a pair whose definitions differ under the text diff options is
    /// changed, otherwise unchanged; an object with no partner is new on its side (Added on
    /// the left, Removed on the right).
    /// </summary>
    internal static ObjectChangeSummary Compute(MssqlMerge.Data.Project left, MssqlMerge.Data.Project right, MssqlMerge.Data.ProjectItemType category, AccdbMerge.Common.Settings.TextDiffSettings options)
    {
        var leftItems = ByKey(left, category);
        var rightItems = ByKey(right, category);
        int changed = 0, unchanged = 0;
        foreach (var pair in leftItems)
        {
            if (!rightItems.TryGetValue(pair.Key, out var other))
                continue;
            if (string.Equals(Normalize(pair.Value.DiffText, options), Normalize(other.DiffText, options), System.StringComparison.Ordinal))
                unchanged++;
            else
                changed++;
        }
        var both = changed + unchanged;
        return new ObjectChangeSummary(MssqlMerge.Data.ProjectItemTypeExtensions.Pluralize(category), leftItems.Count - both, rightItems.Count - both, changed, unchanged);
    }

    static System.Collections.Generic.Dictionary<string, MssqlMerge.Data.ProjectItemBase> ByKey(MssqlMerge.Data.Project project, MssqlMerge.Data.ProjectItemType category)
    {
        var items = new System.Collections.Generic.Dictionary<string, MssqlMerge.Data.ProjectItemBase>(System.StringComparer.OrdinalIgnoreCase);
        if (project != null)
            foreach (var item in project.GetItems(category))
                items[item.ProjectItemType + "|" + item.ParentName + "|" + item.BracketName] = item;
        return items;
    }

    /// <summary>
    /// The definition as the text diff options compare it: line ends made equal, then case,
    /// whitespace within lines, all whitespace, empty lines and a trailing semicolon ignored as
    /// the options say.
    /// </summary>
    internal static string Normalize(string text, AccdbMerge.Common.Settings.TextDiffSettings options)
    {
        var lines = (text ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        var result = new System.Collections.Generic.List<string>();
        foreach (var line in lines)
        {
            var value = line;
            if (options?.AllWhitespaceInsensitive == true)
                value = System.Text.RegularExpressions.Regex.Replace(value, @"\s+", string.Empty);
            else if (options?.WhitespaceInsensitive == true)
                value = System.Text.RegularExpressions.Regex.Replace(value.Trim(), @"\s+", " ");
            if (options?.EmptyLineInsensitive == true && value.Trim().Length == 0)
                continue;
            result.Add(value);
        }
        var normalized = string.Join("\n", result).Trim();
        if (options?.TrimTrailingSemicolon == true)
            normalized = normalized.TrimEnd(';').TrimEnd();
        return options?.CaseInsensitive == true ? normalized.ToUpperInvariant() : normalized;
    }
}
