namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Runs the queries of a query diff.
    /// </summary>
    public class DiffQueryRunner
    {
    }
}
