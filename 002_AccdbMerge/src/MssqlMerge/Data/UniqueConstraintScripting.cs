using System.Collections.Generic;
using MssqlMerge.Data;
using MessageFormatter;

namespace MssqlMerge.Data
{
    public partial class UniqueConstraint : ProjectItemBase, ITableConstraint
    {
        /// <summary>
        /// Read-only from outside; only this class sets the ordinal.
        /// </summary>
        internal int Ordinal { get; set; }
        internal new string Name { get => base.Name; set => base.Name = value; }
        internal Table OwnerTable { get; set; }
        /// <summary>
        /// Unlike the columns, the options can be changed from outside.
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
