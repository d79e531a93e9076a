namespace GarmeZo.Common.SettingOptions
{
    /// <summary>
    /// One side of a diff.
    /// </summary>
    public enum DiffSideOption
    {
        Left = 0,
        Right = 1,
    }
}
