namespace MssqlMerge.Data
{
    /// <summary>
    /// Marker type whose full name some model getters report.
    /// </summary>
    internal static class RS
    {
    }
}
