namespace AccdbMerge.Common
{
    /// <summary>
    /// One side of a recent pair (RecentSingle).
    /// </summary>
    public interface IRecentSingle
    {
    }
}
