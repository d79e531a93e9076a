using System;
using System.Data;

namespace MssqlMerge.Diff.Data.Extensions
{
    internal static class DataTableExportExtensions
    {
        /// <summary>
        /// A list that was never filled is exported as an empty sheet of that name.
        /// </summary>
        internal static DataTable WithExportCellNames(this DataTable table, string name, ColumnOptions options,
            bool autoWidth, ref DateTime created, Func<DataTable, string> getTitle = null)
        {
            DataTable result = table ?? new DataTable();
            result.TableName = name;
            return result;
        }
    }
}
