namespace GarmeZo.Updates;


/// <summary>
/// Update and error-report details of this tool; imported with <c>using static</c>.
/// </summary>
public static class MssqlMerge
{
}
