namespace MssqlMerge.Data
{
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
