namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// What the run button of a query or batch diff does: compare the results, or produce a script.
    /// </summary>
    public enum RunActionType
    {
        Compare,
        Scripting,
    }
}
