/// <summary>
/// A key column's name with its sort order, held both as text and as a descending flag.
/// </summary>
internal class KeyColumn
{
    internal string ColumnName { get; set; }
    internal string SortDirection { get; set; }
    internal bool IsDescending { get; set; }
}
