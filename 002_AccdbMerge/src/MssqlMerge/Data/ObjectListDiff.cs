/*
 * Pairs the objects of one item type from a left and a right project into rows, and marks each row
 * as new on one side, changed in text or unchanged. The list view reads its counts, filters rows
 * by diff type and quick filter text, finds a row by name, changes the selection on one side and
 * steps between changes. The constructor builds Rows once, and Replaced later updates a row in
 * place. The counts follow such changes because each count is recomputed from Rows on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AccdbMerge.Common;
using AccdbMerge.ViewModel;

namespace MssqlMerge.Data
{
    /// <summary>
    /// The objects of one type over both sides, paired by name, with the counts the list shows.
    /// </summary>
    public class ObjectListDiff
    {
        public const string StateLeftNew = "LeftNew";
        public const string StateRightNew = "RightNew";
        public const string StateChanged = "Changed";
        public const string StateUnchanged = "Unchanged";

        public class Row
        {
            public string Name { get; set; }
            public ProjectItemBase LeftItem { get; set; }
            public ProjectItemBase RightItem { get; set; }

            /// <summary>
            /// The object is on both sides and its text differs under the text compare options.
            /// </summary>
            public bool IsDifferent { get; set; }

            /// <summary>
            /// The side that holds the object names the state: a row without a right item exists
            /// only on the left.
            /// </summary>
            public bool IsLeftNew => RightItem == null;
            public bool IsRightNew => LeftItem == null;
            public bool IsNew => IsLeftNew || IsRightNew;
            public bool IsUnchanged => !IsNew && !IsDifferent;

            public string State => IsLeftNew ? StateLeftNew : IsRightNew ? StateRightNew
                : IsDifferent ? StateChanged : StateUnchanged;
        }

        public List<Row> Rows { get; private set; }

        public ObjectListDiff(Project left, Project right, ProjectItemType itemType)
            : this(Items(left, itemType), Items(right, itemType), Settings.Instance.TextDiff)
        {
        }

        /// <summary>
        /// Pairs the items by kind, parent and Key, ignoring case.
        /// </summary>
        public ObjectListDiff(IEnumerable<ProjectItemBase> left, IEnumerable<ProjectItemBase> right,
            Settings.TextDiffSettings options)
        {
            // Names that differ only in case fall into one row.
            var rows = new Dictionary<string, Row>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in left)
                rows[PairKey(item)] = new Row { Name = Key(item), LeftItem = item };
            foreach (var item in right)
            {
                if (rows.TryGetValue(PairKey(item), out var row))
                    row.RightItem = item;
                else
                    rows[PairKey(item)] = new Row { Name = Key(item), RightItem = item };
            }
            foreach (var row in rows.Values)
                row.IsDifferent = !row.IsNew && IsTextDifferent(row.LeftItem.DiffText, row.RightItem.DiffText, options);
            Rows = rows.Values.OrderBy(r => r.Name, StringComparer.OrdinalIgnoreCase).ToList();
        }

        private static IEnumerable<ProjectItemBase> Items(Project project, ProjectItemType itemType)
        {
            // A missing project or a null item list gives an empty side, so every object of the
            // other side shows as new.
            return project == null ? Enumerable.Empty<ProjectItemBase>()
                : project.GetItems(itemType) ?? Enumerable.Empty<ProjectItemBase>();
        }

        /// <summary>
        /// The schema-qualified name, after its table or view for an object that belongs to one; a
        /// default whose name the server generated (it differs in every database) goes by its column.
        /// </summary>
        public static string Key(ProjectItemBase item)
        {
            // For example, a system-named default on column Price gets "DEFAULT FOR " and the
            // quoted Price. Then, as for any object with a parent object, that parent's bracket
            // name and a space go in front.
            var name = item is DefaultConstraint { IsSystemNamed: true } d
                ? "DEFAULT FOR " + ProjectItemBase.QuoteName(d.ColumnName)
                : item.BracketName ?? item.Name;
            return item.ParentObject == null ? name : item.ParentObject.BracketName + " " + name;
        }

        private static string PairKey(ProjectItemBase item)
        {
            // The item type leads the key, so objects of different types with the same name stay
            // in separate rows.
            return item.ProjectItemType + "|" + Key(item);
        }

        private static bool IsTextDifferent(string left, string right, Settings.TextDiffSettings options)
        {
            // Null counts as empty, and equal text never builds the side-by-side diff. Text that
            // differs only in ways the compare options ignore yields no changes and counts as
            // unchanged.
            if (string.Equals(left ?? string.Empty, right ?? string.Empty, StringComparison.Ordinal))
                return false;
            return AccdbMerge.Model.SideBySideTextDiff.Create(left, right, options).HasChanges;
        }

        public int LeftTotalCount => Rows.Count(r => r.LeftItem != null);
        public int RightTotalCount => Rows.Count(r => r.RightItem != null);
        public int LeftNewCount => Rows.Count(r => r.IsLeftNew);
        public int RightNewCount => Rows.Count(r => r.IsRightNew);
        public int ChangedCount => Rows.Count(r => r.IsDifferent);
        public int UnchangedCount => Rows.Count(r => r.IsUnchanged);

        private static bool IsShown(Row row, ItemListDiffType? diffType)
        {
            switch (diffType)
            {
                case ItemListDiffType.New:
                    return row.IsNew;
                case ItemListDiffType.Changed:
                    return row.IsDifferent;
                case ItemListDiffType.NewAndChanged:
                    return row.IsNew || row.IsDifferent;
                case ItemListDiffType.Unchanged:
                    return row.IsUnchanged;
                default:
                    return true;
            }
        }

        private static bool MatchesQuickFilter(Row row, string filterText)
        {
            if (string.IsNullOrWhiteSpace(filterText))
                return true;
            // The trimmed filter may match anywhere in the name, ignoring case, so " ord " finds a
            // name containing "Orders".
            return row.Name != null && row.Name.IndexOf(filterText.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public IEnumerable<Row> Shown(ItemListDiffType? diffType, string filterText)
        {
            return Rows.Where(r => IsShown(r, diffType) && MatchesQuickFilter(r, filterText));
        }

        public Row Find(string name)
        {
            // The display name is tried first, then the plain name of whichever side holds the
            // object, so a caller can pass either form. The first match in sorted order wins.
            return Rows.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? Rows.FirstOrDefault(r => string.Equals((r.LeftItem ?? r.RightItem).Name, name,
                    StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// After the object of one side was run on the other, that side holds the same object.
        /// </summary>
        public void Replaced(Row row, bool toLeft)
        {
            // When the source side holds the object, copying it into the target side and clearing
            // IsDifferent leaves the row unchanged. The counts pick that up on their next read.
            if (toLeft)
                row.LeftItem = row.RightItem;
            else
                row.RightItem = row.LeftItem;
            row.IsDifferent = false;
        }

        public enum SelectionChange
        {
            All,
            None,
            Invert,
        }

        /// <summary>
        /// Only the shown rows of one side change; the others keep their selection state.
        /// </summary>
        public static List<Row> Select(IEnumerable<Row> shown, IEnumerable<Row> selected, bool right, SelectionChange change)
        {
            var current = new HashSet<Row>(selected);
            var result = new List<Row>();
            // Only shown rows are walked, so a selected row that is not shown is left out of the
            // returned list.
            foreach (var row in shown)
            {
                bool onSide = right ? row.RightItem != null : row.LeftItem != null;
                bool isSelected = current.Contains(row);
                // A row without an object on the chosen side keeps its state, so Select All on the
                // right leaves left-new rows as they were.
                if (onSide)
                {
                    switch (change)
                    {
                        case SelectionChange.All:
                            isSelected = true;
                            break;
                        case SelectionChange.None:
                            isSelected = false;
                            break;
                        case SelectionChange.Invert:
                            isSelected = !isSelected;
                            break;
                    }
                }
                if (isSelected)
                    result.Add(row);
            }
            return result;
        }

        /// <summary>
        /// The first, next, previous or last row that is new or changed; -1 where there is none.
        /// </summary>
        public static int NavigateChange(IList<Row> shown, int current, bool forward, bool toEnd)
        {
            if (toEnd)
            {
                // toEnd starts just past the far end and searches back. For example, with five
                // rows changed at 1 and 3, forward gives current 5 and a step of -1 and returns 3,
                // while backward gives current -1 and returns 1.
                current = forward ? shown.Count : -1;
                forward = !forward;
            }
            int step = forward ? 1 : -1;
            for (int i = current + step; i >= 0 && i < shown.Count; i += step)
            {
                if (!shown[i].IsUnchanged)
                    return i;
            }
            return -1;
        }
    }
}
