namespace GarmeZo.Data;


/// <summary>
/// Where a table of a batch data diff exists: on both sides or on one side only.
/// </summary>
public enum BatchTableType
{
    Both,
    Left,
    Right,
}
