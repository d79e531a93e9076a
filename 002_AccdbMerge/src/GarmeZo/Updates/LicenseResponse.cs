namespace GarmeZo.Updates;


/// <summary>
/// The answer of the licence server to an activation request; imported with <c>using static</c>.
/// </summary>
public class LicenseResponse
{
}
