/*
 * Resolves a column's SQL data type by ordinal and can reset a column; Views is the default
 * project item type.
 */
using MssqlMerge.Data;
using MssqlMerge.Scripting;
using Antlr4.Runtime;
using System;
using GarmeZo.Data;
using GarmeZo.Updates;

interface IDataTypeResolver
{
	bool TryGetDataType(int ordinal, out System.Nullable<MssqlMerge.Data.DataType> dataType);
	void ResetColumn(int ordinal);
}

static class ProjectItemDefaults
{
	internal const MssqlMerge.Data.ProjectItemType DefaultItemType = MssqlMerge.Data.ProjectItemType.Views;
}
