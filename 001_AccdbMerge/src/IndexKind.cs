/*
 * SQL Server index kinds, with the same numbers that sys.indexes uses for its type column.
 */
using Antlr4.Runtime;
using MssqlMerge.Scripting;
using GarmeZo.Data;
using GarmeZo.Updates;

enum IndexKind : int
{
	Clustered          = 1,
	NonClustered       = 2,
	ColumnstoreClustered    = 5,
	ColumnstoreNonClustered = 6,
}
