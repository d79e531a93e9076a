/// <summary>
/// A record set that holds its rows in a System.Data.DataTable.
/// </summary>
interface IDataTableRecordSet
{
}
