namespace GarmeZo.Data;


/// <summary>
/// One column pair of a foreign-key relation: the referencing column and the referenced one.
/// </summary>
public interface IFkFieldPair
{
}
