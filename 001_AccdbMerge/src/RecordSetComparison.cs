using AccdbMerge.DataHandler;
using AccdbMerge.Scripting;
using AccdbMerge.View;
using GarmeZo.Data;
using GarmeZo.Resources;
using MssqlMerge;
using MssqlMerge.Data;
using GarmeZo.Updates;

/// <summary>
/// Compares a left record set with a right one of the same data, open-info and item types.
/// </summary>
abstract class RecordSetComparison<TDataType, TOpenInfo, TItemType> : ComparisonBase
	where TOpenInfo : XProjectOpenInfo
	where TItemType : struct
{
	protected IRecordSet<TDataType, TOpenInfo, TItemType> LeftRecords;
	protected IRecordSet<TDataType, TOpenInfo, TItemType> RightRecords;
}
