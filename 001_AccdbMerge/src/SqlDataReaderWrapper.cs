/*
 * A DbDataReader subclass with one shared static instance.
 */
using MssqlMerge;
using MssqlMerge.Data;
using GarmeZo.Updates;
using System.Data.Common;

partial class SqlDataReaderWrapper : DbDataReader
{
	internal static SqlDataReaderWrapper Instance;
}
