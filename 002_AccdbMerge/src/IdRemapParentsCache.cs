/// <summary>
/// Declares the internal class IdRemapParentsCache, which holds no members.
/// </summary>
internal class IdRemapParentsCache
{
}
