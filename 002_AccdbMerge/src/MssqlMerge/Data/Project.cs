using System.Collections;
using System.Collections.Generic;
using GarmeZo.Data;
using GarmeZo.Updates;
using GarmeZo.MergeUtil;
using GarmeZo.Sql;
using GarmeZo.File;
using GarmeZo.Util;
using GarmeZo.LocalCache;
using AccdbMerge.Data;
using AccdbMerge.Common.Settings;
using AccdbMerge.Common.Utils;
using DiffPatchCommon.Data;
using static GarmeZo.Data.VsqlUtil;

namespace MssqlMerge.Data
{
    /// <summary>
    /// Holds every object kind loaded from one database, with one list for each kind.
    /// </summary>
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
        /// Enumerates Items only; loadedItems and the cache are not part of enumeration.
        /// </summary>
        public class CachedList<T> : IEnumerable<T>, IEnumerable where T : ProjectItemBase
        {
            ObjectCache<ProjectItemType> cache;
            ProjectItemType itemType;
            /// <summary>
            /// Starts empty, so a list with nothing loaded enumerates to no items and never to
            /// null.
            /// </summary>
            internal List<T> Items { get; set; } = new List<T>();
            List<T> loadedItems;
            long? cacheKey;

            /// <summary>
            /// The item type is fixed here and tells which object kind the list holds.
            /// </summary>
            public CachedList(ProjectItemType itemType)
            {
                this.itemType = itemType;
            }

            public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
        public List<Schema> Schemas { get; set; } = new List<Schema>();
        public List<Table> Tables { get; set; } = new List<Table>();
        /// <summary>
        /// Table triggers and view triggers share the Trigger type, so only the ProjectItemType
        /// passed here tells the two lists apart.
        /// </summary>
        public CachedList<Trigger> Triggers { get; set; } = new CachedList<Trigger>(ProjectItemType.TableTrigger);
        public CachedList<Trigger> ViewTriggers { get; set; } = new CachedList<Trigger>(ProjectItemType.ViewTrigger);
        public List<DefaultConstraint> DefaultConstraints { get; set; } = new List<DefaultConstraint>();
        public List<CheckConstraint> CheckConstraints { get; set; } = new List<CheckConstraint>();
        public List<ForeignKey> ForeignKeys { get; set; } = new List<ForeignKey>();
        public CachedList<View> Queries { get; set; } = new CachedList<View>(ProjectItemType.Query);
        public CachedList<TextProjectItem> StoredProcedures { get; set; } = new CachedList<TextProjectItem>(ProjectItemType.StoredProcedure);
        public CachedList<TextProjectItem> Functions { get; set; } = new CachedList<TextProjectItem>(ProjectItemType.Function);
        /// <summary>
        /// Indexes and ViewIndexes hold the same Index type in separate lists, split by the owner
        /// kind.
        /// </summary>
        public List<Index> Indexes { get; set; } = new List<Index>();
        public List<Index> ViewIndexes { get; set; } = new List<Index>();
        public List<UniqueConstraint> UniqueConstraints { get; set; } = new List<UniqueConstraint>();
        public List<UdDataType> UdDataTypes { get; set; } = new List<UdDataType>();
        public List<UdTableType> UdTableTypes { get; set; } = new List<UdTableType>();
        public List<TableChangeTracking> TableChangeTrackings { get; set; } = new List<TableChangeTracking>();
        public List<Sequence> Sequences { get; set; } = new List<Sequence>();
        public List<XmlSchemaCollection> XmlSchemaCollections { get; set; } = new List<XmlSchemaCollection>();
        public CachedList<DdlTrigger> DdlTriggers { get; set; } = new CachedList<DdlTrigger>(ProjectItemType.DdlTrigger);
    }
}
