/*
 * Models one SQL Server table: its columns, its primary key, and its lists of triggers,
 * constraints, indexes and foreign keys in both directions. ConstraintList merges the primary key
 * with the unique, check and default constraints in a fixed order. The explicit IFkTable members
 * let dependency logic walk a table's keys: IdParent follows a foreign key whose columns are
 * exactly the primary key, and ChildTables follows ReferencingKeys. HasText depends on the script
 * set in Text.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using GarmeZo.Updates;
using GarmeZo.Data;
using GarmeZo.Util;
using GarmeZo.MergeUtil;
using AccdbMerge.Data;
using static AccdbMerge.Common.Settings;
using GarmeZo.Sql;
using MssqlMerge.App;
using static GarmeZo.Data.XRecords;

namespace MssqlMerge.Data
{
    public partial class Table : ProjectItemBase, IRecordSet, GarmeZo.Data.IRecordSet<DataType, ProjectOpenInfo, ProjectItemType>, GarmeZo.Data.IName, IIndexList, ITriggerList, GarmeZo.Data.IFkTable
    {
        List<string> primaryKeyFields;
        public List<string> PrimaryKeyFields { get; set; }
        List<TableColumn> columns;
        internal List<TableColumn> Columns { get; set; }
        public Project OwnerProject { get; internal set; }
        Project ownerProject;
        ProjectOpenInfo openInfo;
        IDictionary<string, DataType> dataTypes;
        public bool LoadFieldProperties { get; private set; }

        /// <summary>
        /// Metadata for one column. Each stored property is a plain get and set over its backing
        /// field, with no checks on the values.
        /// </summary>
        internal class TableColumn
        {
            int ordinal;
            internal int Ordinal
            {
                get => ordinal;
                set => ordinal = value;
            }
            string name;
            internal string Name
            {
                get => name;
                set => name = value;
            }
            string sqlType;
            internal string SqlType
            {
                get => sqlType;
                set => sqlType = value;
            }
            DataType typeInfo;
            internal DataType TypeInfo
            {
                get => typeInfo;
                set => typeInfo = value;
            }
            int length;
            internal int Length
            {
                get => length;
                set => length = value;
            }
            UdDataType userType;
            internal UdDataType UserType
            {
                get => userType;
                set => userType = value;
            }

            internal string DefaultValue
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get => typeof(RS).FullName;
            }

            int precision;
            internal int Precision
            {
                get => precision;
                set => precision = value;
            }
            XmlSchemaCollection schemaCollection;
            internal XmlSchemaCollection SchemaCollection
            {
                get => schemaCollection;
                set => schemaCollection = value;
            }
            bool isNullable;
            internal bool IsNullable
            {
                get => isNullable;
                set => isNullable = value;
            }
            bool isIdentity;
            internal bool IsIdentity
            {
                get => isIdentity;
                set => isIdentity = value;
            }

            internal string CollationName
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get => typeof(RS).FullName;
            }

            string computedExpression;
            internal string ComputedExpression
            {
                get => computedExpression;
                set => computedExpression = value;
            }
            string defaultName;
            internal string DefaultName
            {
                get => defaultName;
                set => defaultName = value;
            }
            string checkName;
            internal string CheckName
            {
                get => checkName;
                set => checkName = value;
            }
            bool? isComputedPersisted;
            internal bool? IsComputedPersisted
            {
                get => isComputedPersisted;
                set => isComputedPersisted = value;
            }

            internal string Expression
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get => typeof(RS).FullName;
            }

            int? seedValue;
            internal int? SeedValue
            {
                get => seedValue;
                set => seedValue = value;
            }
            int? incrementValue;
            internal int? IncrementValue
            {
                get => incrementValue;
                set => incrementValue = value;
            }
            int? scale;
            internal int? Scale
            {
                get => scale;
                set => scale = value;
            }
            string description;
            internal string Description
            {
                get => description;
                set => description = value;
            }

            internal string DefaultBinding
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get => typeof(RS).FullName;
            }

            int position;
            internal int Position
            {
                get => position;
                set => position = value;
            }

            /// <summary>
            /// Always false, and there is no setter.
            /// </summary>
            internal bool IsSparse => false;
        }

        /// <summary>
        /// These lists start empty. DependentTables has no initializer and stays null until
        /// assigned.
        /// </summary>
        internal List<Trigger> TriggerList { get; set; } = new List<Trigger>();
        internal List<DefaultConstraint> DefaultConstraintList { get; set; } = new List<DefaultConstraint>();
        internal List<CheckConstraint> CheckList { get; set; } = new List<CheckConstraint>();
        internal List<UniqueConstraint> UniqueList { get; set; } = new List<UniqueConstraint>();
        /// <summary>
        /// With a private setter, callers can add to these lists but cannot replace them.
        /// </summary>
        internal List<Index> IndexList { get; private set; } = new List<Index>();
        internal List<ForeignKey> ForeignKeyList { get; private set; } = new List<ForeignKey>();
        internal List<ForeignKey> ReferencingKeys { get; private set; } = new List<ForeignKey>();
        internal TableChangeTracking ChangeTrackingInfo { get; set; }
        internal List<Table> DependentTables { get; set; }
        internal string ExplicitName { get; set; }
        /// <summary>
        /// Builds a new list on every call, in this order: primary key, unique, check, default. A
        /// key plus two unique and one default constraint gives four entries with the key first. A
        /// null PrimaryKey still takes the first slot as a null entry.
        /// </summary>
        internal List<ITableConstraint> ConstraintList => new List<ITableConstraint>(new ITableConstraint[] { PrimaryKey }.Concat(UniqueList).Concat(CheckList).Concat(DefaultConstraintList));

        /// <summary>
        /// One instance shared by all tables.
        /// </summary>
        static TableStructureDiffSettings StructureDiffSettings { get; } = new TableStructureDiffSettings();

        public bool PrimaryKeyIsSystemNamed { get; internal set; }
        public PrimaryKeyConstraint PrimaryKey { get; internal set; }
        List<Trigger> triggers;
        List<DefaultConstraint> defaultConstraints;
        List<CheckConstraint> checkConstraints;
        List<UniqueConstraint> uniqueConstraints;
        List<Index> indexes;
        List<ForeignKey> foreignKeys;
        List<ForeignKey> referencingKeys;
        TableChangeTracking changeTracking;
        List<Table> dependentTables;
        string explicitName;
        public string PrimaryKeyName { get; internal set; }
        bool loadFieldProperties;
        string primaryKeyName;
        bool primaryKeyIsSystemNamed;
        PrimaryKeyConstraint primaryKey;
        List<Index> IIndexList.Indexes => IndexList;
        List<Trigger> ITriggerList.Triggers => TriggerList;
        /// <summary>
        /// Always reports SQL Server.
        /// </summary>
        GarmeZo.Updates.AppId GarmeZo.Data.IFkTable.Dbms => AppId.Mssql;
        /// <summary>
        /// Schema-qualified and unquoted, for example "dbo.Orders". A null OwnerSchema yields
        /// ".Orders".
        /// </summary>
        string GarmeZo.Data.IFkTable.Name => OwnerSchema + "." + Name;
        /// <summary>
        /// Always null.
        /// </summary>
        int? GarmeZo.Data.IFkTable.DependencyLevel => null;
        /// <summary>
        /// The table whose IDs this table's IDs follow: the one a foreign key of this table refers
        /// to when the key's columns are exactly this table's primary key columns (a one-to-one
        /// extension of that table). Null when no such key exists.
        /// </summary>
        GarmeZo.Data.IFkTable GarmeZo.Data.IFkTable.IdParent
        {
            get
            {
                var keyFields = ((GarmeZo.Data.IFkTable)this).PrimaryKeyFields;
                if (keyFields == null)
                    return null;
                // The first matching key in ForeignKeyList order wins. Column names match
                // case-insensitively, so a key over "orderid" matches a primary key on OrderId.
                return ForeignKeyList.FirstOrDefault(x => x.ColumnPairs != null
                    && x.ColumnPairs.Count == keyFields.Count
                    && x.ColumnPairs.All(p => keyFields.Contains(p.ParentColumnName, StringComparer.OrdinalIgnoreCase)))
                    ?.ReferencedTable;
            }
        }
        /// <summary>
        /// Each call builds a new list from OwnerTable (the table holding the key) of every
        /// referencing key; a key whose OwnerTable is not an IFkTable adds a null entry.
        /// </summary>
        List<GarmeZo.Data.IFkTable> GarmeZo.Data.IFkTable.ChildTables => ReferencingKeys.Select(x => x.OwnerTable as GarmeZo.Data.IFkTable).ToList();

        List<string> GarmeZo.Data.IFkTable.PrimaryKeyFields
        {
            get
            {
                // A new list of member column names on each call, in the key's member order. Null
                // when there is no primary key.
                if (PrimaryKey != null) return PrimaryKey.MemberColumns.Select(x => x.Name).ToList();

                return null;
            }
        }

        /// <summary>
        /// The loader gives every table its CREATE TABLE script.
        /// </summary>
        public override bool HasText => !string.IsNullOrEmpty(Text);

        public Table()
        {
            // Marks the item as a table, the type under which GetItems files the Tables list.
            ProjectItemType = ProjectItemType.Table;
        }
    }
}
