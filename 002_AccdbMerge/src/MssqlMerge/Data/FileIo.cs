namespace MssqlMerge.Data
{
    /// <summary>
    /// File helpers, imported with <c>using static</c>.
    /// </summary>
    public static class FileIo
    {
    }
}
