namespace GarmeZo.Updates;


/// <summary>
/// The answer of the licence server to an activation request; imported with <c>using static</c>.
/// </summary>
public class LicenseResponse
{
    /// <summary>
    /// What the server did with the request.
    /// </summary>
    public enum ResponseStatus
    {
        Refused,
        Activated,
    }

    public ResponseStatus Status { get; set; }

    /// <summary>
    /// The server's words, shown to the user.
    /// </summary>
    public string Message { get; set; }
}
