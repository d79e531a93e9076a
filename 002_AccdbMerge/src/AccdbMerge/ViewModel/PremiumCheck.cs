/*
 * Declares an internal static class with no members.
 */
namespace AccdbMerge.ViewModel
{
    internal static class PremiumCheck
    {
    }
}
