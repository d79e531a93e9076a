/*
 * A tick count with a flag saying whether it holds a value.
 */
using MssqlMerge;
using MssqlMerge.Data;
using MssqlMerge.Scripting;
using System.Data.Common;
using Antlr4.Runtime;
using GarmeZo.Data;
using GarmeZo.Updates;

struct VersionStamp
{
	internal long Ticks;
	internal bool IsValid;
}
