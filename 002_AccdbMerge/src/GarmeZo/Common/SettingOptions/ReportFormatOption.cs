/*
 * Report formats Xlsx and Csv, with the fixed values 0 and 1.
 */
namespace GarmeZo.Common.SettingOptions
{
    public enum ReportFormatOption
    {
        Xlsx = 0,
        Csv = 1,
    }
}
