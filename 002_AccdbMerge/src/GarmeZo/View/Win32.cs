namespace GarmeZo.View
{
    /// <summary>
    /// Windows helpers imported with using static.
    /// </summary>
    public static class Win32
    {
    }
}
