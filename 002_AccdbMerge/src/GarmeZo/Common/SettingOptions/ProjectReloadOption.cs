namespace GarmeZo.Common.SettingOptions
{
    /// <summary>
    /// What to do with an open project when it is opened again. The default value (Cancel) is not
    /// a valid stored setting; loading the settings resets it to Reload.
    /// </summary>
    public enum ProjectReloadOption
    {
        Cancel = 0,
        Ask = 1,
        Reload = 2,
        LeaveClosed = 3,
    }
}
