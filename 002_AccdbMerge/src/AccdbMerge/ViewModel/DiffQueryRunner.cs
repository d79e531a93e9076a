/*
 * Runs SQL on a DbConnection into a DataSet of untyped tables, timing each run. It then turns two
 * result tables into diff rows and into grids for display. Run reads every result set that has
 * columns through ReadResultSet, and CompareResultset pairs rows by their key columns.
 * BuildSideBySide and BuildRowDetail lay out the compared rows using the same left and right
 * tables that were compared. ElapsedTime is the only state, and each Run or Time call overwrites
 * it, even when the call throws.
 */
namespace AccdbMerge.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;
    using System.Threading;

    public class DiffQueryRunner
    {
        /// <summary>
        /// Milliseconds taken by the most recent Run or Time call.
        /// </summary>
        public long ElapsedTime { get; private set; }

        /// <summary>Cancelling the token cancels the running command.</summary>
        public DataSet Run(DbConnection connection, string sql, CancellationToken cancellation = default(CancellationToken))
        {
            var watch = Stopwatch.StartNew();
            try
            {
                // Opens the connection only if it is not already open, and leaves it open
                // afterwards.
                if (connection.State != ConnectionState.Open)
                    connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    var dataSet = new DataSet();
                    // Cancelling the token calls command.Cancel for as long as the reader is in
                    // use. The registration ends before the command is disposed.
                    using (cancellation.Register(command.Cancel))
                    using (var reader = command.ExecuteReader())
                    {
                        do
                        {
                            // Results with no columns are skipped, so tables are numbered
                            // Resultset1, Resultset2 by the tables kept, not by their result
                            // position.
                            if (reader.FieldCount > 0)
                                dataSet.Tables.Add(ReadResultSet(reader, "Resultset" + (dataSet.Tables.Count + 1)));
                            // Checked after each result set, so a cancel throws
                            // OperationCanceledException even if the current result was read in
                            // full.
                            cancellation.ThrowIfCancellationRequested();
                        }
                        while (reader.NextResult());
                    }
                    return dataSet;
                }
            }
            finally
            {
                // Set in finally, so a failed or cancelled run still records its time.
                ElapsedTime = watch.ElapsedMilliseconds;
            }
        }

        /// <summary>Runs a query as ElapsedTime measures it.</summary>
        public DataSet Time(Func<DataSet> run)
        {
            var watch = Stopwatch.StartNew();
            try
            {
                return run();
            }
            finally
            {
                ElapsedTime = watch.ElapsedMilliseconds;
            }
        }

        /// <summary>Columns typed object; a repeated column name gets its position added ("ID", "ID_2").</summary>
        public static DataTable ReadResultSet(DbDataReader reader, string tableName)
        {
            var table = new DataTable(tableName);
            for (var i = 0; i < reader.FieldCount; i++)
            {
                var name = reader.GetName(i);
                // An empty name at position 3 becomes "Column_3"; a second "ID" at position 2
                // becomes "ID_2".
                if (string.IsNullOrEmpty(name) || table.Columns.Contains(name))
                    name = (string.IsNullOrEmpty(name) ? "Column" : name) + "_" + (i + 1);
                table.Columns.Add(name, typeof(object));
            }
            // One buffer serves every row, because Rows.Add copies the values into the new row.
            var values = new object[reader.FieldCount];
            // Load mode holds back notifications and index upkeep until EndLoadData.
            table.BeginLoadData();
            while (reader.Read())
            {
                reader.GetValues(values);
                table.Rows.Add(values);
            }
            table.EndLoadData();
            return table;
        }

        /// <summary>The right keys in the order of the left ones; columns pair by position.</summary>
        internal static List<DataDiffRow> CompareResultset(DataTable left, DataTable right, IList<string> leftKeys,
            IList<string> rightKeys, bool ignoreCase, bool ignoreWhitespace)
        {
            // Each side carries its table name and key list; the case and whitespace flags go to
            // the comparison.
            var comparison = new DataRecordSetComparison(
                new DataTableRecordSet(left.TableName, left, leftKeys),
                new DataTableRecordSet(right.TableName, right, rightKeys))
            {
                IgnoreCase = ignoreCase,
                IgnoreWhitespace = ignoreWhitespace,
            };
            return comparison.Compare();
        }

        /// <summary>State, left columns, then right columns named "name (right)".</summary>
        internal static DataTable BuildSideBySide(List<DataDiffRow> rows, DataTable left, DataTable right)
        {
            var table = new DataTable("Diff");
            // State comes first, which is why values[0] holds the row state.
            table.Columns.Add(PageCache.StateColumn, typeof(string)).Caption = "State";
            var leftNames = left.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            foreach (var name in leftNames)
                table.Columns.Add(name, typeof(object));
            foreach (DataColumn column in right.Columns)
            {
                var name = column.ColumnName + " (right)";
                // A right name that still clashes gains primes, so "Qty (right)" becomes "Qty
                // (right)'".
                while (table.Columns.Contains(name))
                    name += "'";
                table.Columns.Add(name, typeof(object));
            }
            foreach (var row in rows)
            {
                var values = new object[table.Columns.Count];
                values[0] = row.State.ToString();
                if (row.Left != null)
                    Array.Copy(row.Left, 0, values, 1, Math.Min(row.Left.Length, leftNames.Count));
                if (row.Right != null)
                    Array.Copy(row.Right, 0, values, 1 + leftNames.Count, Math.Min(row.Right.Length, right.Columns.Count));
                table.Rows.Add(values);
            }
            return table;
        }

        /// <summary>
        /// One row per column position up to the wider table. Changed is false where ChangedColumns
        /// is null or too short.
        /// </summary>
        internal static DataTable BuildRowDetail(DataDiffRow row, DataTable left, DataTable right)
        {
            var table = new DataTable("Row");
            table.Columns.Add("Left field", typeof(string));
            table.Columns.Add("Left value", typeof(object));
            table.Columns.Add("Right field", typeof(string));
            table.Columns.Add("Right value", typeof(object));
            table.Columns.Add("Changed", typeof(bool));
            for (var i = 0; i < Math.Max(left.Columns.Count, right.Columns.Count); i++)
            {
                table.Rows.Add(
                    i < left.Columns.Count ? left.Columns[i].ColumnName : null,
                    row.Left != null && i < row.Left.Length ? row.Left[i] : null,
                    i < right.Columns.Count ? right.Columns[i].ColumnName : null,
                    row.Right != null && i < row.Right.Length ? row.Right[i] : null,
                    row.ChangedColumns != null && i < row.ChangedColumns.Length && row.ChangedColumns[i]);
            }
            return table;
        }
    }
}
