/*
 * Builds and edits the pairing of left and right data-diff fields. An automatic fill gives the
 * starting pairs. A pair's role then depends on whether both sides are set and whether the left
 * name is a key. The list helpers move or remove an entry in the caller's list and return the
 * index to select afterwards. No state is kept: each method works only on its arguments and
 * changes only the list passed in.
 */
namespace AccdbMerge.ViewModel
{
    using global::GarmeZo.Common.SettingOptions;
    using global::GarmeZo.Dal;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    public static class CustomDataDiffMapping
    {
        /// <summary>
        /// ByName pairs equal names then adds the right fields left over; ByPosition pairs in order; None lists the
        /// left fields only.
        /// </summary>
        public static List<KeyValuePair<CustomDataDiffField, CustomDataDiffField>> AutoFill(
            IList<CustomDataDiffField> leftFields, IList<CustomDataDiffField> rightFields,
            CustomDataDiffAutofill autoFill)
        {
            var pairs = new List<KeyValuePair<CustomDataDiffField, CustomDataDiffField>>();
            switch (autoFill)
            {
                case CustomDataDiffAutofill.ByName:
                    // A right field can be claimed by one left field only. With right fields "Id",
                    // "ID" and left fields "id", "ID", the first left takes "Id" and the second
                    // takes "ID".
                    var used = new HashSet<CustomDataDiffField>();
                    foreach (var left in leftFields)
                    {
                        // The first unclaimed right field whose name matches, ignoring case, wins;
                        // a left field with no match gets a null right side.
                        var right = rightFields.FirstOrDefault(r => !used.Contains(r)
                            && string.Equals(r.Name, left.Name, StringComparison.OrdinalIgnoreCase));
                        if (right != null)
                            used.Add(right);
                        pairs.Add(new KeyValuePair<CustomDataDiffField, CustomDataDiffField>(left, right));
                    }
                    // Right fields that no left field claimed come after all left pairs, in their
                    // own order, as (null, right) pairs.
                    foreach (var right in rightFields.Where(r => !used.Contains(r)))
                        pairs.Add(new KeyValuePair<CustomDataDiffField, CustomDataDiffField>(null, right));
                    break;
                case CustomDataDiffAutofill.ByPosition:
                    // Runs to the longer list, so left [a, b, c] and right [x] give (a, x), (b,
                    // null), (c, null).
                    for (var i = 0; i < Math.Max(leftFields.Count, rightFields.Count); i++)
                        pairs.Add(new KeyValuePair<CustomDataDiffField, CustomDataDiffField>(
                            i < leftFields.Count ? leftFields[i] : null,
                            i < rightFields.Count ? rightFields[i] : null));
                    break;
                // Any value other than ByName or ByPosition lands here and leaves every right side
                // null.
                default:
                    foreach (var left in leftFields)
                        pairs.Add(new KeyValuePair<CustomDataDiffField, CustomDataDiffField>(left, null));
                    break;
            }
            return pairs;
        }

        public static FieldMapItemType GetMapItemType(CustomDataDiffField left, CustomDataDiffField right,
            IEnumerable<string> keyFields)
        {
            // A pair missing either side is None even when its name is a key.
            if (left == null || right == null)
                return FieldMapItemType.None;
            // Null keyFields means no keys; only the left name is checked, ignoring case.
            if (keyFields != null && keyFields.Contains(left.Name, StringComparer.OrdinalIgnoreCase))
                return FieldMapItemType.Key;
            return FieldMapItemType.Compare;
        }

        public static int MoveTo<T>(IList<T> items, int index, int wanted)
        {
            // An out-of-range index leaves the list as it is and comes back unchanged.
            if (index < 0 || index >= items.Count)
                return index;
            // Wanted is clamped into 0..Count-1: with 4 items, 9 becomes 3 and -2 becomes 0.
            var target = Math.Max(0, Math.Min(items.Count - 1, wanted));
            if (target != index)
            {
                var item = items[index];
                items.RemoveAt(index);
                // Inserting at target after the removal is valid, because target is at most
                // Count-1, which is the shortened list's Count; the item ends at index target.
                items.Insert(target, item);
            }
            return target;
        }

        public static int Delete<T>(IList<T> items, int index)
        {
            if (index < 0 || index >= items.Count)
                return -1;
            items.RemoveAt(index);
            // Returns the index of the item that moved into the freed place, or else the new last
            // one. Removing index 2 of 3 returns 1, and removing the only item returns -1.
            return Math.Min(index, items.Count - 1);
        }

        public static ListSortDirection? ToSortDirection(CustomDataDiffSorting sorting)
        {
            switch (sorting)
            {
                case CustomDataDiffSorting.Ascending: return ListSortDirection.Ascending;
                case CustomDataDiffSorting.Descending: return ListSortDirection.Descending;
                // None, or any other value, gives null.
                default: return null;
            }
        }
    }
}
