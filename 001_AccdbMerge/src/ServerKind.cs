/*
 * Server kinds, with V2005 numbered by its year, and an optional row range.
 */
using GarmeZo.Data;
using MssqlMerge.Data;
using System.Data.Common;
using GarmeZo.Updates;

enum ServerKind : int
{
	NoMatter,
	Azure,
	V2005 = 2005,
}

class RowRange
{
	internal int? StartRow;
	internal int? EndRow;
}
