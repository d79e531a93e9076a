namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Order of the column rows in a structure or definition diff.
    /// </summary>
    public enum ColumnOrderType
    {
        AscendingOrdinalPosition,
        AscendingName,
    }
}
