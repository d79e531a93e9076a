/*
 * An enum with three values, None, ByName and ByPosition, fixed at 0, 1 and 2.
 */
namespace GarmeZo.Common.SettingOptions
{
    public enum CustomDataDiffAutofill
    {
        None = 0,
        ByName = 1,
        ByPosition = 2,
    }
}
