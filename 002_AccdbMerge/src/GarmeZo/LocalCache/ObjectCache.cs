namespace GarmeZo.LocalCache;


/// <summary>
/// Keeps loaded objects of a project, keyed by their item type.
/// </summary>
public class ObjectCache<TItemType>
{
}
