/*
 * Declares the generic class ObjectCache over one item type, which has no members.
 */
namespace GarmeZo.LocalCache;


public class ObjectCache<TItemType>
{
}
