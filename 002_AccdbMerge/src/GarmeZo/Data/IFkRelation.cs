/*
 * Declares the interface IFkRelation in GarmeZo.Data, which has no members.
 */
namespace GarmeZo.Data;


public interface IFkRelation
{
}
