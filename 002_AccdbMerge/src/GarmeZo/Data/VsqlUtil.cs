namespace GarmeZo.Data;


/// <summary>
/// Helpers for the SQL a project is loaded with; imported with <c>using static</c>.
/// </summary>
public static class VsqlUtil
{
}
