/*
 * Holds the two sides of a comparison, DiffA and DiffB, each a DiffSide over the same item type
 * and item base. The open info must derive from XProjectOpenInfo and the item type must be an
 * enum. Only this class can assign either side.
 */
using System;

namespace GarmeZo.Data;


public class Diff<TProjectOpenInfo, TProjectItemType, TProjectItemBase> where TProjectOpenInfo : XProjectOpenInfo where TProjectItemType : Enum where TProjectItemBase : XProjectItemBase
{
    private DiffSide<TProjectItemType, TProjectItemBase> _diffA;
    private DiffSide<TProjectItemType, TProjectItemBase> _diffB;
    private XProject<TProjectOpenInfo, TProjectItemType, TProjectItemBase> _left;
    private XProject<TProjectOpenInfo, TProjectItemType, TProjectItemBase> _right;

    public DiffSide<TProjectItemType, TProjectItemBase> DiffA
    {
        get;
        private set;
    }

    public DiffSide<TProjectItemType, TProjectItemBase> DiffB
    {
        get;
        private set;
    }
}
