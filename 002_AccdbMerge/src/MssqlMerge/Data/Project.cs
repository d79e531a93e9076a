/*
 * Holds one side of a comparison, reached as Left or Right through AppState.Instance, as lists of
 * SQL Server schema objects with one list per object kind. GetItems is the single lookup from a
 * ProjectItemType to those lists. Grouped categories fall through to a shared list, and mixed ones
 * concatenate two lists. Projects wraps each list once, driven by the listTypes table.
 * SelectTableColumns reads one table's column metadata from INFORMATION_SCHEMA.COLUMNS over a
 * connection from OpenInfo and stops at the options' record limit. CachedList is the enumerable
 * wrapper used for triggers, views, procedures, functions and DDL triggers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarmeZo.Data;
using GarmeZo.Updates;
using GarmeZo.MergeUtil;
using GarmeZo.Sql;
using GarmeZo.File;
using GarmeZo.Util;
using GarmeZo.LocalCache;
using AccdbMerge.Data;
using static AccdbMerge.Common.Settings;
using AccdbMerge.Common.Utils;
using DiffPatchCommon.Data;
using static GarmeZo.Data.VsqlUtil;

namespace MssqlMerge.Data
{
    public class Project : XProject<ProjectOpenInfo, ProjectItemType, ProjectItemBase>
    {
        List<Schema> schemas;
        List<Table> tables;
        CachedList<Trigger> triggers;
        CachedList<Trigger> viewTriggers;
        List<DefaultConstraint> defaultConstraints;
        List<CheckConstraint> checkConstraints;
        List<ForeignKey> foreignKeys;
        CachedList<View> queries;
        CachedList<TextProjectItem> storedProcedures;
        CachedList<TextProjectItem> functions;
        List<Index> indexes;
        List<Index> viewIndexes;
        List<UniqueConstraint> uniqueConstraints;
        List<UdDataType> udDataTypes;
        List<UdTableType> udTableTypes;
        List<TableChangeTracking> tableChangeTrackings;
        List<Sequence> sequences;
        List<XmlSchemaCollection> xmlSchemaCollections;
        CachedList<DdlTrigger> ddlTriggers;

        /// <summary>
        /// Holds items of one ProjectItemType. Both enumerators walk Items only, so GetItems,
        /// Concat and any LINQ over this list see exactly what Items holds.
        /// </summary>
        public class CachedList<T> : IEnumerable<T>, IEnumerable where T : ProjectItemBase
        {
            ObjectCache<ProjectItemType> cache;
            ProjectItemType itemType;
            /// <summary>
            /// Starts as an empty list, so enumerating a freshly built CachedList yields no items
            /// instead of throwing.
            /// </summary>
            internal List<T> Items { get; set; } = new List<T>();
            List<T> loadedItems;
            long? cacheKey;

            /// <summary>
            /// Records which kind of item the list holds; the properties below pass their own kind,
            /// for example TableTrigger for Triggers and Query for Queries.
            /// </summary>
            public CachedList(ProjectItemType itemType)
            {
                this.itemType = itemType;
            }

            public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

            /// <summary>
            /// The non-generic enumerator forwards to the generic one, so both forms of enumeration
            /// read the same Items list.
            /// </summary>
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
        /// <summary>
        /// Every list property starts empty, so GetItems and Projects can be used before anything
        /// is loaded. A list swapped in through a setter is what later lookups return.
        /// </summary>
        public List<Schema> Schemas { get; set; } = new List<Schema>();
        public List<Table> Tables { get; set; } = new List<Table>();
        public CachedList<Trigger> Triggers { get; set; } = new CachedList<Trigger>(ProjectItemType.TableTrigger);
        public CachedList<Trigger> ViewTriggers { get; set; } = new CachedList<Trigger>(ProjectItemType.ViewTrigger);
        public List<DefaultConstraint> DefaultConstraints { get; set; } = new List<DefaultConstraint>();
        public List<CheckConstraint> CheckConstraints { get; set; } = new List<CheckConstraint>();
        public List<ForeignKey> ForeignKeys { get; set; } = new List<ForeignKey>();
        public CachedList<View> Queries { get; set; } = new CachedList<View>(ProjectItemType.Query);
        public CachedList<TextProjectItem> StoredProcedures { get; set; } = new CachedList<TextProjectItem>(ProjectItemType.StoredProcedure);
        public CachedList<TextProjectItem> Functions { get; set; } = new CachedList<TextProjectItem>(ProjectItemType.Function);
        public List<Index> Indexes { get; set; } = new List<Index>();
        public List<Index> ViewIndexes { get; set; } = new List<Index>();
        public List<UniqueConstraint> UniqueConstraints { get; set; } = new List<UniqueConstraint>();
        public List<UdDataType> UdDataTypes { get; set; } = new List<UdDataType>();
        public List<UdTableType> UdTableTypes { get; set; } = new List<UdTableType>();
        public List<TableChangeTracking> TableChangeTrackings { get; set; } = new List<TableChangeTracking>();
        public List<Sequence> Sequences { get; set; } = new List<Sequence>();
        public List<XmlSchemaCollection> XmlSchemaCollections { get; set; } = new List<XmlSchemaCollection>();
        public CachedList<DdlTrigger> DdlTriggers { get; set; } = new CachedList<DdlTrigger>(ProjectItemType.DdlTrigger);

        /// <summary>
        /// Left and Right are the two projects being compared, both held by AppState.Instance.
        /// </summary>
        public static Project Left => AppState.Instance.Left;
        public static Project Right => AppState.Instance.Right;

        /// <summary>
        /// Lists nineteen single item types, each of which GetItems resolves to a different list.
        /// Projects therefore covers every list exactly once and never yields a concatenated group.
        /// For example, Procedure stands for StoredProcedures and View stands for Queries.
        /// </summary>
        static readonly ProjectItemType[] listTypes = new[]
        {
            ProjectItemType.Schema, ProjectItemType.Table, ProjectItemType.TableTrigger, ProjectItemType.ViewTrigger,
            ProjectItemType.DefaultConstraint, ProjectItemType.CheckConstraint, ProjectItemType.ForeignKey,
            ProjectItemType.View, ProjectItemType.Procedure, ProjectItemType.Function, ProjectItemType.Index,
            ProjectItemType.ViewIndex, ProjectItemType.UniqueConstraint, ProjectItemType.UdDataType,
            ProjectItemType.UdTableType, ProjectItemType.TableChangeTracking, ProjectItemType.Sequence,
            ProjectItemType.XmlSchemaCollection, ProjectItemType.DdlTrigger,
        };

        /// <summary>
        /// Lazily evaluated. Each enumeration calls GetItems again and builds new wrappers, so a
        /// list replaced through its setter is picked up on the next pass.
        /// </summary>
        public IEnumerable<ProjectTableBase<ProjectItemBase>> Projects =>
            listTypes.Select(x => new ProjectTableBase<ProjectItemBase>(GetItems(x)));

        /// <summary>
        /// A category gives every list it spans.
        /// </summary>
        internal override IEnumerable<ProjectItemBase> GetItems(ProjectItemType itemType)
        {
            // Several category types share one list. Tables, TablesStructure and TableData all
            // return the same Tables instance, so an edit through one is seen through the others.
            switch (itemType)
            {
                case ProjectItemType.Schema:
                    return Schemas;
                case ProjectItemType.Table:
                case ProjectItemType.Tables:
                case ProjectItemType.TablesStructure:
                case ProjectItemType.TablesStructText:
                case ProjectItemType.TableData:
                    return Tables;
                case ProjectItemType.View:
                case ProjectItemType.Query:
                case ProjectItemType.Views:
                case ProjectItemType.ViewSql:
                case ProjectItemType.ViewsDbo:
                case ProjectItemType.ViewsDefn:
                    return Queries;
                case ProjectItemType.Procedure:
                case ProjectItemType.StoredProcedure:
                case ProjectItemType.StoredProcsDbo:
                case ProjectItemType.StoredProcsSql:
                case ProjectItemType.StoredProcsDefn:
                case ProjectItemType.StoredProcText:
                    return StoredProcedures;
                case ProjectItemType.Function:
                    return Functions;
                case ProjectItemType.ProceduresAndFunctions:
                    // Gives procedures first, then functions. Concat is lazy, so items added to
                    // either list after this call still appear when the result is enumerated.
                    return StoredProcedures.Concat<ProjectItemBase>(Functions);
                case ProjectItemType.TableTrigger:
                    return Triggers;
                case ProjectItemType.ViewTrigger:
                    return ViewTriggers;
                case ProjectItemType.Triggers:
                    // Gives table triggers first, then view triggers, again as a lazy
                    // concatenation of the two cached lists.
                    return Triggers.Concat(ViewTriggers);
                case ProjectItemType.DdlTrigger:
                    return DdlTriggers;
                case ProjectItemType.Index:
                    return Indexes;
                case ProjectItemType.ViewIndex:
                    return ViewIndexes;
                case ProjectItemType.Indexes:
                    // Indexes on tables come before indexes on views.
                    return Indexes.Concat(ViewIndexes);
                case ProjectItemType.UniqueConstraint:
                // The Keys category returns only the UniqueConstraints list.
                case ProjectItemType.Keys:
                    return UniqueConstraints;
                case ProjectItemType.CheckConstraint:
                    return CheckConstraints;
                case ProjectItemType.DefaultConstraint:
                case ProjectItemType.Defaults:
                    return DefaultConstraints;
                case ProjectItemType.ForeignKey:
                case ProjectItemType.ForeignKeys:
                    return ForeignKeys;
                case ProjectItemType.UdDataType:
                    return UdDataTypes;
                case ProjectItemType.UdTableType:
                    return UdTableTypes;
                case ProjectItemType.TableChangeTracking:
                    return TableChangeTrackings;
                case ProjectItemType.Sequence:
                    return Sequences;
                case ProjectItemType.XmlSchemaCollection:
                    return XmlSchemaCollections;
                // Any type not listed, including categories with no list here, yields an empty
                // sequence rather than null. Callers can therefore enumerate the result without a
                // null check.
                default:
                    return Enumerable.Empty<ProjectItemBase>();
            }
        }

        /// <summary>
        /// A row per column; at most options.RecordLimit rows (no limit when 0 or less). On an
        /// error, null unless throwOnErrors.
        /// </summary>
        internal System.Data.DataTable SelectTableColumns(MssqlOptions options, string schemaName, string tableName,
            bool throwOnErrors, System.Action<int> postPopulate)
        {
            // Schema and table name are bound as parameters. Ordering by ORDINAL_POSITION makes
            // the rows follow the table's column order.
            const string sql =
                "SELECT c.[COLUMN_NAME], c.[ORDINAL_POSITION], c.[DATA_TYPE], c.[CHARACTER_MAXIMUM_LENGTH], " +
                "c.[NUMERIC_PRECISION], c.[NUMERIC_SCALE], c.[IS_NULLABLE], c.[COLUMN_DEFAULT] " +
                "FROM [INFORMATION_SCHEMA].[COLUMNS] c " +
                "WHERE c.[TABLE_SCHEMA] = @schemaName AND c.[TABLE_NAME] = @tableName " +
                "ORDER BY c.[ORDINAL_POSITION]";
            try
            {
                // Asks for an unopened connection that still names the database. The connection
                // string can then be changed before Open, which SqlConnection allows only while
                // closed.
                using (var connection = OpenInfo.OpenConnection(false, true))
                {
                    // The application name is applied only when one is given and the connection is
                    // a SqlConnection. Other connection types are opened unchanged.
                    if (!string.IsNullOrEmpty(options?.ApplicationName)
                        && connection is System.Data.SqlClient.SqlConnection sqlConnection)
                        sqlConnection.ConnectionString = new System.Data.SqlClient.SqlConnectionStringBuilder(
                            sqlConnection.ConnectionString) { ApplicationName = options.ApplicationName }.ConnectionString;
                    // Because this Open is called directly rather than inside OpenConnection, a
                    // failure here surfaces as a plain SqlException, not as
                    // SqlExceptionWithOpenInfo.
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        DataTableRecordSet.AddParameters(command,
                            new Dictionary<string, object> { ["@schemaName"] = schemaName, ["@tableName"] = tableName });
                        // The DataTable is named after the requested table. Its columns take their
                        // names and CLR types from the reader's result schema, so the table keeps
                        // its shape even when no rows come back.
                        var table = new System.Data.DataTable(tableName);
                        var rowCount = 0;
                        // With null options the limit is 0, which means no limit.
                        var limit = options?.RecordLimit ?? 0;
                        using (var reader = command.ExecuteReader())
                        {
                            for (var i = 0; i < reader.FieldCount; i++)
                                table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                            // The limit is checked before Read, so no row past the limit is
                            // fetched. For example, with limit 2 rows one and two are added, then
                            // rowCount is 2 and the loop ends without a third Read.
                            while ((limit <= 0 || rowCount < limit) && reader.Read())
                            {
                                // A fresh array per row keeps each row's values apart.
                                var values = new object[reader.FieldCount];
                                reader.GetValues(values);
                                table.Rows.Add(values);
                                rowCount++;
                            }
                        }
                        // Reports the number of rows kept, which is at most the limit. It runs
                        // only on success, before the table is returned.
                        postPopulate?.Invoke(rowCount);
                        return table;
                    }
                }
            }
            catch (System.Exception) when (!throwOnErrors)
            {
                return null;
            }
        }

        public static string GetProjectItemDisplayName(ProjectItemType itemType) =>
            ProjectItemLabels.ProjectItemLabelMap[itemType];

        /// <summary>
        /// Returns false for every item type.
        /// </summary>
        public static bool AllowsFilter(ProjectItemType itemType) => default;
    }
}
