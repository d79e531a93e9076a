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
}
