namespace GarmeZo.Data;


/// <summary>
/// A foreign-key relation between two tables.
/// </summary>
public interface IFkRelation
{
}
