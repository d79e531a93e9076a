namespace GarmeZo.Dal
{
    /// <summary>
    /// Diff results kept with a page cache or diff set.
    /// </summary>
    internal class DataDiffCache
    {
    }
}
