/*
 * Models an index on a table or view and rebuilds its CREATE INDEX statement from its parts, and
 * that rebuilt text is what the diff compares and displays. The owner object decides the item type
 * and, when base gives none, the parent name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MessageFormatter;
using MssqlMerge.Data;

namespace MssqlMerge.Data
{
    public partial class Index : ProjectItemBase, IDiffSource
    {
        internal int Ordinal { get; set; }
        internal IIndexList OwnerObject { get; set; }
        internal IndexKind Options { get; set; }
        internal List<KeyColumn> Columns { get; set; }
        internal List<Index.IndexIncludedColumn> IncludedColumns { get; set; }
        internal bool IsClustered { get; set; }
        internal bool IsUnique { get; set; }
        internal string FilterText { get; set; }

        internal class IndexIncludedColumn
        {
            internal string Name { get; set; }
            internal string Alias { get; set; }
        }

        /// <summary>
        /// Computed on each read, so the type follows OwnerObject: only a View owner gives
        /// ViewIndex, and anything else, null included, gives Index.
        /// </summary>
        public override ProjectItemType ProjectItemType => OwnerObject is View ? ProjectItemType.ViewIndex : ProjectItemType.Index;

        /// <summary>
        /// The owner's name is used only when base returns null; if OwnerObject is not a
        /// ProjectItemBase, the result stays null.
        /// </summary>
        public override string ParentName => base.ParentName ?? (OwnerObject as ProjectItemBase)?.Name;

        /// <summary>
        /// Built from the index's parts; this is the text compared and shown.
        /// </summary>
        public override string Text
        {
            get
            {
                // Example: with IsUnique true, a non-columnstore kind, IsClustered false, one
                // descending column A and filter X > 0, the text is CREATE UNIQUE NONCLUSTERED
                // INDEX, the quoted name, ON, the owner, the quoted A with DESC in parentheses,
                // then WHERE X > 0.
                var sb = new StringBuilder(IsUnique ? "CREATE UNIQUE " : "CREATE ");
                switch (Options)
                {
                    case IndexKind.ColumnstoreClustered:
                        sb.Append("CLUSTERED COLUMNSTORE ");
                        break;
                    case IndexKind.ColumnstoreNonClustered:
                        sb.Append("NONCLUSTERED COLUMNSTORE ");
                        break;
                    default:
                        // Columnstore kinds are handled above, so here either the flag or a
                        // Clustered kind gives CLUSTERED.
                        sb.Append(IsClustered || Options == IndexKind.Clustered ? "CLUSTERED " : "NONCLUSTERED ");
                        break;
                }
                sb.Append("INDEX ").Append(QuoteName(Name)).Append(" ON ")
                    .Append(OwnerObject is ProjectItemBase owner ? owner.BracketName : QuoteName(ParentName));
                // A null or empty list skips this part, so empty parentheses are never written.
                if (Columns?.Count > 0)
                    sb.Append(" (").Append(string.Join(", ",
                        Columns.Select(x => QuoteName(x.ColumnName) + (x.IsDescending ? " DESC" : " ASC")))).Append(")");
                if (IncludedColumns?.Count > 0)
                    sb.Append(" INCLUDE (").Append(string.Join(", ", IncludedColumns.Select(x => QuoteName(x.Name)))).Append(")");
                // The filter is appended as given, with no quoting.
                if (!string.IsNullOrEmpty(FilterText))
                    sb.Append(" WHERE ").Append(FilterText);
                return sb.ToString();
            }
        }

        List<DiffItem> IDiffSource.GetDiffItems(IDiffSource other, out bool hasChanges) =>
            GetDiffItemsByText(other, out hasChanges);

        string IDiffSource.GetDisplayName() => GetItemDisplayName();
    }
}
