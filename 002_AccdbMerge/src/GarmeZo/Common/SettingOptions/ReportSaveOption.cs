namespace GarmeZo.Common.SettingOptions
{
    /// <summary>
    /// Where reports are saved: the default reports folder (Settings.Misc.ReportsRoot) or the
    /// folder the user chose (Settings.Misc.ReportsFolder).
    /// </summary>
    public enum ReportSaveOption
    {
        DefaultFolder = 0,
        CustomFolder = 1,
    }
}
