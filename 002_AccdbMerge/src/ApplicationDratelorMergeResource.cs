/// <summary>
/// Holds one shared instance whose methods each return a string from ResourceStrings.Get.
/// </summary>
internal class ApplicationDratelorMergeResource
{
    /// <summary>
    /// Built once when the type initializes; every read returns that same object.
    /// </summary>
    internal static ApplicationDratelorMergeResource Localized { get; } = new ApplicationDratelorMergeResource();

    internal string NoNewDataFound() => ResourceStrings.Get();
    internal string TitleDataCompare() => ResourceStrings.Get();
    internal string DataCompareNotAvailableInThisMode() => ResourceStrings.Get();
    internal string DataCompareColumnCountDifferentWarning() => ResourceStrings.Get();
}

namespace Dratelor
{
    /// <summary>
    /// The same messages as ApplicationDratelorMergeResource.
    /// </summary>
    internal static class DratelorResources
    {
        /// <summary>
        /// Hands back the shared instance; no second one is created.
        /// </summary>
        internal static ApplicationDratelorMergeResource Localized => ApplicationDratelorMergeResource.Localized;
    }
}
