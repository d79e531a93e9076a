/*
 * Generic base for a project whose items are grouped by an enum-typed kind. It holds the info used
 * to open the project and an item cache keyed by that kind. Subclasses supply the items of each
 * kind through GetItems.
 */
using System;
using System.Collections.Generic;
using GarmeZo.LocalCache;

namespace GarmeZo.Data
{

  public abstract class XProject<TProjectOpenInfo, TProjectItemType, TProjectItemBase>
    where TProjectOpenInfo : XProjectOpenInfo
    where TProjectItemType : Enum
  {
    private TProjectOpenInfo openInfo;

    public TProjectOpenInfo OpenInfo {
      get => openInfo;
      set => openInfo = value;
    }

    /// <summary>
    /// The setter is private, so only this class assigns the cache.
    /// </summary>
    private ObjectCache<TProjectItemType> itemCache;

    internal ObjectCache<TProjectItemType> ItemCache { get => itemCache; private set => itemCache = value; }


    internal abstract IEnumerable<TProjectItemBase> GetItems(TProjectItemType itemType);

    /// <summary>
    /// Holds saving and dirty flags for the project, reachable through a static instance field.
    /// </summary>
    internal class FlagState {
      private bool isSaving;

      private bool isDirty;

      public static FlagState instance;

      internal bool IsSaving { get => isSaving; set => isSaving = value; }

      internal bool IsDirty { get => isDirty; set => isDirty = value; }
    }
  }
}
