namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Row restriction for one side of a data diff: the condition of the rows read and their
    /// order, as SQL fragments.
    /// </summary>
    public class ConnectionInfo
    {
        public string WhereClause { get; set; }

        public string OrderByClause { get; set; }
    }
}
