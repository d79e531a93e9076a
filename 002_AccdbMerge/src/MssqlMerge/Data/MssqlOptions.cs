namespace MssqlMerge.Data
{
    /// <summary>
    /// Options for a query a project runs on its server: the application name the connection
    /// reports and the most rows to read.
    /// </summary>
    public class MssqlOptions
    {
        public string ApplicationName { get; set; }

        public int RecordLimit { get; set; }
    }

    /// <summary>
    /// Column names of the table returned by Project.SelectTableColumns.
    /// </summary>
    public static class MssqlColumnMetadata
    {
        public const string ColumnName = "COLUMN_NAME";
    }
}
