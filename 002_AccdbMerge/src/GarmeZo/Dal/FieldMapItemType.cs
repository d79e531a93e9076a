namespace GarmeZo.Dal;


/// <summary>
/// The part a mapped field plays in a data diff: not mapped, key field, or compared field.
/// </summary>
public enum FieldMapItemType
{
    None,
    Key,
    Compare,
}
