/// <summary>
/// Static holder of one private cached string value.
/// </summary>
internal static class ConnectionDefaults
{
    private static string cachedValue;
}
