namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Depth of a batch data diff: the row totals of each side only, or the rows compared on
    /// their key.
    /// </summary>
    public enum BatchDataDiffLevef
    {
        Rows,
        Totals,
    }
}
