using System;

namespace GarmeZo.Data;


/// <summary>
/// The items of one side's project.
/// </summary>
public class DiffSide<TProjectItemType, TProjectItemBase> where TProjectItemType : Enum where TProjectItemBase : XProjectItemBase
{
}
