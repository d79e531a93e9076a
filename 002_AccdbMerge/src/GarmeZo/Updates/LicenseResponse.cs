/*
 * Holds a Status, either Refused or Activated, together with a Message string.
 */
namespace GarmeZo.Updates;


public class LicenseResponse
{
    public enum ResponseStatus
    {
        Refused,
        Activated,
    }

    public ResponseStatus Status { get; set; }

    public string Message { get; set; }
}
