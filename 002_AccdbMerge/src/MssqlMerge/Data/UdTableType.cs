/*
 * A user-defined table type with its columns, its primary key and unique constraints, and the
 * project and open info it belongs to.
 */
using System.Collections.Generic;
using MssqlMerge.Data;
using MessageFormatter;

namespace MssqlMerge.Data
{
    public class UdTableType : ProjectItemBase
    {
        internal List<Table.TableColumn> Columns { get; set; }
        internal List<UdTableType.TableTypeConstraint> Constraints { get; set; }
        public Project OwnerProject { get; internal set; }
        public ProjectOpenInfo OpenInfo { get; internal set; }

        internal class TableTypeConstraint
        {
            internal int Ordinal { get; set; }
            internal UdTableType.ConstraintKind Kind { get; set; }
            internal IndexKind Options { get; set; }
            internal List<KeyColumn> Columns { get; set; }
        }

        /// <summary>
        /// Starts at 1, so a new TableTypeConstraint, whose Kind defaults to 0, matches neither
        /// member until it is set.
        /// </summary>
        internal enum ConstraintKind
        {
            PrimaryKey = 1,
            Unique = 2,
        }

        public UdTableType()
        {
            ProjectItemType = ProjectItemType.UdTableType;
        }
    }
}
