namespace MssqlMerge.Utils
{
    /// <summary>
    /// SqlClient extension methods, imported with <c>using static</c>.
    /// </summary>
    public static class SqlClientEx
    {
    }
}
