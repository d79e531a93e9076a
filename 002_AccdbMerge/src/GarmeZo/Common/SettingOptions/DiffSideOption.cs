/*
 * Names one side, Left or Right, with the fixed values 0 and 1.
 */
namespace GarmeZo.Common.SettingOptions
{
    public enum DiffSideOption
    {
        Left = 0,
        Right = 1,
    }
}
