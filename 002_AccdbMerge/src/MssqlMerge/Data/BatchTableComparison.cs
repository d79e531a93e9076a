/*
 * Compares and merges data table by table between two database connections for a batch data diff.
 * PairTables matches the tables and views of both sides by schema-qualified name, and FromMapping
 * and FromQuery wrap a saved column mapping or query; each resulting row then runs Run to fill its
 * counts or its Error. Merge reads both sides again, compares them, and applies MergeModel
 * data-merge scripts to the target connection: inserts and updates first, then deletes.
 * CreateDataSlice saves a chosen set of rows, and PairTables can later keep only the names such a
 * slice holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using GarmeZo.Dal;
using GarmeZo.Data;
using Profile = GarmeZo.Data.DiffProfile;

namespace MssqlMerge.Data
{
    /// <summary>
    /// One row of a batch data diff: a table or view pair, a custom mapping or a query, and its counts.
    /// </summary>
    public class BatchTableComparison
    {
        /// <summary>
        /// Left or Right when only that side has the item, Both otherwise; mappings and queries are
        /// always Both.
        /// </summary>
        public BatchTableType Type { get; private set; }
        public ProjectItemBase LeftTable { get; private set; }
        public ProjectItemBase RightTable { get; private set; }

        /// <summary>
        /// Judged by whichever side exists, the left one first; a view is never mergeable.
        /// </summary>
        public bool IsView => (LeftTable ?? RightTable) is View;
        /// <summary>
        /// True when a view on either side has a clustered index; the other side may lack one or be
        /// absent, since OfType skips a null side.
        /// </summary>
        public bool IsIndexedView => IsView
            && new[] { LeftTable, RightTable }.OfType<View>().Any(v => v.ViewIndexList.Any(i => i.IsClustered));
        /// <summary>
        /// At most one of Mapping and Query is set, by FromMapping or FromQuery respectively; pairs
        /// built by PairTables have neither.
        /// </summary>
        public Profile.TableMapping Mapping { get; private set; }
        public Profile.Query Query { get; private set; }
        /// <summary>
        /// Schema-qualified for a table; this is the name a data slice keeps.
        /// </summary>
        public string DisplayName { get; private set; }
        /// <summary>
        /// The left key when the left side exists, else the right one; for a query with no saved
        /// key, Run fills in the first column of the left result.
        /// </summary>
        public List<string> KeyFields { get; private set; }
        /// <summary>
        /// For a table pair, true only when both sides have keys naming the same columns; mappings
        /// need at least one key column, and queries always count as keyed.
        /// </summary>
        public bool HasCommonKey { get; private set; }
        /// <summary>
        /// Set by Run for table and view pairs when either side has a column the other lacks.
        /// </summary>
        public bool ChangedColumns { get; private set; }
        /// <summary>
        /// These counts stay null until Run reads them; a one-sided pair or a totals-only run
        /// leaves the counts it cannot produce null.
        /// </summary>
        public long? TotalInLeft { get; private set; }
        public long? TotalInRight { get; private set; }
        public long? NewInLeft { get; private set; }
        public long? NewInRight { get; private set; }
        public long? Changed { get; private set; }
        public long? Unchanged { get; private set; }
        public string Error { get; private set; }

        /// <summary>
        /// Changed == 0 is false while Changed is null, so a pair that was not compared, only
        /// counted, or is one-sided is never reported as unchanged.
        /// </summary>
        public bool IsUnchanged => Error == null && Changed == 0 && (NewInLeft ?? 0) == 0 && (NewInRight ?? 0) == 0;

        /// <summary>"schema.name", as FindByName takes it; null for no table.</summary>
        public static string GetDisplayName(ProjectItemBase table)
        {
            // Example: schema "dbo" and name "Orders" give "dbo.Orders"; an empty schema gives
            // just "Orders".
            return table == null ? null
                : string.IsNullOrEmpty(table.OwnerSchema) ? table.Name : table.OwnerSchema + "." + table.Name;
        }

        /// <summary>
        /// A view's key is the columns of its clustered index.
        /// </summary>
        public static List<string> GetKeyFields(ProjectItemBase item)
        {
            // Uses the first clustered index's columns; when no index is clustered, or its column
            // list is null, the key is empty and HasCommonKey becomes false.
            if (item is View view)
                return view.ViewIndexList.Where(i => i.IsClustered)
                    .Select(i => i.Columns?.Select(c => c.ColumnName).ToList()).FirstOrDefault() ?? new List<string>();
            // Any item that is not a View must be a Table, or this cast throws.
            var table = (Table)item;
            if (table.PrimaryKeyFields != null && table.PrimaryKeyFields.Count > 0)
                return table.PrimaryKeyFields;
            // When the table's own key list is null or empty, the key read through IFkTable is
            // used instead.
            return ((IFkTable)table).PrimaryKeyFields ?? new List<string>();
        }

        /// <summary>
        /// Pairs by schema and name, ignoring case; with a data slice, only the tables it names.
        /// </summary>
        public static List<BatchTableComparison> PairTables(IEnumerable<ProjectItemBase> leftTables,
            IEnumerable<ProjectItemBase> rightTables, IEnumerable<string> sliceNames = null)
        {
            // This one comparer serves the grouping, the dictionaries, the union, the slice filter
            // and the key comparison, so names never differ in case handling.
            var comparer = StringComparer.OrdinalIgnoreCase;
            // If one side has two items with the same name ignoring case, only the first is kept.
            var left = (leftTables ?? Enumerable.Empty<ProjectItemBase>()).GroupBy(GetDisplayName, comparer)
                .ToDictionary(g => g.Key, g => g.First(), comparer);
            var right = (rightTables ?? Enumerable.Empty<ProjectItemBase>()).GroupBy(GetDisplayName, comparer)
                .ToDictionary(g => g.Key, g => g.First(), comparer);
            // The union keeps names found on only one side, which become Left or Right rows.
            var names = left.Keys.Union(right.Keys, comparer);
            if (sliceNames != null)
            {
                var slice = new HashSet<string>(sliceNames, comparer);
                // A slice name found on neither side simply produces no row.
                names = names.Where(slice.Contains);
            }
            var result = new List<BatchTableComparison>();
            // Sorted by name ignoring case, so the list order does not depend on the order the
            // sides were read in.
            foreach (var name in names.OrderBy(n => n, comparer))
            {
                left.TryGetValue(name, out var leftTable);
                right.TryGetValue(name, out var rightTable);
                var item = new BatchTableComparison
                {
                    LeftTable = leftTable,
                    RightTable = rightTable,
                    DisplayName = GetDisplayName(leftTable ?? rightTable),
                    Type = leftTable == null ? BatchTableType.Right
                        : rightTable == null ? BatchTableType.Left : BatchTableType.Both,
                };
                var leftKey = leftTable == null ? null : GetKeyFields(leftTable);
                var rightKey = rightTable == null ? null : GetKeyFields(rightTable);
                // When both sides exist, the left key is the one used for matching.
                item.KeyFields = leftKey ?? rightKey;
                // Same count and every left name present on the right, in any order and ignoring
                // case: left [Id, Code] against right [code, ID] is true, while [Id] against [Id,
                // Code] is false.
                item.HasCommonKey = leftKey != null && rightKey != null && leftKey.Count > 0
                    && leftKey.Count == rightKey.Count && leftKey.All(k => rightKey.Contains(k, comparer));
                result.Add(item);
            }
            return result;
        }

        public static BatchTableComparison FromMapping(Profile.TableMapping mapping)
        {
            // Key columns are the mapping's Key entries, named as on the left side.
            var keys = KeysOf(mapping);
            return new BatchTableComparison
            {
                Mapping = mapping,
                Type = BatchTableType.Both,
                DisplayName = mapping.DisplayName,
                KeyFields = keys,
                HasCommonKey = keys.Count > 0,
            };
        }

        /// <summary>
        /// Its first result set on each side, matched on the key columns saved for it (or for
        /// every result set), else on its first column, as in the query diff.
        /// </summary>
        public static BatchTableComparison FromQuery(Profile.Query query)
        {
            // A query with no saved mappings gets an empty list, so its key is left for Run to
            // choose.
            var mappings = query.TableMappings ?? new List<Profile.TableMapping>();
            return new BatchTableComparison
            {
                Query = query,
                Type = BatchTableType.Both,
                DisplayName = query.Title,
                KeyFields = KeysOf(mappings.FirstOrDefault(m => m.Resultset == 1)
                    ?? mappings.FirstOrDefault(m => m.Resultset == 0)),
                HasCommonKey = true,
            };
        }

        /// <summary>
        /// Prefers the left-side name Name1 and falls back to the shared Name; a null mapping gives
        /// an empty list.
        /// </summary>
        static List<string> KeysOf(Profile.TableMapping mapping)
        {
            return (mapping?.ColumnMappings ?? new List<Profile.ColumnMapping>())
                .Where(c => c.Type == FieldMapItemType.Key).Select(c => c.Name1 ?? c.Name).ToList();
        }

        public static Profile.DataSlice CreateDataSlice(string name, IEnumerable<BatchTableComparison> rows)
        {
            // Table pairs store Guid.Empty as CustomItemId; mappings and queries store their own
            // Id.
            return new Profile.DataSlice
            {
                Name = name,
                Created = DateTime.Now,
                Items = rows.Select(r => new Profile.DataSliceItem
                {
                    Type = r.Type,
                    DisplayName = r.DisplayName,
                    CustomItemId = r.Mapping?.Id ?? r.Query?.Id ?? Guid.Empty,
                }).ToList(),
            };
        }

        /// <summary>
        /// An error is kept in Error with whatever totals were read. With totalsOnly the rows are
        /// counted, not compared.
        /// </summary>
        public void Run(DbConnection leftConnection, DbConnection rightConnection, bool ignoreCase,
            bool ignoreWhitespace, bool totalsOnly = false, bool partitionStats = false)
        {
            // Cleared first so a rerun never shows the counts or error of the previous run.
            Error = null;
            TotalInLeft = TotalInRight = NewInLeft = NewInRight = Changed = Unchanged = null;
            try
            {
                // Plain table pairs are counted on the server without reading rows; mappings and
                // queries still read their rows and stop at the totalsOnly check below.
                if (totalsOnly && Mapping == null && Query == null)
                {
                    TotalInLeft = LeftTable == null ? (long?)null : CountRows(leftConnection, LeftTable, partitionStats);
                    TotalInRight = RightTable == null ? (long?)null : CountRows(rightConnection, RightTable, partitionStats);
                    return;
                }
                DataTable left, right;
                List<string> rightKeys = null;
                if (Mapping != null)
                {
                    MappedColumns(out var leftName, out var rightName, out var leftColumns, out var rightColumns, out rightKeys);
                    left = DataTableRecordSet.Read(leftConnection, leftName, leftColumns, null).Table;
                    right = DataTableRecordSet.Read(rightConnection, rightName, rightColumns, null).Table;
                }
                else if (Query != null)
                {
                    // Each side runs its own text when one is given, else the shared Text.
                    left = FirstResultset(leftConnection, Query.Text1 ?? Query.Text);
                    right = FirstResultset(rightConnection, Query.Text2 ?? Query.Text);
                    // With no saved key, the first column of the left result is the key; a result
                    // with no columns leaves the key empty.
                    if (KeyFields.Count == 0)
                        KeyFields = left.Columns.Cast<DataColumn>().Take(1).Select(c => c.ColumnName).ToList();
                }
                else
                {
                    // Reads every column of the whole table into memory.
                    left = LeftTable == null ? null
                        : DataTableRecordSet.Read(leftConnection, LeftTable.BracketName, null, null).Table;
                    right = RightTable == null ? null
                        : DataTableRecordSet.Read(rightConnection, RightTable.BracketName, null, null).Table;
                }
                // The totals are the rows actually read, so they are kept even when a later step
                // sets Error.
                TotalInLeft = left?.Rows.Count;
                TotalInRight = right?.Rows.Count;
                // A one-sided item has nothing to match against: all its rows count as new on that
                // side.
                if (Type == BatchTableType.Left)
                {
                    NewInLeft = TotalInLeft;
                    return;
                }
                if (Type == BatchTableType.Right)
                {
                    NewInRight = TotalInRight;
                    return;
                }
                // The rows cannot be matched without a key, so only the totals are reported along
                // with this error.
                if (!HasCommonKey)
                {
                    Error = "No common key fields: the rows can't be matched.";
                    return;
                }
                // A totals-only run over a mapping or a query ends here, after its rows were read
                // and counted.
                if (totalsOnly)
                    return;
                DataTableRecordSet leftSet, rightSet;
                if (Mapping != null)
                {
                    // The mapped columns were read in the same order on both sides.
                    leftSet = new DataTableRecordSet(DisplayName, left, KeyFields);
                    // The right set is keyed by the right-side names of the mapped key columns.
                    rightSet = new DataTableRecordSet(DisplayName, right, rightKeys);
                }
                else
                {
                    // Columns pair by position in the comparison, so both sides keep the columns
                    // they have in common, in the left order.
                    var leftColumns = left.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
                    var common = leftColumns.Where(right.Columns.Contains).ToList();
                    // Example: 5 left columns against 6 right columns with 5 in common gives true.
                    ChangedColumns = common.Count != leftColumns.Count || common.Count != right.Columns.Count;
                    // A rowversion column's values differ between databases, and no merge writes them: it is not compared.
                    common = common.Except(MergeModel.RowVersionColumns(LeftTable, RightTable),
                        StringComparer.OrdinalIgnoreCase).ToList();
                    // ToTable(false, ...) keeps every row and projects both sides onto the common
                    // columns in the left order.
                    leftSet = new DataTableRecordSet(DisplayName, left.DefaultView.ToTable(false, common.ToArray()), KeyFields);
                    rightSet = new DataTableRecordSet(DisplayName, right.DefaultView.ToTable(false, common.ToArray()), KeyFields);
                }
                var comparison = new DataRecordSetComparison(leftSet, rightSet)
                {
                    IgnoreCase = ignoreCase,
                    IgnoreWhitespace = ignoreWhitespace,
                };
                // Only the counts are kept; the compared rows themselves are dropped.
                var counts = DataDiffCounts.Of(comparison.Compare());
                NewInLeft = counts.LeftNew;
                NewInRight = counts.RightNew;
                Changed = counts.Changed;
                Unchanged = counts.Unchanged;
            }
            catch (Exception exc) when (exc is DbException || exc is InvalidOperationException
                || exc is ArgumentException || exc is DataException)
            {
                // Only database, invalid-operation, argument and data exceptions are caught and
                // recorded here; any other exception leaves Run.
                Error = exc.Message;
            }
        }

        /// <summary>
        /// Table pairs and custom mappings present on both sides with a common key can be merged;
        /// queries and views never can.
        /// </summary>
        public bool IsMergeable => Query == null && !IsView && Type == BatchTableType.Both && HasCommonKey;

        /// <summary>
        /// One transaction per table; a delete (or deleteOnMerge) removes the rows only the target
        /// has. As in the data tab, the loaded target table's computed and rowversion columns are not
        /// written and its identity values go in under IDENTITY_INSERT. Returns the number of rows written.
        /// </summary>
        public int Merge(DbConnection leftConnection, DbConnection rightConnection, bool toRight, bool delete,
            bool updateOnlyChanged, bool deleteOnMerge, bool ignoreCase, bool ignoreWhitespace)
        {
            if (!IsMergeable)
                throw new InvalidOperationException(DisplayName + " can't be merged: it has no common key on both sides.");
            string leftName, rightName;
            List<string> leftColumns, rightColumns, rightKeys;
            if (Mapping != null)
                MappedColumns(out leftName, out rightName, out leftColumns, out rightColumns, out rightKeys);
            else
            {
                // A plain table pair reads the same column names on both sides.
                leftName = LeftTable.BracketName;
                rightName = RightTable.BracketName;
                // The "1 = 0" condition matches no row, because only the column names are needed;
                // rowversion columns are dropped from the right list.
                var right = DataTableRecordSet.Read(rightConnection, rightName, null, null, "1 = 0").ColumnNames
                    .Except(MergeModel.RowVersionColumns(LeftTable, RightTable), StringComparer.OrdinalIgnoreCase).ToList();
                // Keeps the left columns, in left order, that the right side also has, so both
                // reads list identical columns.
                leftColumns = DataTableRecordSet.Read(leftConnection, leftName, null, null, "1 = 0").ColumnNames
                    .Where(c => right.Contains(c, StringComparer.OrdinalIgnoreCase)).ToList();
                rightColumns = leftColumns;
                // The left key names serve both sides, as the column names are shared.
                rightKeys = KeyFields;
            }
            // Both sides are read and compared again, so the merge sees the current data and not
            // the counts from Run.
            var comparison = new DataRecordSetComparison(
                DataTableRecordSet.Read(leftConnection, leftName, leftColumns, KeyFields),
                DataTableRecordSet.Read(rightConnection, rightName, rightColumns, rightKeys))
            {
                IgnoreCase = ignoreCase,
                IgnoreWhitespace = ignoreWhitespace,
            };
            var rows = comparison.Compare();
            // Rows only the target has; they are deleted or left alone, never inserted.
            var targetOnly = toRight ? DataDiffRowState.RightNew : DataDiffRowState.LeftNew;
            var targetName = toRight ? rightName : leftName;
            var targetColumns = toRight ? rightColumns : leftColumns;
            var targetKeys = toRight ? rightKeys : KeyFields;
            var target = toRight ? rightConnection : leftConnection;
            // A mapping has no loaded Table, so it is looked up in the loaded project by bracketed
            // name; when none is found, every column is written and none is treated as an identity
            // column.
            var targetTable = (toRight ? RightTable : LeftTable) as Table
                ?? (toRight ? Project.Right : Project.Left)?.Tables
                .FirstOrDefault(t => t.BracketName == DataTableRecordSet.BracketTableName(targetName));
            // Column types come from the target side's read, so every parameter takes its target
            // column's type.
            var targetTypes = (toRight ? comparison.Right : comparison.Left).ColumnTypes;
            var written = 0;
            // Source-only and changed rows go to the target in one transaction; Apply commits it
            // before any delete runs.
            if (!delete)
                written += MergeModel.ForDataMerge(targetName, targetColumns, targetKeys,
                    rows.Where(r => r.State != targetOnly && r.State != DataDiffRowState.Unchanged), toRight, false,
                    updateOnlyChanged,
                    MergeModel.ReadOnlyColumns(targetTable), MergeModel.IdentityColumns(targetTable), targetTypes).Apply(target);
            // Deletes run in a second transaction, so a failing delete does not undo the inserts
            // and updates already committed.
            if (delete || deleteOnMerge)
                written += MergeModel.ForDataMerge(targetName, targetColumns, targetKeys,
                    rows.Where(r => r.State == targetOnly), toRight, true, false,
                    columnTypes: targetTypes).Apply(target);
            // The sum of affected-row counts; SET IDENTITY_INSERT returns -1 and so adds nothing.
            return written;
        }

        public string Report()
        {
            // Counts that are still null print as empty text.
            return Error ?? $"left {TotalInLeft}, right {TotalInRight}, new in left {NewInLeft}, "
                + $"new in right {NewInRight}, changed {Changed}, unchanged {Unchanged}";
        }

        /// <summary>
        /// The mapping's table and mapped columns on each side, and the right names of its keys.
        /// </summary>
        void MappedColumns(out string leftName, out string rightName, out List<string> leftColumns,
            out List<string> rightColumns, out List<string> rightKeys)
        {
            // Columns of type None are not compared; the left and right lists stay in the same
            // order, so column i on the left pairs with column i on the right.
            var columns = (Mapping.ColumnMappings ?? new List<Profile.ColumnMapping>())
                .Where(c => c.Type != FieldMapItemType.None).ToList();
            leftName = ProfileTableName(Mapping.TableName1);
            // With no right table name, both sides use the left table's name.
            rightName = ProfileTableName(Mapping.TableName2 ?? Mapping.TableName1);
            leftColumns = columns.Select(c => c.Name1 ?? c.Name).ToList();
            rightColumns = columns.Select(c => c.Name2 ?? c.Name).ToList();
            rightKeys = columns.Where(c => c.Type == FieldMapItemType.Key).Select(c => c.Name2 ?? c.Name).ToList();
        }

        static string ProfileTableName(Profile.TableName name)
        {
            // A null name gives null; an empty schema gives the bare name.
            return string.IsNullOrEmpty(name?.Schema) ? name?.Name : name.Schema + "." + name.Name;
        }

        static DataTable FirstResultset(DbConnection connection, string sql)
        {
            // Only the first result set is compared; a query with none throws, and Run records the
            // message as Error.
            var result = new AccdbMerge.ViewModel.DiffQueryRunner().Run(connection, sql);
            if (result.Tables.Count == 0)
                throw new InvalidOperationException("The query gives no result set.");
            return result.Tables[0];
        }

        /// <summary>
        /// With partitionStats, the heap or clustered index partitions' row counts.
        /// </summary>
        internal static long CountRows(DbConnection connection, ProjectItemBase table, bool partitionStats)
        {
            // Opens the connection when needed and leaves it open for later calls.
            if (connection.State != ConnectionState.Open)
                connection.Open();
            using (var command = connection.CreateCommand())
            {
                if (partitionStats)
                {
                    // Sums the partition row counts of the heap (index 0) or the clustered index
                    // (index 1) from the catalog views instead of scanning the table; COALESCE
                    // gives 0 when no partition matches, as for a view without a clustered index.
                    command.CommandText =
                        "SELECT COALESCE(SUM(p.[rows]), 0) FROM [sys].[partitions] p " +
                        "JOIN [sys].[objects] o ON o.[object_id] = p.[object_id] " +
                        "JOIN [sys].[schemas] s ON s.[schema_id] = o.[schema_id] " +
                        "WHERE s.[name] = @schema AND o.[name] = @name AND p.[index_id] IN (0, 1)";
                    // A missing schema is looked up as dbo.
                    DataTableRecordSet.AddParameters(command, new Dictionary<string, object>
                        { ["@schema"] = table.OwnerSchema ?? "dbo", ["@name"] = table.Name });
                }
                else
                {
                    command.CommandText = "SELECT COUNT(*) FROM " + table.BracketName;
                }
                // Convert.ToInt64 accepts both the int from COUNT(*) and the bigint from the SUM.
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }
    }
}
