using System;
using System.Collections.Generic;
using System.Linq;
using GarmeZo.Data;

/// <summary>
/// The ID-remap merge: a table whose IDs follow a parent's (IFkTable.IdParent) comes with the
/// parent's rows, so a table and its direct parent are never merged side by side.
/// </summary>
internal partial class MergeModel
{
    internal const string IdRemapTablePrefix = "~map_";

    /// <summary>
    /// The mapping table of a table: "dbo.Orders" gives "dbo.~map_Orders".
    /// </summary>
    internal static string IdRemapTableName(IFkTable table)
    {
        string name = table.Name;
        int dot = name.IndexOf('.');
        return dot < 0 ? IdRemapTablePrefix + name : name.Substring(0, dot + 1) + IdRemapTablePrefix + name.Substring(dot + 1);
    }

    internal static bool IsIdRemapTable(string name)
    {
        int dot = name.IndexOf('.');
        return (dot < 0 ? name : name.Substring(dot + 1)).TrimStart('[')
            .StartsWith(IdRemapTablePrefix, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Null when the chain of parents runs in a circle. A level the table reports itself wins.
    /// </summary>
    internal static int? IdRemapLevel(IFkTable table)
    {
        if (table.DependencyLevel != null)
            return table.DependencyLevel;
        var seen = new HashSet<IFkTable>();
        int level = 0;
        for (var parent = table.IdParent; parent != null; parent = parent.IdParent)
        {
            if (!seen.Add(parent) || ReferenceEquals(parent, table))
                return null;
            level++;
        }
        return level;
    }

    internal static List<IFkTable> IdRemapDirectChildren(IFkTable table, IEnumerable<IFkTable> tables)
    {
        return tables.Where(t => !ReferenceEquals(t, table) && ReferenceEquals(t.IdParent, table)).ToList();
    }

    /// <summary>
    /// The tables a table refers to other than its IdParent: their IDs must be mapped too.
    /// </summary>
    internal static List<IFkTable> IdRemapOtherParents(IFkTable table, IEnumerable<IFkTable> tables)
    {
        return tables.Where(t => !ReferenceEquals(t, table) && !ReferenceEquals(t, table.IdParent)
            && t.ChildTables != null && t.ChildTables.Contains(table)).ToList();
    }

    /// <summary>
    /// Selecting a table unselects its direct parent and its direct children.
    /// </summary>
    internal static HashSet<IFkTable> IdRemapSelect(HashSet<IFkTable> selected, IFkTable table, bool isSelected,
        IEnumerable<IFkTable> tables)
    {
        var result = new HashSet<IFkTable>(selected);
        if (!isSelected)
        {
            result.Remove(table);
            return result;
        }
        result.Add(table);
        if (table.IdParent != null)
            result.Remove(table.IdParent);
        foreach (var child in IdRemapDirectChildren(table, tables))
            result.Remove(child);
        return result;
    }

    /// <summary>
    /// The selected tables and every table whose IDs follow theirs: a table after those of them it
    /// refers to (its IdParent, or a table whose ChildTables hold it), else lower levels first, then by name.
    /// </summary>
    internal static List<IFkTable> IdRemapMergeOrder(IEnumerable<IFkTable> selected, IEnumerable<IFkTable> tables)
    {
        var all = tables.ToList();
        var result = new List<IFkTable>();
        var queue = new Queue<IFkTable>(selected);
        while (queue.Count > 0)
        {
            var table = queue.Dequeue();
            if (result.Contains(table))
                continue;
            result.Add(table);
            foreach (var child in IdRemapDirectChildren(table, all))
                queue.Enqueue(child);
        }
        var left = result.OrderBy(t => IdRemapLevel(t) ?? int.MaxValue)
            .ThenBy(t => t.Name, StringComparer.OrdinalIgnoreCase).ToList();
        result.Clear();
        while (left.Count > 0)
        {
            var next = left.FirstOrDefault(t => !left.Any(p => !ReferenceEquals(p, t)
                && (ReferenceEquals(t.IdParent, p) || p.ChildTables?.Contains(t) == true))) ?? left[0];
            result.Add(next);
            left.Remove(next);
        }
        return result;
    }

    internal const string IdRemapSourceColumn = "SourceId";
    internal const string IdRemapTargetColumn = "TargetId";

    /// <summary>
    /// Each source row gets the key the target gives it (one more than the highest there) or,
    /// where the key follows a parent, the parent's new key; a column in parentMapTables (column
    /// name to the parent's mapping table) gets the parent's new ID, or keeps its own where the
    /// parent was not remapped. The mapping table records each source key with its new key, both
    /// of the key's SQL type (keyType). skipColumns are never written; written identityColumns run
    /// under IDENTITY_INSERT; values go with their columnTypes. A failing row stops the step, so
    /// that no later mapping records another row's key.
    /// </summary>
    internal static MergeModel ForIdRemapMerge(string targetTable, IList<string> columns, string keyColumn,
        string keyType, IEnumerable<DataDiffRow> rows, bool toRight, IDictionary<string, string> parentMapTables,
        bool createMapTable, bool removeMapTable, ICollection<string> skipColumns = null,
        ICollection<string> identityColumns = null, IDictionary<string, MssqlMerge.Data.DataType> columnTypes = null)
    {
        string table = DataTableRecordSet.BracketTableName(targetTable);
        string mapTable = DataTableRecordSet.BracketTableName(IdRemapTableNameOf(targetTable));
        int keyOrdinal = IndexOf(columns, keyColumn);
        var written = Writable(columns, skipColumns);
        var items = new List<IMergeItem>();
        if (createMapTable)
            items.Add(new ScriptItem { Text = "CREATE TABLE " + mapTable + " ("
                + MssqlMerge.Data.ProjectItemBase.QuoteName(IdRemapSourceColumn) + " " + keyType + " NOT NULL, "
                + MssqlMerge.Data.ProjectItemBase.QuoteName(IdRemapTargetColumn) + " " + keyType + " NOT NULL);" });
        var mapping = NewTableMapping(targetTable, table);
        mapping.ChangeType = AccdbMerge.ViewModel.ItemListDiffType.New;
        mapping.IdentityInsert = WritesAny(columns, written, identityColumns);
        mapping.IsLocked = true;
        foreach (var row in rows)
        {
            object[] source = toRight ? row.Left : row.Right;
            if (source == null)
                continue;
            var insert = new ScriptItem();
            var values = new List<string>();
            foreach (int i in written)
            {
                if (parentMapTables != null && parentMapTables.TryGetValue(columns[i], out string parentMap)
                    && !(source[i] == null || source[i] is DBNull))
                {
                    string value = insert.AddParameter(source[i], TypeOf(columnTypes, columns[i]));
                    values.Add(i == keyOrdinal ? MappedId(parentMap, value)
                        : "COALESCE(" + MappedId(parentMap, value) + ", " + value + ")");
                }
                else if (i == keyOrdinal)
                    values.Add("(SELECT COALESCE(MAX(" + MssqlMerge.Data.ProjectItemBase.QuoteName(keyColumn)
                        + "), 0) + 1 FROM " + table + ")");
                else
                    values.Add(insert.AddParameter(source[i], TypeOf(columnTypes, columns[i])));
            }
            insert.Text = "INSERT INTO " + table + " ("
                + string.Join(", ", written.Select(i => MssqlMerge.Data.ProjectItemBase.QuoteName(columns[i])))
                + ") SELECT " + string.Join(", ", values) + ";";
            mapping.Statements.Add(insert);

            var map = new ScriptItem();
            string sourceKey = map.AddParameter(source[keyOrdinal], TypeOf(columnTypes, keyColumn));
            string newKey = parentMapTables != null && parentMapTables.TryGetValue(keyColumn, out string keyParentMap)
                ? MappedId(keyParentMap, sourceKey)
                : "(SELECT MAX(" + MssqlMerge.Data.ProjectItemBase.QuoteName(keyColumn) + ") FROM " + table + ")";
            map.Text = "INSERT INTO " + mapTable + " (" + MssqlMerge.Data.ProjectItemBase.QuoteName(IdRemapSourceColumn)
                + ", " + MssqlMerge.Data.ProjectItemBase.QuoteName(IdRemapTargetColumn) + ") SELECT " + sourceKey + ", "
                + newKey + ";";
            mapping.Statements.Add(map);
        }
        items.Add(mapping);
        if (removeMapTable)
            items.Add(new ScriptItem { Text = "DROP TABLE " + mapTable + ";" });
        return new MergeModel { items = items,
            MergeOptions = new MergeSettings { OverwriteMode = OverwriteMode.Append, StopOnError = true } };
    }

    static string MappedId(string mapTable, string sourceId)
    {
        return "(SELECT m." + MssqlMerge.Data.ProjectItemBase.QuoteName(IdRemapTargetColumn) + " FROM "
            + DataTableRecordSet.BracketTableName(mapTable)
            + " m WHERE m." + MssqlMerge.Data.ProjectItemBase.QuoteName(IdRemapSourceColumn) + " = " + sourceId + ")";
    }

    internal static string IdRemapTableNameOf(string tableName)
    {
        string bracketed = DataTableRecordSet.BracketTableName(tableName);
        int split = bracketed.IndexOf("].[", StringComparison.Ordinal);
        return bracketed.Substring(1, split - 1).Replace("]]", "]") + "." + IdRemapTablePrefix
            + bracketed.Substring(split + 3, bracketed.Length - split - 4).Replace("]]", "]");
    }

    internal static MergeModel Combine(IEnumerable<MergeModel> models)
    {
        var list = models.ToList();
        return new MergeModel { items = list.SelectMany(m => m.items).ToList(),
            MergeOptions = list.FirstOrDefault()?.MergeOptions };
    }

    /// <summary>
    /// The rows of a table merged after the tables in mergedKeys (each with its merged source keys), on the
    /// source side only: where the table's IDs follow a merged parent's, the rows whose key holds one of the
    /// parent's keys; else the rows whose one-column foreign key refers to a key merged in this run.
    /// </summary>
    internal static List<DataDiffRow> IdRemapChildRows(System.Data.DataTable sourceRows, IList<string> keyColumns,
        MssqlMerge.Data.Table table, IDictionary<MssqlMerge.Data.Table, HashSet<string>> mergedKeys, bool sourceIsLeft)
    {
        var parent = ((IFkTable)table).IdParent as MssqlMerge.Data.Table;
        var referred = parent != null && mergedKeys.ContainsKey(parent)
            ? new[] { (Column: keyColumns[0], Keys: mergedKeys[parent]) }
            : table.ForeignKeyList.Where(k => k.ColumnPairs?.Count == 1 && k.ReferencedTable != null
                && mergedKeys.ContainsKey(k.ReferencedTable))
                .Select(k => (Column: k.ColumnPairs[0].ParentColumnName, Keys: mergedKeys[k.ReferencedTable])).ToArray();
        int[] ordinals = keyColumns.Select(k => sourceRows.Columns.IndexOf(k)).ToArray();
        var result = new List<DataDiffRow>();
        foreach (System.Data.DataRow row in sourceRows.Rows)
        {
            string key = string.Join("\u001f",
                ordinals.Select(i => Convert.ToString(row[i], System.Globalization.CultureInfo.InvariantCulture)));
            if (!referred.Any(r => r.Keys.Contains(Convert.ToString(row[r.Column],
                System.Globalization.CultureInfo.InvariantCulture))))
                continue;
            result.Add(new DataDiffRow
            {
                Key = key,
                KeyValues = ordinals.Select(i => row[i]).ToArray(),
                Left = sourceIsLeft ? row.ItemArray : null,
                Right = sourceIsLeft ? null : row.ItemArray,
                State = sourceIsLeft ? DataDiffRowState.LeftNew : DataDiffRowState.RightNew,
            });
        }
        return result;
    }

    internal static MergeModel ForDrop(IEnumerable<string> tables)
    {
        var mapping = NewTableMapping("DROP", string.Join(", ", tables.Select(DataTableRecordSet.BracketTableName)));
        foreach (var table in tables)
            mapping.Statements.Add(new ScriptItem { Text = "DROP TABLE " + DataTableRecordSet.BracketTableName(table) + ";" });
        return new MergeModel { items = new List<IMergeItem> { mapping },
            MergeOptions = new MergeSettings { StopOnError = true } };
    }
}
