/// <summary>
/// An internal interface with no members, so any class in the assembly may implement it.
/// </summary>
interface IDataTableRecordSet
{
}
