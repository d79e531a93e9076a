namespace GarmeZo.Data;


/// <summary>
/// Which side a diff-profile query runs against; Both when it runs on each side.
/// </summary>
public enum QueryDirection
{
    Both,
    LeftToRight,
    RightToLeft,
}
