/*
 * Three values, Both, Left and Right, numbered 0 to 2 in declaration order.
 */
namespace GarmeZo.Data;


public enum BatchTableType
{
    Both,
    Left,
    Right,
}
