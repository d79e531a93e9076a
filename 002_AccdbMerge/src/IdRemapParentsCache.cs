/// <summary>
/// Parent ids kept for an ID-remap merge.
/// </summary>
internal class IdRemapParentsCache
{
}
