namespace AccdbMerge.ViewModel
{
    using global::GarmeZo.Common.SettingOptions;
    using global::GarmeZo.Dal;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// The rules of the field mapping of a custom data diff, apart from its window: how the
    /// mapping is filled in automatically, what part a mapped pair plays, how rows move.
    /// </summary>
    public static class CustomDataDiffMapping
    {
        /// <summary>
        /// The pairs of left and right fields the mapping starts with. ByName pairs each left
        /// field with the right field of the same name (ignoring case) and then adds every right
        /// field left over; ByPosition pairs the fields in their order, the longer side's rest
        /// alone; None lists the left fields with no right field yet.
        /// </summary>
        public static List<KeyValuePair<CustomDataDiffField, CustomDataDiffField>> AutoFill(IList<CustomDataDiffField> leftFields, IList<CustomDataDiffField> rightFields, CustomDataDiffAutofill autoFill)
        {
            var pairs = new List<KeyValuePair<CustomDataDiffField, CustomDataDiffField>>();
            switch (autoFill)
            {
                case CustomDataDiffAutofill.ByName:
                    var used = new HashSet<CustomDataDiffField>();
                    foreach (var left in leftFields)
                    {
                        var right = rightFields.FirstOrDefault(r => !used.Contains(r) && string.Equals(r.Name, left.Name, StringComparison.OrdinalIgnoreCase));
                        if (right != null)
                            used.Add(right);
                        pairs.Add(new KeyValuePair<CustomDataDiffField, CustomDataDiffField>(left, right));
                    }
                    foreach (var right in rightFields.Where(r => !used.Contains(r)))
                        pairs.Add(new KeyValuePair<CustomDataDiffField, CustomDataDiffField>(null, right));
                    break;
                case CustomDataDiffAutofill.ByPosition:
                    for (var i = 0; i < Math.Max(leftFields.Count, rightFields.Count); i++)
                        pairs.Add(new KeyValuePair<CustomDataDiffField, CustomDataDiffField>(i < leftFields.Count ? leftFields[i] : null, i < rightFields.Count ? rightFields[i] : null));
                    break;
                default:
                    foreach (var left in leftFields)
                        pairs.Add(new KeyValuePair<CustomDataDiffField, CustomDataDiffField>(left, null));
                    break;
            }
            return pairs;
        }

        /// <summary>
        /// The part of a pair: a pair missing a side is not mapped; a pair whose left field is one
        /// of the key fields matches the rows; any other pair is compared.
        /// </summary>
        public static FieldMapItemType GetMapItemType(CustomDataDiffField left, CustomDataDiffField right, IEnumerable<string> keyFields)
        {
            if (left == null || right == null)
                return FieldMapItemType.None;
            if (keyFields != null && keyFields.Contains(left.Name, StringComparer.OrdinalIgnoreCase))
                return FieldMapItemType.Key;
            return FieldMapItemType.Compare;
        }

        /// <summary>
        /// Moves the row at index to the wanted place, kept within the list (up from the top or
        /// down from the bottom stays put), and returns where it is now.
        /// </summary>
        public static int MoveTo<T>(IList<T> items, int index, int wanted)
        {
            if (index < 0 || index >= items.Count)
                return index;
            var target = Math.Max(0, Math.Min(items.Count - 1, wanted));
            if (target != index)
            {
                var item = items[index];
                items.RemoveAt(index);
                items.Insert(target, item);
            }
            return target;
        }

        /// <summary>
        /// Removes the row at index and returns the row to select next: the one now at that place,
        /// else the new last row, else -1.
        /// </summary>
        public static int Delete<T>(IList<T> items, int index)
        {
            if (index < 0 || index >= items.Count)
                return -1;
            items.RemoveAt(index);
            return Math.Min(index, items.Count - 1);
        }

        /// <summary>
        /// The sort direction a mapped field stands for; None is no sorting.
        /// </summary>
        public static ListSortDirection? ToSortDirection(CustomDataDiffSorting sorting)
        {
            switch (sorting)
            {
                case CustomDataDiffSorting.Ascending: return ListSortDirection.Ascending;
                case CustomDataDiffSorting.Descending: return ListSortDirection.Descending;
                default: return null;
            }
        }
    }
}
