/// <summary>
/// The numbered placeholders that localized format strings hold.
/// </summary>
internal static class FormatPlaceholders
{
    internal const string HOLD_POS_0 = "{0}";
    internal const string HOLD_POS_1 = "{1}";
}
