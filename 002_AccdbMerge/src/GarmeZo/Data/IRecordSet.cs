namespace GarmeZo.Data;


/// <summary>
/// A generic interface over three type parameters that declares no members.
/// </summary>
public interface IRecordSet<TDataType, TOpenInfo, TItemType>
{
}
