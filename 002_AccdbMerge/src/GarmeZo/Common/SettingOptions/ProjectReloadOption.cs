namespace GarmeZo.Common.SettingOptions
{
    /// <summary>
    /// Cancel is not a valid stored setting; loading the settings resets it to Reload.
    /// </summary>
    public enum ProjectReloadOption
    {
        Cancel = 0,
        Ask = 1,
        Reload = 2,
        LeaveClosed = 3,
    }
}
