/*
 * Declares SqlClientEx, a public static class with no members.
 */
namespace MssqlMerge.Utils
{
    public static class SqlClientEx
    {
    }
}
