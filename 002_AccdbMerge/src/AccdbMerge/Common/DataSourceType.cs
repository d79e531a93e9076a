namespace AccdbMerge.Common
{
    /// <summary>
    /// Kind of database one side of a recent pair was opened from.
    /// </summary>
    public enum DataSourceType
    {
        MSSQL = 0,
        MSACCESS = 1,
    }
}
