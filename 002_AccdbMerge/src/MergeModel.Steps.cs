using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using MssqlMerge.Data;

/// <summary>
/// The script steps' members, and the data merge built from them: a parameterised statement per row.
/// </summary>
internal partial class MergeModel
{
    internal List<IMergeItem> Items => items;

    internal int StatementCount => items.OfType<TableDataMapping>().Sum(m => m.Statements.Count);

    /// <summary>
    /// A row on the source side only is inserted; a changed row is updated (only its changed
    /// columns with updateOnlyChanged, else every column but the key); delete removes the target
    /// rows instead. Columns pair by position; skipColumns are never written; written
    /// identityColumns run under IDENTITY_INSERT and are never updated; each value goes with its
    /// target column's type from columnTypes.
    /// </summary>
    internal static MergeModel ForDataMerge(string targetTable, IList<string> targetColumns,
        IList<string> targetKeyColumns, IEnumerable<DataDiffRow> rows, bool toRight, bool delete,
        bool updateOnlyChanged, ICollection<string> skipColumns = null, ICollection<string> identityColumns = null,
        IDictionary<string, DataType> columnTypes = null)
    {
        var mapping = NewTableMapping(targetTable, DataTableRecordSet.BracketTableName(targetTable));
        mapping.ChangeType = delete ? AccdbMerge.ViewModel.ItemListDiffType.All
            : AccdbMerge.ViewModel.ItemListDiffType.NewAndChanged;
        int[] keyOrdinals = targetKeyColumns.Select(k => IndexOf(targetColumns, k)).ToArray();
        var writable = Enumerable.Range(0, targetColumns.Count)
            .Where(i => skipColumns == null || !skipColumns.Contains(targetColumns[i], StringComparer.OrdinalIgnoreCase))
            .ToList();
        mapping.IdentityInsert = !delete && WritesAny(targetColumns, writable, identityColumns);
        foreach (var row in rows)
        {
            object[] source = toRight ? row.Left : row.Right;
            object[] target = toRight ? row.Right : row.Left;
            if (delete)
            {
                if (target != null)
                    mapping.Statements.Add(Delete(mapping.SourceText, targetColumns, keyOrdinals, target, columnTypes));
            }
            else if (source != null && target == null)
                mapping.Statements.Add(Insert(mapping.SourceText, targetColumns, writable, source, columnTypes));
            else if (source != null && row.State == DataDiffRowState.Changed)
            {
                var set = writable.Where(i => !keyOrdinals.Contains(i)
                    && identityColumns?.Contains(targetColumns[i], StringComparer.OrdinalIgnoreCase) != true
                    && (!updateOnlyChanged || row.ChangedColumns[i])).ToList();
                if (set.Count > 0)
                    mapping.Statements.Add(Update(mapping.SourceText, targetColumns, set, keyOrdinals, source, target,
                        columnTypes));
            }
        }
        return new MergeModel { items = new List<IMergeItem> { mapping },
            MergeOptions = new MergeSettings { OverwriteMode = OverwriteMode.Overwrite, StopOnError = true } };
    }

    /// <summary>
    /// The CREATE TABLE script, an INSERT per row (when rows are given) of all but skipColumns,
    /// under IDENTITY_INSERT when it writes identityColumns, then the index scripts.
    /// </summary>
    internal static MergeModel ForTableImport(string targetTable, string createScript, DataTableRecordSet rows,
        IEnumerable<string> indexScripts, ICollection<string> skipColumns = null,
        ICollection<string> identityColumns = null)
    {
        var model = new MergeModel { items = new List<IMergeItem> { new ScriptItem { Text = createScript } },
            MergeOptions = new MergeSettings { OverwriteMode = OverwriteMode.StopScript, StopOnError = true } };
        if (rows != null)
        {
            var columns = rows.ColumnNames;
            var all = Writable(columns, skipColumns);
            var mapping = NewTableMapping(targetTable, DataTableRecordSet.BracketTableName(targetTable));
            mapping.IdentityInsert = WritesAny(columns, all, identityColumns);
            foreach (DataRow row in rows.Table.Rows)
                mapping.Statements.Add(Insert(mapping.SourceText, columns, all, row.ItemArray, rows.ColumnTypes));
            model.items.Add(mapping);
        }
        foreach (var script in indexScripts ?? Enumerable.Empty<string>())
            model.items.Add(new ScriptItem { Text = script });
        return model;
    }

    /// <summary>
    /// A source table's import: the chosen fields' rows (all when null) when data goes too, its indexes when they do.
    /// </summary>
    internal static MergeModel ForTableImport(Table source, DbConnection sourceConnection, IList<string> fields,
        bool data, bool indexes)
    {
        string name = (source.OwnerSchema ?? "dbo") + "." + source.Name;
        return ForTableImport(name, source.Text,
            data ? DataTableRecordSet.Read(sourceConnection, name, fields, null) : null,
            indexes ? source.IndexList.Select(i => i.DiffText) : null,
            ReadOnlyColumns(source), IdentityColumns(source));
    }

    /// <summary>The columns of a table no statement writes: computed and rowversion (timestamp) ones.</summary>
    internal static List<string> ReadOnlyColumns(Table table) =>
        table?.Columns?.Where(c => !string.IsNullOrEmpty(c.ComputedExpression) || c.TypeInfo == DataType.timestamp)
            .Select(c => c.Name).ToList();

    /// <summary>
    /// The rowversion (timestamp) columns of the tables: their values differ between databases, so no compare
    /// reads them.
    /// </summary>
    internal static List<string> RowVersionColumns(params ProjectItemBase[] tables) =>
        tables.OfType<Table>().SelectMany(t => t.Columns ?? new List<Table.TableColumn>())
            .Where(c => c.TypeInfo == DataType.timestamp).Select(c => c.Name).ToList();

    internal static List<string> IdentityColumns(Table table) =>
        table?.Columns?.Where(c => c.IsIdentity).Select(c => c.Name).ToList() ?? new List<string>();

    static List<int> Writable(IList<string> columns, ICollection<string> skipColumns) =>
        Enumerable.Range(0, columns.Count).Where(i => skipColumns == null
            || !skipColumns.Contains(columns[i], StringComparer.OrdinalIgnoreCase)).ToList();

    static bool WritesAny(IList<string> columns, IEnumerable<int> written, ICollection<string> names) =>
        names != null && written.Any(i => names.Contains(columns[i], StringComparer.OrdinalIgnoreCase));

    /// <summary>
    /// One step per batch, the batches split at lines holding only GO.
    /// </summary>
    internal static MergeModel ForScript(string script)
    {
        var batches = System.Text.RegularExpressions.Regex.Split(script ?? string.Empty, @"^\s*GO\s*$",
            System.Text.RegularExpressions.RegexOptions.Multiline
            | System.Text.RegularExpressions.RegexOptions.IgnoreCase)
            .Where(b => !string.IsNullOrWhiteSpace(b)).Select(b => b.Trim());
        return new MergeModel { items = batches.Select(b => (IMergeItem)new ScriptItem { Text = b }).ToList(),
            MergeOptions = new MergeSettings { StopOnError = true } };
    }

    /// <summary>
    /// A step of row statements that stops the script at an error (until SetStopOnError says otherwise).
    /// </summary>
    static TableDataMapping NewTableMapping(string label, string sourceText)
    {
        return new TableDataMapping { Kind = MappingKind.Table, SourceText = sourceText, Label = label,
            ContinuationMode = ContinuationMode.StopScript, IsSelected = true };
    }

    /// <summary>
    /// The run window's "Stop at the first error": a failing row stops the script, or its error
    /// is noted in the context and the other rows go on. A locked step keeps its mode.
    /// </summary>
    internal void SetStopOnError(bool stop)
    {
        foreach (var step in items.OfType<DiffStepBase>().Where(s => !s.IsLocked))
            step.ContinuationMode = stop ? ContinuationMode.StopScript : ContinuationMode.Proceed;
    }

    static int IndexOf(IList<string> columns, string name)
    {
        for (int i = 0; i < columns.Count; i++)
            if (string.Equals(columns[i], name, StringComparison.OrdinalIgnoreCase))
                return i;
        throw new InvalidOperationException($"The key field {name} is not among the columns of the target.");
    }

    static ScriptItem Insert(string table, IList<string> columns, List<int> ordinals, object[] values,
        IDictionary<string, DataType> types)
    {
        var item = new ScriptItem();
        item.Text = "INSERT INTO " + table + " ("
            + string.Join(", ", ordinals.Select(i => ProjectItemBase.QuoteName(columns[i]))) + ") VALUES ("
            + string.Join(", ", ordinals.Select(i => item.AddParameter(values[i], TypeOf(types, columns[i])))) + ");";
        return item;
    }

    static ScriptItem Update(string table, IList<string> columns, List<int> set, int[] keyOrdinals, object[] values,
        object[] keyValues, IDictionary<string, DataType> types)
    {
        var item = new ScriptItem();
        string assignments = string.Join(", ", set.Select(i => ProjectItemBase.QuoteName(columns[i]) + " = "
            + item.AddParameter(values[i], TypeOf(types, columns[i]))));
        item.Text = "UPDATE " + table + " SET " + assignments + " WHERE "
            + KeyCondition(item, columns, keyOrdinals, keyValues, types) + ";";
        return item;
    }

    static ScriptItem Delete(string table, IList<string> columns, int[] keyOrdinals, object[] keyValues,
        IDictionary<string, DataType> types)
    {
        var item = new ScriptItem();
        item.Text = "DELETE FROM " + table + " WHERE " + KeyCondition(item, columns, keyOrdinals, keyValues, types) + ";";
        return item;
    }

    static string KeyCondition(ScriptItem item, IList<string> columns, int[] keyOrdinals, object[] keyValues,
        IDictionary<string, DataType> types)
    {
        return string.Join(" AND ", keyOrdinals.Select(i => keyValues[i] == null || keyValues[i] is DBNull
            ? ProjectItemBase.QuoteName(columns[i]) + " IS NULL"
            : ProjectItemBase.QuoteName(columns[i]) + " = " + item.AddParameter(keyValues[i], TypeOf(types, columns[i]))));
    }

    static DataType? TypeOf(IDictionary<string, DataType> types, string column) =>
        types != null && types.TryGetValue(column, out var type) ? type : null;

    internal string BuildScript(ScriptContext context)
    {
        return string.Join(Environment.NewLine, items.Select(i => i.BuildScript(context)));
    }

    /// <summary>
    /// All steps in one transaction; returns the number of rows changed.
    /// </summary>
    internal int Apply(DbConnection connection)
    {
        return Apply(connection, true);
    }

    /// <summary>
    /// Without a transaction every step keeps what it did even when a later one fails.
    /// </summary>
    internal int Apply(DbConnection connection, bool inTransaction)
    {
        if (connection.State != ConnectionState.Open)
            connection.Open();
        if (!inTransaction)
        {
            var plain = new ScriptContext(connection, null);
            foreach (var item in items)
                item.Apply(plain);
            return plain.RowsAffected;
        }
        using (var transaction = connection.BeginTransaction())
        {
            var context = new ScriptContext(connection, transaction);
            try
            {
                foreach (var item in items)
                    item.Apply(context);
                transaction.Commit();
            }
            catch
            {
                transaction.Rollback();
                throw;
            }
            return context.RowsAffected;
        }
    }

    /// <summary>
    /// A value as the script text shows it: NULL, a number, N'text' or 0x bytes; a datetime or
    /// smalldatetime column takes at most milliseconds.
    /// </summary>
    internal static string Literal(object value, DataType? type = null)
    {
        if (value == null || value is DBNull)
            return "NULL";
        if (value is string text)
            return "N'" + text.Replace("'", "''") + "'";
        if (value is byte[] bytes)
            return "0x" + BitConverter.ToString(bytes).Replace("-", "");
        if (value is bool flag)
            return flag ? "1" : "0";
        if (value is DateTime date)
            return "'" + date.ToString(type is DataType.datetime or DataType.smalldatetime ? "yyyy-MM-ddTHH:mm:ss.fff"
                : "yyyy-MM-ddTHH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) + "'";
        if (value is DateTimeOffset offset)
            return "'" + offset.ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture) + "'";
        if (value is IFormattable formattable && !(value is Guid || value is TimeSpan))
            return formattable.ToString(null, CultureInfo.InvariantCulture);
        return "N'" + value.ToString().Replace("'", "''") + "'";
    }

    internal partial class ScriptContext
    {
        DbConnection _connection;
        DbTransaction _transaction;

        internal ScriptContext(DbConnection connection, DbTransaction transaction)
        {
            _connection = connection;
            _transaction = transaction;
            Variables = new Dictionary<string, object>();
        }

        internal int RowsAffected { get; set; }

        internal bool IsOpen => _connection.State == ConnectionState.Open;

        /// <summary>
        /// Errors of steps whose continuation mode let the script go on.
        /// </summary>
        internal List<string> Errors { get; } = new List<string>();

        internal int Execute(string sql, IEnumerable<KeyValuePair<string, object>> parameters,
            IDictionary<string, DataType> types = null)
        {
            using (var command = _connection.CreateCommand())
            {
                command.CommandText = sql;
                command.Transaction = _transaction;
                DataTableRecordSet.AddParameters(command, parameters, types);
                int count = command.ExecuteNonQuery();
                RowsAffected += Math.Max(0, count);
                return count;
            }
        }
    }

    internal partial class OrderedSource
    {
        public List<string> GetFieldNames(ScriptContext context) => null;
    }

    internal partial class ChainedItem
    {
        public string BuildScript(ScriptContext context) => null;

        public void Apply(ScriptContext context) { }
    }

    internal partial class NamedReference
    {
        public string BuildScript(ScriptContext context) => null;

        public void Apply(ScriptContext context) { }
    }

    internal partial class TargetReference
    {
        public string BuildScript(ScriptContext context) => null;

        public void Apply(ScriptContext context) { }
    }

    internal partial class DiffStatusItem
    {
        public string BuildScript(ScriptContext context) => null;

        public void Apply(ScriptContext context) { }
    }

    internal partial class ItemOptions
    {
        public string BuildScript(ScriptContext context) => null;

        public void Apply(ScriptContext context) { }
    }

    internal partial class ScriptItem
    {
        readonly List<KeyValuePair<string, object>> _parameters = new List<KeyValuePair<string, object>>();
        readonly Dictionary<string, DataType> _types = new Dictionary<string, DataType>();

        /// <summary>
        /// Adds a value as the next parameter (@p0, @p1, ...), of its column's type where given,
        /// and gives back its name; NULL goes as it is, untyped.
        /// </summary>
        internal string AddParameter(object value, DataType? type = null)
        {
            if (value == null || value is DBNull)
                return "NULL";
            string name = "@p" + _parameters.Count.ToString(CultureInfo.InvariantCulture);
            _parameters.Add(new KeyValuePair<string, object>(name, value));
            if (type != null)
                _types[name] = type.Value;
            return name;
        }

        /// <summary>
        /// The statement with its values written in, to run by itself; names and quoted text in
        /// it stay as they are.
        /// </summary>
        public string BuildScript(ScriptContext context)
        {
            if (_parameters.Count == 0)
                return Text;
            var values = _parameters.ToDictionary(p => p.Key, p => p.Value);
            return System.Text.RegularExpressions.Regex.Replace(Text, @"\[(?:[^\]]|\]\])*\]|'(?:[^']|'')*'|@p\d+\b",
                m => values.TryGetValue(m.Value, out var value)
                ? Literal(value, _types.TryGetValue(m.Value, out var type) ? type : null) : m.Value);
        }

        public void Apply(ScriptContext context)
        {
            context.Execute(Text, _parameters, _types);
        }
    }

    internal abstract partial class DiffStepBase
    {
        public void SetBounds(int left, int top, int right, int bottom, int level) { }

        public void Visit(DiffSetBase diffSet) { }

        public void Validate() { }

        /// <summary>
        /// Runs a statement under the step's continuation mode: Proceed notes the error and goes
        /// on, StopCommand notes it and skips the rest of the step, StopScript throws it on.
        /// </summary>
        protected bool Run(ScriptContext context, IMergeItem statement)
        {
            try
            {
                statement.Apply(context);
                return true;
            }
            catch (DbException ex) when (ContinuationMode != ContinuationMode.StopScript)
            {
                context.Errors.Add(Label + ": " + ex.Message);
                return ContinuationMode == ContinuationMode.Proceed;
            }
        }
    }

    internal partial class RenameItem
    {
        public override string BuildScript(ScriptContext context) => null;

        public override void Apply(ScriptContext context) { }
    }

    internal partial class RemoveItem
    {
        public override string BuildScript(ScriptContext context) => null;

        public override void Apply(ScriptContext context) { }
    }

    internal partial class TableDataMapping
    {
        readonly List<ScriptItem> _statements = new List<ScriptItem>();

        internal List<ScriptItem> Statements => _statements;

        /// <summary>
        /// The statements write the identity column of the table (SourceText): SET IDENTITY_INSERT is on around them.
        /// </summary>
        internal bool IdentityInsert { get; set; }

        string IdentityInsertText(string state) => "SET IDENTITY_INSERT " + SourceText + " " + state + ";";

        public override string BuildScript(ScriptContext context)
        {
            var sb = new StringBuilder();
            sb.Append("-- ").Append(SourceText).Append(": ").Append(_statements.Count).Append(" row(s)");
            if (IdentityInsert)
                sb.AppendLine().Append(IdentityInsertText("ON"));
            foreach (var statement in _statements)
                sb.AppendLine().Append(statement.BuildScript(context));
            if (IdentityInsert)
                sb.AppendLine().Append(IdentityInsertText("OFF"));
            return sb.ToString();
        }

        public override void Apply(ScriptContext context)
        {
            if (IdentityInsert)
                context.Execute(IdentityInsertText("ON"), null);
            try
            {
                foreach (var statement in _statements)
                    if (!Run(context, statement))
                        break;
            }
            finally
            {
                // SET options outlive a rollback: OFF follows a failed row too, so that the next identity table
                // of the connection can go in; on a connection the error broke (closed) the row's error stays.
                if (IdentityInsert && context.IsOpen)
                    context.Execute(IdentityInsertText("OFF"), null);
            }
        }
    }

    internal partial class ViewMapping
    {
        public override string BuildScript(ScriptContext context) => null;

        public override void Apply(ScriptContext context) { }
    }

    internal partial class CustomQueryMapping
    {
        public override string BuildScript(ScriptContext context) => null;

        public override void Apply(ScriptContext context) { }
    }
}
