/*
 * Orders sort keys by PrimaryKey, then by SecondaryKey, both by ordinal comparison that ignores
 * case, with null first.
 */
using System;
using System.Collections.Generic;

namespace AccdbMerge.ViewModel
{
    public partial class ObjectListDiffTab
    {
        private class SortKeyComparer : IComparer<SortKey>
        {
            public int Compare(SortKey x, SortKey y)
            {
                if (ReferenceEquals(x, y))
                    return 0;
                if (x == null)
                    return -1;
                if (y == null)
                    return 1;
                // Example: ("a", "z") and ("A", "b") tie on the first key, so "b" before "z" puts
                // the second one first.
                int result = StringComparer.OrdinalIgnoreCase.Compare(x.PrimaryKey, y.PrimaryKey);
                if (result != 0)
                    return result;
                return StringComparer.OrdinalIgnoreCase.Compare(x.SecondaryKey, y.SecondaryKey);
            }
        }
    }
}
