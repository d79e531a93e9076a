namespace MssqlMerge.Data
{
    /// <summary>
    /// How a connection logs in to SQL Server: with the Windows account of the user (integrated
    /// security) or with a SQL Server login and password.
    /// </summary>
    public enum Authentication
    {
        Windows,
        SqlServer,
    }
}
