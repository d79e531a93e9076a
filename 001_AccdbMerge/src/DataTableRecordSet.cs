using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using MssqlMerge.Scripting;
using MssqlMerge.Data;
using Antlr4.Runtime;
using GarmeZo.Data;
using GarmeZo.Updates;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

partial class DataTableRecordSet : IDataTableRecordSet, ISetCompareKeyInfoRecordSet, MssqlMerge.Data.IRecordSet, GarmeZo.Data.IRecordSet<DataType, ProjectOpenInfo, ProjectItemType>, GarmeZo.Data.IName
{
	/// <summary>
	/// Column name to data type; assigned once per instance.
	/// </summary>
	readonly Dictionary<string, DataType> columnTypes;
	readonly string tableName;
	GarmeZo.Data.CompareKeyInfo compareKeyInfo;
	readonly DataTable table;
	/// <summary>
	/// False until the record set is first set up.
	/// </summary>
	bool initialized;

	public string Name => tableName;

	/// <summary>
	/// The key fields that match this side's rows with the other side's, in the order of the
	/// other side's key fields.
	/// </summary>
	readonly List<string> keyColumns;

	internal DataTableRecordSet(string tableName, DataTable table, IEnumerable<string> keyColumns)
	{
		this.tableName = tableName;
		this.table = table;
		this.keyColumns = keyColumns?.ToList() ?? new List<string>();
		columnTypes = new Dictionary<string, DataType>(StringComparer.OrdinalIgnoreCase);
		initialized = true;
	}

	internal DataTable Table => table;

	internal List<string> KeyColumns => keyColumns;

	/// <summary>
	/// Column names in the order they were read.
	/// </summary>
	internal List<string> ColumnNames => table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();

	/// <summary>
	/// The SQL Server data type of each column, as the database named it.
	/// </summary>
	internal IReadOnlyDictionary<string, DataType> ColumnTypes => columnTypes;

	/// <summary>
	/// Brackets a name: "a]b" gives "[a]]b]".
	/// </summary>
	internal static string QuoteName(string name)
	{
		return "[" + name.Replace("]", "]]") + "]";
	}

	/// <summary>
	/// The bracketed, schema-qualified name of a table given as "Orders", "dbo.Orders" or
	/// "[dbo].[Orders]"; a name without schema is taken as dbo.
	/// </summary>
	internal static string BracketTableName(string name)
	{
		string trimmed = name.Trim();
		string schema = "dbo";
		string table = trimmed;
		if (trimmed.StartsWith("["))
		{
			int end = trimmed.IndexOf("].[", StringComparison.Ordinal);
			if (end > 0)
			{
				schema = trimmed.Substring(1, end - 1).Replace("]]", "]");
				table = trimmed.Substring(end + 3, trimmed.Length - end - 4).Replace("]]", "]");
			}
			else
				table = trimmed.Substring(1, trimmed.Length - 2).Replace("]]", "]");
		}
		else
		{
			int dot = trimmed.IndexOf('.');
			if (dot > 0)
			{
				schema = trimmed.Substring(0, dot);
				table = trimmed.Substring(dot + 1);
			}
		}
		return QuoteName(schema) + "." + QuoteName(table);
	}

	/// <summary>
	/// Reads the rows of one side: the given columns (every column when none are given) of the
	/// table, restricted by the where clause with its @ parameters, ordered by the key fields.
	/// </summary>
	internal static DataTableRecordSet Read(DbConnection connection, string tableName, IList<string> columns, IList<string> keyColumns, string whereClause = null, IDictionary<string, object> parameters = null)
	{
		string columnList = columns == null || columns.Count == 0 ? "*" : string.Join(", ", columns.Select(QuoteName));
		string sql = "SELECT " + columnList + " FROM " + BracketTableName(tableName);
		if (!string.IsNullOrWhiteSpace(whereClause))
			sql += " WHERE " + whereClause;
		if (keyColumns != null && keyColumns.Count > 0)
			sql += " ORDER BY " + string.Join(", ", keyColumns.Select(QuoteName));
		if (connection.State != ConnectionState.Open)
			connection.Open();
		var table = new DataTable(tableName);
		var types = new Dictionary<string, DataType>(StringComparer.OrdinalIgnoreCase);
		using (var command = connection.CreateCommand())
		{
			command.CommandText = sql;
			if (parameters != null)
				foreach (var pair in parameters)
				{
					var parameter = command.CreateParameter();
					parameter.ParameterName = pair.Key;
					parameter.Value = pair.Value ?? DBNull.Value;
					command.Parameters.Add(parameter);
				}
			using (var reader = command.ExecuteReader())
			{
				for (int i = 0; i < reader.FieldCount; i++)
				{
					// Every column is read as object: one column may hold values of several types
					// in the stand-in.
					table.Columns.Add(reader.GetName(i), typeof(object));
					if (Enum.TryParse(reader.GetDataTypeName(i), true, out DataType type))
						types[reader.GetName(i)] = type;
				}
				while (reader.Read())
				{
					var values = new object[reader.FieldCount];
					reader.GetValues(values);
					table.Rows.Add(values);
				}
			}
		}
		var recordSet = new DataTableRecordSet(tableName, table, keyColumns);
		foreach (var pair in types)
			recordSet.columnTypes[pair.Key] = pair.Value;
		return recordSet;
	}
}
