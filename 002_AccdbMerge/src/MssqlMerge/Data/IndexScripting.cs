using System;
using System.Collections.Generic;
using MessageFormatter;
using MssqlMerge.Data;

namespace MssqlMerge.Data
{
    public partial class Index : ProjectItemBase, IDiffSource
    {
        internal int Ordinal { get; private set; }
        /// <summary>
        /// Settable, so the index can be linked into its list after creation.
        /// </summary>
        internal IIndexList Members { get; set; }
        internal IndexKind Options { get; set; }
        internal List<KeyColumn> Columns { get; private set; }
        /// <summary>
        /// Included columns carry a name and an alias, unlike key columns.
        /// </summary>
        internal List<Index.IndexIncludedColumn> IncludedColumns { get; private set; }
        internal bool IsClustered { get; private set; }
        /// <summary>
        /// Filter text is stored as given.
        /// </summary>
        internal string FilterText { get; private set; }

        internal class IndexIncludedColumn
        {
            internal string Name { get; set; }
            internal string Alias { get; set; }
        }
    }
}
