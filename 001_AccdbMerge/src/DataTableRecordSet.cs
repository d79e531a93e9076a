using System.Collections.Generic;
using System.Data;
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
}
