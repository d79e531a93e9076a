using System.Collections.Generic;
using MssqlMerge.Data;
using MessageFormatter;

namespace MssqlMerge.Data
{
    public partial class UniqueConstraint : ProjectItemBase, ITableConstraint
    {
        /// <summary>
        /// The loader sets the ordinal.
        /// </summary>
        internal int Ordinal { get; set; }
        internal new string Name { get => base.Name; set => base.Name = value; }
        internal Table OwnerTable { get; set; }
        /// <summary>
        /// The loader sets the options and the columns.
        /// </summary>
        internal IndexKind Options { get; set; }
        internal List<KeyColumn> Columns { get; set; }
        /// <summary>
        /// The clustered flag is stored apart from the options.
        /// </summary>
        internal bool IsClustered { get; set; }
        private string script;

        public UniqueConstraint()
        {
            ProjectItemType = ProjectItemType.UniqueConstraint;
        }
    }
}
