/// <summary>
/// Holds one private ServerEdition value for a session.
/// </summary>
internal class SessionServerEdition
{
    private ServerEdition serverEdition;
}
