/// <summary>
/// Holds the server edition of one session.
/// </summary>
internal class ProjectSession3
{
    private ServerEdition serverEdition;
}
