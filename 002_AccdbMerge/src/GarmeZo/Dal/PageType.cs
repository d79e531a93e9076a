namespace GarmeZo.Dal
{
    /// <summary>
    /// Kind of a cached page of data.
    /// </summary>
    public enum PageType
    {
    }
}
