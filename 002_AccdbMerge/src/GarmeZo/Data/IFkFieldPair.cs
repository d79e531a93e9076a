/*
 * Declares the interface IFkFieldPair in GarmeZo.Data, which has no members.
 */
namespace GarmeZo.Data;


public interface IFkFieldPair
{
}
