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
	/// In the order of the other side's key fields.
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

	internal List<string> ColumnNames => table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();

	/// <summary>
	/// The SQL type of each column read, where its name is one of DataType's.
	/// </summary>
	internal Dictionary<string, DataType> ColumnTypes => columnTypes;

	/// <summary>
	/// "Orders", "dbo.Orders" or "[dbo].[Orders]" give "[dbo].[Orders]".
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
		return ProjectItemBase.QuoteName(schema) + "." + ProjectItemBase.QuoteName(table);
	}

	/// <summary>
	/// Every column when none are given; ordered by the key fields.
	/// </summary>
	internal static DataTableRecordSet Read(DbConnection connection, string tableName, IList<string> columns,
		IList<string> keyColumns, string whereClause = null)
	{
		string columnList = columns == null || columns.Count == 0 ? "*"
			: string.Join(", ", columns.Select(ProjectItemBase.QuoteName));
		string sql = "SELECT " + columnList + " FROM " + BracketTableName(tableName);
		if (!string.IsNullOrWhiteSpace(whereClause))
			sql += " WHERE " + whereClause;
		if (keyColumns != null && keyColumns.Count > 0)
			sql += " ORDER BY " + string.Join(", ", keyColumns.Select(ProjectItemBase.QuoteName));
		if (connection.State != ConnectionState.Open)
			connection.Open();
		var table = new DataTable(tableName);
		var result = new DataTableRecordSet(tableName, table, keyColumns);
		using (var command = connection.CreateCommand())
		{
			command.CommandText = sql;
			using (var reader = command.ExecuteReader())
			{
				// Every column is read as object: one column may hold values of several types
				// in the stand-in.
				for (int i = 0; i < reader.FieldCount; i++)
				{
					table.Columns.Add(reader.GetName(i), typeof(object));
					if (Enum.TryParse(reader.GetDataTypeName(i), true, out DataType type))
						result.columnTypes[reader.GetName(i)] = type;
				}
				while (reader.Read())
				{
					var values = new object[reader.FieldCount];
					reader.GetValues(values);
					table.Rows.Add(values);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// A null value is sent as DBNull. A parameter named in types takes its column's type where
	/// the value alone would give another (DateTime would go as datetime, a string as nvarchar).
	/// </summary>
	internal static void AddParameters(DbCommand command, IEnumerable<KeyValuePair<string, object>> parameters,
		IDictionary<string, DataType> types = null)
	{
		if (parameters != null)
			foreach (var pair in parameters)
			{
				var parameter = command.CreateParameter();
				parameter.ParameterName = pair.Key;
				parameter.Value = pair.Value ?? DBNull.Value;
				if (types != null && types.TryGetValue(pair.Key, out var type) && DbTypeOf(type) is DbType dbType)
					parameter.DbType = dbType;
				command.Parameters.Add(parameter);
			}
	}

	/// <summary>
	/// A date goes as datetime2, which holds its whole range (SqlClient sends DbType.Date as datetime); a time value's
	/// own type is time.
	/// </summary>
	static DbType? DbTypeOf(DataType type) => type switch
	{
		DataType.datetime2 => DbType.DateTime2,
		DataType.datetime or DataType.smalldatetime => DbType.DateTime,
		DataType.date => DbType.DateTime2,
		DataType.datetimeoffset => DbType.DateTimeOffset,
		DataType.@char or DataType.varchar or DataType.text => DbType.AnsiString,
		DataType.binary or DataType.varbinary or DataType.image => DbType.Binary,
		_ => null,
	};
}
