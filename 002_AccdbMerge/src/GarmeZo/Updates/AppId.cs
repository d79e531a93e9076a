namespace GarmeZo.Updates;


/// <summary>
/// The application a database, a licence or an update belongs to.
/// </summary>
public enum AppId
{
    Mssql,

    /// <summary>
    /// The same application as Mssql, under the lower-case name some callers use.
    /// </summary>
    mssql = Mssql,
}
