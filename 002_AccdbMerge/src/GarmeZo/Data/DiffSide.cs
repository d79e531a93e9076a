using System;
using System.Collections.Generic;
using System.Linq;

namespace GarmeZo.Data;


/// <summary>
/// The items of one side's project, read once per item type.
/// </summary>
public class DiffSide<TProjectItemType, TProjectItemBase> where TProjectItemType : Enum where TProjectItemBase : XProjectItemBase
{
    private readonly Func<TProjectItemType, IEnumerable<TProjectItemBase>> _getItems;
    private readonly Dictionary<TProjectItemType, List<TProjectItemBase>> _items = new Dictionary<TProjectItemType, List<TProjectItemBase>>();

    internal DiffSide(Func<TProjectItemType, IEnumerable<TProjectItemBase>> getItems)
    {
        _getItems = getItems;
    }

    internal List<TProjectItemBase> GetItems(TProjectItemType itemType)
    {
        if (!_items.TryGetValue(itemType, out var items))
        {
            items = _getItems(itemType)?.ToList() ?? new List<TProjectItemBase>();
            _items[itemType] = items;
        }
        return items;
    }
}
