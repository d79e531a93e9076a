namespace GarmeZo.Updates;


public enum AppId
{
    Mssql,

    /// <summary>
    /// The same application as Mssql, under the lower-case name some callers use.
    /// </summary>
    mssql = Mssql,
}
