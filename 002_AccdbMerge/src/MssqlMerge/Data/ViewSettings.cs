/*
 * Declares ViewSettings, a public class with no members.
 */
namespace MssqlMerge.Data
{
    public class ViewSettings
    {
    }
}
