/*
 * Declares the static class FileIo, which holds no members.
 */
namespace MssqlMerge.Data
{
    public static class FileIo
    {
    }
}
