namespace GarmeZo.Data;


/// <summary>
/// A set of records (a table, a view or a query result) typed to one tool's data-type, open-info
/// and item-type types, so that two of them can be compared side by side.
/// </summary>
public interface IRecordSet<TDataType, TOpenInfo, TItemType>
{
}
