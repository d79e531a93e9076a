namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Diff results kept by a data or query diff tab.
    /// </summary>
    public class DiffCache
    {
    }
}
