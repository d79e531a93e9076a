namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Depth of a batch data diff.
    /// </summary>
    public enum BatchDataDiffLevef
    {
    }
}
