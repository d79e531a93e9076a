namespace GarmeZo.Common.SettingOptions
{
    /// <summary>
    /// File format of saved reports.
    /// </summary>
    public enum ReportFormatOption
    {
        Xlsx = 0,
        Csv = 1,
    }
}
