internal static class KeyOrderFixer
{
    /// <summary>
    /// A key order is used as it is; a missing one stays missing.
    /// </summary>
    internal static int? FormatKeyOrder(int? keyOrder)
    {
        return keyOrder;
    }
}
