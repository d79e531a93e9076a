/*
 * Kinds of data source, with fixed numeric values 0 and 1 for casts.
 */
namespace AccdbMerge.Common
{
    public enum DataSourceType
    {
        MSSQL = 0,
        MSACCESS = 1,
    }
}
