namespace GarmeZo.Updates;


/// <summary>
/// Stand-in for the licence server, which cannot be reached from here: it refuses every request.
/// </summary>
public static class LicenseServer
{
    /// <summary>
    /// A null key asks for a key to be sent to the address.
    /// </summary>
    public static LicenseResponse Activate(AppId app, string key, string email)
    {
        return new LicenseResponse
        {
            Status = LicenseResponse.ResponseStatus.Refused,
            Message = "The licence server refused the request.",
        };
    }
}
