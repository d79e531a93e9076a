/*
 * The two ways a database connection can sign in: Windows or SQL Server.
 */
namespace MssqlMerge.Data
{
    public enum Authentication
    {
        Windows,
        SqlServer,
    }
}
