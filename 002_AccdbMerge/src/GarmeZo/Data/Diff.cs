using System;

namespace GarmeZo.Data;


/// <summary>
/// The current diff, with one DiffSide per side, A and B, and references to both projects.
/// </summary>
public class Diff<TProjectOpenInfo, TProjectItemType, TProjectItemBase> where TProjectOpenInfo : XProjectOpenInfo where TProjectItemType : Enum where TProjectItemBase : XProjectItemBase
{
    private DiffSide<TProjectItemType, TProjectItemBase> _diffA;
    private DiffSide<TProjectItemType, TProjectItemBase> _diffB;
    private XProject<TProjectOpenInfo, TProjectItemType, TProjectItemBase> _left;
    private XProject<TProjectOpenInfo, TProjectItemType, TProjectItemBase> _right;

    internal Diff(XProject<TProjectOpenInfo, TProjectItemType, TProjectItemBase> left, XProject<TProjectOpenInfo, TProjectItemType, TProjectItemBase> right)
    {
        _left = left;
        _right = right;
        DiffA = new DiffSide<TProjectItemType, TProjectItemBase>(left.GetItems);
        DiffB = new DiffSide<TProjectItemType, TProjectItemBase>(right.GetItems);
    }

    public DiffSide<TProjectItemType, TProjectItemBase> DiffA
    {
        get => _diffA;
        private set => _diffA = value;
    }

    public DiffSide<TProjectItemType, TProjectItemBase> DiffB
    {
        get => _diffB;
        private set => _diffB = value;
    }
}
