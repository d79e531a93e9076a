/*
 * Describes a table's foreign key as data: the owning and referenced tables, the matched column
 * pairs, the cascade rule for delete and for update, and the replication and disabled flags. The
 * nested types hold one column pair and the cascade choice. The constructor fixes the item type as
 * ForeignKey.
 */
using System.Collections.Generic;
using MessageFormatter;
using MssqlMerge.Data;

namespace MssqlMerge.Data
{
    public partial class ForeignKey : ProjectItemBase, ITableConstraint, GarmeZo.Data.IFkRelation
    {
        internal int Ordinal { get; set; }
        internal int ReferencedOrdinal { get; set; }
        /// <summary>
        /// Redeclared with new to make it internal; reads and writes still go to the base Name, so
        /// both views stay the same value.
        /// </summary>
        internal new string Name { get => base.Name; set => base.Name = value; }
        internal Table OwnerTable { get; set; }
        internal Table ReferencedTable { get; set; }
        internal List<ForeignKey.ForeignKeyColumnPair> ColumnPairs { get; set; }
        internal ForeignKey.CascadeAction DeleteAction { get; set; }
        internal ForeignKey.CascadeAction UpdateAction { get; set; }
        internal bool IsNotForReplication { get; set; }
        internal bool IsDisabled { get; set; }
        private string script;

        internal partial class ForeignKeyColumnPair : GarmeZo.Data.IFkFieldPair
        {
            internal int Ordinal { get; set; }
            internal string ParentColumnName { get; set; }
            internal string ReferencedColumnName { get; set; }
            internal string ParentTableName { get; set; }
            internal string ReferencedTableName { get; set; }
        }

        internal enum CascadeAction
        {
            NoAction = 0,
            Cascade = 1,
            SetNull = 2,
            SetDefault = 3,
        }

        public ForeignKey()
        {
            ProjectItemType = ProjectItemType.ForeignKey;
        }
    }
}
