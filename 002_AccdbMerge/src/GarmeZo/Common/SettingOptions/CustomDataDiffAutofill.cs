namespace GarmeZo.Common.SettingOptions
{
    /// <summary>
    /// How the field mapping of a custom data diff is filled in automatically.
    /// </summary>
    public enum CustomDataDiffAutofill
    {
        None = 0,
        ByName = 1,
        ByPosition = 2,
    }
}
