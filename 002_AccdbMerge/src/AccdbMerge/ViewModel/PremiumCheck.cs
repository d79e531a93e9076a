namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Checks of what the licensed edition allows; the data merge confirmation imports it.
    /// </summary>
    internal static class PremiumCheck
    {
    }
}
