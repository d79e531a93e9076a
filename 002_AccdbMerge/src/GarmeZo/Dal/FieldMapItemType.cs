/*
 * Three values, None, Key and Compare, numbered 0 to 2 in declaration order.
 */
namespace GarmeZo.Dal;


public enum FieldMapItemType
{
    None,
    Key,
    Compare,
}
