/*
 * Exposes one string, read through ResourceStrings.Get on each access.
 */
namespace AccdbMerge.ViewModel
{
    internal static class Resources
    {
        internal static string MapTableItselfTo => ResourceStrings.Get();
    }
}
