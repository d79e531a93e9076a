namespace GarmeZo.Data;


/// <summary>
/// Helpers for record sets; imported with <c>using static</c>.
/// </summary>
public static class XRecords
{
}
