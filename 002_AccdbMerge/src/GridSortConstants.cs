/// <summary>
/// String constants for grid sorting: the not-equal token and the sort-column key.
/// </summary>
internal class GridSortConstants
{
    internal const string NotEqualToken = "NE";
    internal const string SortColumnKey = "SortColumn";
}
