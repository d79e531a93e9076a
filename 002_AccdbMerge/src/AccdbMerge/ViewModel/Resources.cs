namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// View model texts read by key from ResourceStrings.
    /// </summary>
    internal static class Resources
    {
        internal static string MapTableItselfTo => ResourceStrings.Get();
    }
}
