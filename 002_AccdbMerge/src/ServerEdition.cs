/// <summary>
/// The edition of the server a session is connected to.
/// </summary>
internal enum ServerEdition
{
}
