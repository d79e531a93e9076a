/// <summary>
/// Declares an internal enum with no named values.
/// </summary>
internal enum ServerEdition
{
}
