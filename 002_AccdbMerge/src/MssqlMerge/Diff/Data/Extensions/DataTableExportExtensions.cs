using System;
using System.Data;

namespace MssqlMerge.Diff.Data.Extensions
{
    /// <summary>
    /// The export options travel with the table in its extended properties.
    /// </summary>
    internal static class DataTableExportExtensions
    {
        internal const string ExportOptionsKey = "ExportOptions";
        internal const string AutoWidthKey = "AutoWidth";
        internal const string CreatedKey = "Created";
        internal const string TitleKey = "Title";

        /// <summary>
        /// A list that was never filled is exported as an empty sheet of that name.
        /// </summary>
        internal static DataTable WithExportCellNames(this DataTable table, string name, ColumnOptions options, bool autoWidth, ref DateTime created, Func<DataTable, string> getTitle = null)
        {
            DataTable result = table ?? new DataTable();
            result.TableName = name;
            result.ExtendedProperties[ExportOptionsKey] = options;
            result.ExtendedProperties[AutoWidthKey] = autoWidth;
            result.ExtendedProperties[CreatedKey] = created;
            if (getTitle != null)
            {
                result.ExtendedProperties[TitleKey] = getTitle(result);
            }
            return result;
        }
    }
}
