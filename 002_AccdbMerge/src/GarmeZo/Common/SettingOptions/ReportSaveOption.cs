/*
 * Report save choice: DefaultFolder is 0 and CustomFolder is 1.
 */
namespace GarmeZo.Common.SettingOptions
{
    public enum ReportSaveOption
    {
        DefaultFolder = 0,
        CustomFolder = 1,
    }
}
