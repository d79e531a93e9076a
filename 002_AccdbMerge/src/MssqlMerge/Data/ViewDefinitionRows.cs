using System;
using System.Data;
using AccdbMerge.Common;

namespace MssqlMerge.Data
{
    /// <summary>
    /// The lists of a view definition diff, one row each with the state of the pair.
    /// </summary>
    internal static class ViewDefinitionRows
    {
        internal const string LeftNameColumn = "LeftName";
        internal const string RightNameColumn = "RightName";

        internal static DataTable Definition(View left, View right)
        {
            return Ddl("Data", left?.Text, left?.Name, right?.Text, right?.Name);
        }

        /// <summary>
        /// The index scripts of both views; none when the settings leave indexes out, as for tables.
        /// </summary>
        internal static DataTable Indexes(View left, View right, Settings.ViewDefinitionDiffSettings settings)
        {
            var check = settings?.CheckIndexes != false;
            return Ddl("Indexes", check ? left?.DDLForIndexes() : null, left?.Name,
                check ? right?.DDLForIndexes() : null, right?.Name);
        }

        internal static DataTable Triggers(View left, View right, Settings.ViewDefinitionDiffSettings settings)
        {
            var check = settings?.CheckTriggers != false;
            return Ddl("Triggers", check ? left?.DDLForTriggers() : null, left?.Name,
                check ? right?.DDLForTriggers() : null, right?.Name);
        }

        /// <summary>
        /// A side without DDL is missing there; without DDL on either side the list has no rows.
        /// </summary>
        internal static DataTable Ddl(string listName, string sourceText, string sourceName, string targetText, string targetName)
        {
            var table = new DataTable(listName);
            table.Columns.Add(TableStructureRows.StateColumn, typeof(string));
            table.Columns.Add(LeftNameColumn, typeof(string));
            table.Columns.Add(TableStructureRows.LeftColumn, typeof(string));
            table.Columns.Add(RightNameColumn, typeof(string));
            table.Columns.Add(TableStructureRows.RightColumn, typeof(string));
            var hasLeft = !string.IsNullOrEmpty(sourceText);
            var hasRight = !string.IsNullOrEmpty(targetText);
            if (!hasLeft && !hasRight)
                return table;
            string state;
            if (!hasRight)
                state = TableStructureRows.StateLeftNew;
            else if (!hasLeft)
                state = TableStructureRows.StateRightNew;
            else
                state = string.Equals(sourceText, targetText, StringComparison.Ordinal)
                    ? TableStructureRows.StateUnchanged : TableStructureRows.StateChanged;
            table.Rows.Add(state, sourceName, hasLeft ? sourceText : null, targetName, hasRight ? targetText : null);
            return table;
        }
    }
}
