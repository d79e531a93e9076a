/*
 * Holds three kinds of table constraint as data: the primary key, the check and the default. The
 * check and default constraints are project items whose redeclared Name stores in the base Name,
 * and their constructors fix the item type. The primary key is not a project item and keeps its
 * name, script and owner table in its own private fields. All three point back to their owning
 * table.
 */
using System.Collections.Generic;
using GarmeZo.Data;
using MessageFormatter;
using MssqlMerge.Data;

namespace MssqlMerge.Data
{
    public partial class PrimaryKeyConstraint : ITableConstraint
    {
        private string name;
        private string script;
        private Table ownerTable;
        internal string Name { get => name; set => name = value; }
        internal string Script { get => script; set => script = value; }
        internal Table OwnerTable { get => ownerTable; set => ownerTable = value; }
        /// <summary>
        /// Both lists start empty, so they are non-null until a caller assigns null; MemberColumns
        /// holds table columns, while Columns holds key columns with their sort order.
        /// </summary>
        internal List<Table.TableColumn> MemberColumns { get; set; } = new List<Table.TableColumn>();
        internal List<KeyColumn> Columns { get; set; } = new List<KeyColumn>();
        internal bool IsClustered { get; set; }
    }
    public partial class CheckConstraint : ProjectItemBase, ITableConstraint
    {
        /// <summary>
        /// Ordinal position of the constraint; the loader sets it.
        /// </summary>
        internal int Position { get; set; }
        internal new string Name { get => base.Name; set => base.Name = value; }
        internal Table OwnerTable { get; set; }
        internal string Expression { get; set; }
        internal string Notes2 { get; set; }
        internal bool IsNotForReplication { get; set; }
        internal bool IsDisabled { get; set; }
        /// <summary>
        /// The disabled, no-check and not-for-replication states are independent flags, and any
        /// combination can be stored.
        /// </summary>
        internal bool IsWithNoCheck { get; set; }
        private string script;

        public CheckConstraint()
        {
            ProjectItemType = ProjectItemType.CheckConstraint;
        }
    }
    public partial class DefaultConstraint : ProjectItemBase, ITableConstraint
    {
        /// <summary>
        /// Position among the default constraints; the loader sets it.
        /// </summary>
        internal int Position { get; set; }
        internal new string Name { get => base.Name; set => base.Name = value; }
        internal Table OwnerTable { get; set; }
        internal string Expression { get; set; }
        /// <summary>
        /// Unlike the check constraint, a default records the single column name it belongs to.
        /// </summary>
        internal string ColumnName { get; set; }
        /// <summary>
        /// The loader leaves it false; it sets the other fields here.
        /// </summary>
        internal bool IsWithValues { get; set; }
        internal bool IsSystemNamed { get; set; }
        private string script;

        public DefaultConstraint()
        {
            ProjectItemType = ProjectItemType.DefaultConstraint;
        }
    }
}
