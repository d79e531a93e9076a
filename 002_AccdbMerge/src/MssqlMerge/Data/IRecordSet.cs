namespace MssqlMerge.Data
{
    /// <summary>
    /// A set of records whose rows a data diff reads: a table, a view or a query result.
    /// </summary>
    public interface IRecordSet
    {
    }
}
