namespace GarmeZo.Dal
{
    /// <summary>
    /// Sorting of a field in a custom data diff.
    /// </summary>
    public enum CustomDataDiffSorting
    {
        None,
        Ascending,
        Descending,
    }
}
