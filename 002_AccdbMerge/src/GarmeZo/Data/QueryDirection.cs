/*
 * Direction choices Both, LeftToRight and RightToLeft, numbered 0 to 2 in order.
 */
namespace GarmeZo.Data;


public enum QueryDirection
{
    Both,
    LeftToRight,
    RightToLeft,
}
