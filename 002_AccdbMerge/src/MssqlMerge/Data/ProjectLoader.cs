/*
 * Reads a SQL Server database's objects from the sys catalog views into a Project. Load replaces
 * the project's lists, then queries each kind of object in a fixed order: schemas, XML schema
 * collections and alias types first; then tables, views, procedures and functions; then columns,
 * indexes, checks, defaults, foreign keys, triggers, sequences and change tracking. A LoadState
 * shared by all steps maps catalog ids to the items already built. Later rows attach to their
 * owner through it, and rows whose owner was not loaded are skipped. Table scripts are built last,
 * and categories the open info leaves out are emptied at the end.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;

namespace MssqlMerge.Data
{
    /// <summary>
    /// Fills a Project from the catalog views (sys.*), by plain joins with values as @ parameters.
    /// </summary>
    internal static class ProjectLoader
    {
        /// <summary>
        /// The sys.objects type codes the object query selects. Any selected code other than table,
        /// view or procedure is loaded as a function.
        /// </summary>
        const string TableCode = "U", ViewCode = "V", ProcedureCode = "P", ScalarFunctionCode = "FN",
            InlineFunctionCode = "IF", TableFunctionCode = "TF";

        /// <summary>
        /// Holds what one Load call builds. The id maps let a later query find the table, view,
        /// table type, alias type or XML collection a row belongs to. ColumnNames turns an (object
        /// id, column id) pair into a column name for index, constraint and foreign key rows.
        /// PrimaryKeyClauses holds the line that ends each table's script.
        /// </summary>
        sealed class LoadState
        {
            internal Project Project;
            internal DbConnection Connection;
            /// <summary>
            /// Only tables that passed the name filter are added, so anything read later for a
            /// filtered-out table finds no owner and is skipped.
            /// </summary>
            internal Dictionary<int, Table> Tables = new Dictionary<int, Table>();
            internal Dictionary<int, View> Views = new Dictionary<int, View>();
            /// <summary>
            /// Keyed by the object id of the type's table, which is the id its columns and indexes
            /// carry in the catalog, and not by the type id.
            /// </summary>
            internal Dictionary<int, UdTableType> TableTypes = new Dictionary<int, UdTableType>();
            internal Dictionary<int, UdDataType> UserTypes = new Dictionary<int, UdDataType>();
            internal Dictionary<int, XmlSchemaCollection> XmlCollections = new Dictionary<int, XmlSchemaCollection>();
            /// <summary>
            /// Filled for every column in the database, whether or not its object was loaded, so a
            /// foreign key can still name the columns of a referenced table that was filtered out.
            /// </summary>
            internal Dictionary<(int, int), string> ColumnNames = new Dictionary<(int, int), string>();
            internal Dictionary<Table, string> PrimaryKeyClauses = new Dictionary<Table, string>();
        }

        internal static void Load(Project project)
        {
            // The connection is opened here and disposed once loading ends, also when a query
            // throws.
            using (var connection = project.OpenInfo.OpenConnection())
                Load(project, connection);
        }

        /// <summary>
        /// The lists are replaced, so loading again reloads.
        /// </summary>
        internal static void Load(Project project, DbConnection connection)
        {
            var state = new LoadState { Project = project, Connection = connection };
            // Unload also serves to start from scratch: it gives each category fresh empty lists,
            // which the loaders below fill.
            foreach (var category in Categories)
                Unload(project, category);
            project.Schemas = new List<Schema>();
            project.CheckConstraints = new List<CheckConstraint>();
            project.UdDataTypes = new List<UdDataType>();
            project.UdTableTypes = new List<UdTableType>();
            project.TableChangeTrackings = new List<TableChangeTracking>();
            project.Sequences = new List<Sequence>();
            project.XmlSchemaCollections = new List<XmlSchemaCollection>();
            project.DdlTriggers.Items = new List<DdlTrigger>();

            // The order matters. XML collections and alias types must be in the maps before
            // LoadColumns looks them up, and objects must come before their columns. Columns must
            // come before indexes, constraints and foreign keys, which name columns through
            // ColumnNames. Triggers come after objects.
            LoadSchemas(state);
            LoadXmlSchemaCollections(state);
            LoadUserTypes(state);
            LoadObjects(state);
            LoadColumns(state);
            LoadIndexes(state);
            LoadCheckConstraints(state);
            LoadDefaultConstraints(state);
            LoadForeignKeys(state);
            LoadTriggers(state);
            LoadDdlTriggers(state);
            LoadSequences(state);
            LoadChangeTracking(state);
            // Scripts come after the column, default and index loaders, because each table's text
            // holds its columns, its defaults and the primary key clause from LoadIndexes.
            foreach (var table in project.Tables)
                table.Text = ScriptTable(state, table);
            // A category left out of ObjectsToLoad is still read in full, so table scripts keep
            // their primary keys and defaults; only the project's lists for it are emptied here.
            // With no ObjectsToLoad, everything stays.
            if (project.OpenInfo?.ObjectsToLoad != null)
                foreach (var category in Categories)
                    if (!project.OpenInfo.ObjectsToLoad.Contains(category))
                        Unload(project, category);
        }

        /// <summary>
        /// The categories the open info's ObjectsToLoad can leave out.
        /// </summary>
        static readonly ProjectItemType[] Categories = { ProjectItemType.Tables, ProjectItemType.Views,
            ProjectItemType.ProceduresAndFunctions, ProjectItemType.Triggers,
            ProjectItemType.Indexes, ProjectItemType.Keys, ProjectItemType.ForeignKeys, ProjectItemType.Defaults };

        /// <summary>
        /// Gives one category's project lists new empty lists. Items already attached to a table or
        /// view stay there, and any type outside the switch changes nothing.
        /// </summary>
        static void Unload(Project project, ProjectItemType category)
        {
            switch (category)
            {
                case ProjectItemType.Tables:
                    project.Tables = new List<Table>();
                    break;
                case ProjectItemType.Views:
                    // Views are kept in the project's Queries list.
                    project.Queries.Items = new List<View>();
                    break;
                case ProjectItemType.ProceduresAndFunctions:
                    project.StoredProcedures.Items = new List<TextProjectItem>();
                    project.Functions.Items = new List<TextProjectItem>();
                    break;
                case ProjectItemType.Triggers:
                    project.Triggers.Items = new List<Trigger>();
                    project.ViewTriggers.Items = new List<Trigger>();
                    break;
                case ProjectItemType.Indexes:
                    project.Indexes = new List<Index>();
                    project.ViewIndexes = new List<Index>();
                    break;
                case ProjectItemType.Keys:
                    project.UniqueConstraints = new List<UniqueConstraint>();
                    break;
                case ProjectItemType.ForeignKeys:
                    project.ForeignKeys = new List<ForeignKey>();
                    break;
                case ProjectItemType.Defaults:
                    project.DefaultConstraints = new List<DefaultConstraint>();
                    break;
            }
        }

        /// <summary>
        /// Two tables differ where their CREATE TABLE scripts do.
        /// </summary>
        static string ScriptTable(LoadState state, Table table)
        {
            var lines = new List<string>();
            foreach (var column in table.Columns)
            {
                var line = "    " + ProjectItemBase.QuoteName(column.Name);
                // A computed column shows only its expression and PERSISTED, with no type,
                // nullability or default.
                if (column.ComputedExpression != null)
                    line += " AS " + column.ComputedExpression + (column.IsComputedPersisted == true ? " PERSISTED" : "");
                else
                {
                    line += " " + column.SqlType;
                    // A seed of 1 and an increment of 1 give IDENTITY(1, 1).
                    if (column.IsIdentity)
                        line += " IDENTITY(" + column.SeedValue + ", " + column.IncrementValue + ")";
                    line += column.IsNullable ? " NULL" : " NOT NULL";
                    // The default is matched by exact, case-sensitive column name, and the first
                    // match is used.
                    var columnDefault = table.DefaultConstraintList.FirstOrDefault(x => x.ColumnName == column.Name);
                    // As in the default's own text, a system-named default drops its CONSTRAINT
                    // name here. Two databases whose servers picked different names therefore
                    // script the column alike.
                    if (columnDefault != null)
                        line += (columnDefault.IsSystemNamed ? "" : " CONSTRAINT "
                            + ProjectItemBase.QuoteName(columnDefault.Name)) + " DEFAULT " + columnDefault.Expression;
                }
                lines.Add(line);
            }
            // The primary key clause that LoadIndexes stored goes after the columns as the last
            // line.
            if (state.PrimaryKeyClauses.TryGetValue(table, out var primaryKey))
                lines.Add("    " + primaryKey);
            // Each part sits on its own line: first CREATE TABLE, the bracket name and " (", then
            // each indented column and the key joined by a comma and a newline, then ")".
            return "CREATE TABLE " + table.BracketName + " (" + Environment.NewLine
                + string.Join("," + Environment.NewLine, lines) + Environment.NewLine + ")";
        }

        static void LoadSchemas(LoadState state)
        {
            // Schemas with an id of 16384 or more are left out, as are sys, INFORMATION_SCHEMA and
            // guest. A schema without a matching principal gets an empty owner through COALESCE.
            const string sql =
                "SELECT s.[schema_id], s.[name], COALESCE(p.[name], '') AS [owner_name] " +
                "FROM [sys].[schemas] s LEFT JOIN [sys].[database_principals] p ON p.[principal_id] = s.[principal_id] " +
                "WHERE s.[schema_id] < @roleSchemaStart AND s.[name] <> @sys AND s.[name] <> @informationSchema " +
                "AND s.[name] <> @guest " +
                "ORDER BY s.[name]";
            Read(state.Connection, sql, r => state.Project.Schemas.Add(new Schema
            {
                ObjectId = Int(r, "schema_id"),
                Name = Str(r, "name"),
                Owner = Str(r, "owner_name"),
            }), ("@roleSchemaStart", 16384), ("@sys", "sys"), ("@informationSchema", "INFORMATION_SCHEMA"), ("@guest", "guest"));
        }

        static void LoadXmlSchemaCollections(LoadState state)
        {
            // Collections in the sys schema are skipped. The others are keyed by id so that
            // LoadColumns can attach each typed XML column's collection.
            const string sql =
                "SELECT x.[xml_collection_id], x.[name], s.[name] AS [schema_name] " +
                "FROM [sys].[xml_schema_collections] x JOIN [sys].[schemas] s ON s.[schema_id] = x.[schema_id] " +
                "WHERE s.[name] <> @sys ORDER BY s.[name], x.[name]";
            Read(state.Connection, sql, r =>
            {
                var item = new XmlSchemaCollection { ObjectId = Int(r, "xml_collection_id"), Name = Str(r, "name"),
                    OwnerSchema = Str(r, "schema_name") };
                state.XmlCollections[item.ObjectId] = item;
                state.Project.XmlSchemaCollections.Add(item);
            }, ("@sys", "sys"));
        }

        static void LoadUserTypes(LoadState state)
        {
            // Reads every user-defined type. Here b is the system type an alias derives from, and
            // a type's table object id comes through COALESCE as 0 where there is none.
            const string sql =
                "SELECT t.[user_type_id], t.[name], s.[name] AS [schema_name], b.[name] AS [base_type], t.[max_length], " +
                "t.[precision], t.[scale], t.[is_nullable], t.[is_table_type], " +
                "COALESCE(tt.[type_table_object_id], 0) AS [type_table_object_id] " +
                "FROM [sys].[types] t JOIN [sys].[schemas] s ON s.[schema_id] = t.[schema_id] " +
                "LEFT JOIN [sys].[types] b ON b.[user_type_id] = t.[system_type_id] " +
                "LEFT JOIN [sys].[table_types] tt ON tt.[user_type_id] = t.[user_type_id] " +
                "WHERE t.[is_user_defined] = @userDefined ORDER BY s.[name], t.[name]";
            Read(state.Connection, sql, r =>
            {
                // A table type gets only its names here. LoadColumns adds its columns, and
                // LoadIndexes adds its primary key and unique constraints.
                if (Bool(r, "is_table_type"))
                {
                    var tableType = new UdTableType
                    {
                        ObjectId = Int(r, "user_type_id"),
                        Name = Str(r, "name"),
                        OwnerSchema = Str(r, "schema_name"),
                        OwnerProject = state.Project,
                        OpenInfo = state.Project.OpenInfo,
                        Columns = new List<Table.TableColumn>(),
                        Constraints = new List<UdTableType.TableTypeConstraint>(),
                    };
                    state.TableTypes[Int(r, "type_table_object_id")] = tableType;
                    state.Project.UdTableTypes.Add(tableType);
                    return;
                }
                var baseType = Str(r, "base_type");
                var maxLength = Int(r, "max_length");
                // Length, precision and scale are set only where the base type takes them. For
                // example, an nvarchar alias with max_length 100 bytes gets Length 50.
                var item = new UdDataType
                {
                    ObjectId = Int(r, "user_type_id"),
                    Name = Str(r, "name"),
                    OwnerSchema = Str(r, "schema_name"),
                    BaseType = ParseDataType(baseType),
                    IsNullable = Bool(r, "is_nullable"),
                    Length = HasLength(baseType) ? CharLength(baseType, maxLength) : (int?)null,
                    Precision = HasPrecision(baseType) ? Int(r, "precision") : (int?)null,
                    Scale = HasPrecision(baseType) ? Int(r, "scale") : (int?)null,
                };
                // An alias of decimal with precision 10 and scale 2, not nullable, gives CREATE
                // TYPE, its bracket name and " FROM decimal(10, 2) NOT NULL".
                item.Text = "CREATE TYPE " + item.BracketName + " FROM "
                    + FormatSqlType(baseType, CharLength(baseType, maxLength), Int(r, "precision"), Int(r, "scale"))
                    + (item.IsNullable ? " NULL" : " NOT NULL");
                // Keyed by user_type_id, the id that a column or sequence of this type names.
                state.UserTypes[item.ObjectId] = item;
                state.Project.UdDataTypes.Add(item);
            }, ("@userDefined", true));
        }

        static void LoadObjects(LoadState state)
        {
            // Reads every user object of the six codes together with its module text, which is
            // null for a table through the left join. Objects shipped with the server are left
            // out.
            const string sql =
                "SELECT o.[object_id], o.[name], s.[name] AS [schema_name], o.[type], " +
                "o.[create_date], o.[modify_date], m.[definition] " +
                "FROM [sys].[objects] o JOIN [sys].[schemas] s ON s.[schema_id] = o.[schema_id] " +
                "LEFT JOIN [sys].[sql_modules] m ON m.[object_id] = o.[object_id] " +
                "WHERE o.[is_ms_shipped] = @shipped " +
                "AND o.[type] IN (@table, @view, @procedure, @scalarFunction, @inlineFunction, @tableFunction) " +
                "ORDER BY s.[name], o.[name]";
            var project = state.Project;
            Read(state.Connection, sql, r =>
            {
                ProjectItemBase item;
                // sys.objects.type is char(2), so a one-letter code comes back padded, as "U ",
                // and must be trimmed before it matches the constants.
                var type = Str(r, "type").Trim();
                // Tables and views have their own filters, and every other code falls under
                // ProceduresAndFunctions. A name that fails is dropped before it enters any map,
                // so its columns, indexes, constraints and triggers are dropped with it.
                if (!PassesFilter(state, type == TableCode ? ProjectItemType.Tables
                    : type == ViewCode ? ProjectItemType.Views : ProjectItemType.ProceduresAndFunctions,
                    Str(r, "name")))
                    return;
                var definition = NullableStr(r, "definition");
                switch (type)
                {
                    case TableCode:
                        // A table gets no text here; Load sets it from ScriptTable after all parts
                        // are read.
                        var table = new Table { OwnerProject = project, Columns = new List<Table.TableColumn>() };
                        state.Tables[Int(r, "object_id")] = table;
                        project.Tables.Add(table);
                        item = table;
                        break;
                    case ViewCode:
                        var view = new View { Text = definition };
                        state.Views[Int(r, "object_id")] = view;
                        project.Queries.Items.Add(view);
                        item = view;
                        break;
                    case ProcedureCode:
                        item = new TextProjectItem(ProjectItemType.Procedure) { Text = definition };
                        project.StoredProcedures.Items.Add((TextProjectItem)item);
                        break;
                    // FN, IF and TF, the only other codes the query admits, all become functions.
                    default:
                        item = new TextProjectItem(ProjectItemType.Function) { Text = definition };
                        project.Functions.Items.Add((TextProjectItem)item);
                        break;
                }
                // The fields every kind shares are set once, after the switch.
                item.ObjectId = Int(r, "object_id");
                item.Name = Str(r, "name");
                item.OwnerSchema = Str(r, "schema_name");
                item.DateCreated = Date(r, "create_date");
                item.DateModified = Date(r, "modify_date");
            }, ("@shipped", false), ("@table", TableCode), ("@view", ViewCode), ("@procedure", ProcedureCode),
                ("@scalarFunction", ScalarFunctionCode), ("@inlineFunction", InlineFunctionCode),
                ("@tableFunction", TableFunctionCode));
        }

        static void LoadColumns(LoadState state)
        {
            // Reads every column in the database in object and column id order, so each table's
            // columns arrive in their catalog order.
            const string sql =
                "SELECT c.[object_id], c.[column_id], c.[name], t.[name] AS [type_name], t.[is_user_defined], " +
                "t.[user_type_id], " +
                "b.[name] AS [base_type], c.[max_length], c.[precision], c.[scale], c.[is_nullable], " +
                "c.[is_identity], c.[is_computed], " +
                "c.[xml_collection_id], cc.[definition] AS [computed_definition], cc.[is_persisted], " +
                "ic.[seed_value], ic.[increment_value], " +
                "d.[name] AS [default_name] " +
                "FROM [sys].[columns] c JOIN [sys].[types] t ON t.[user_type_id] = c.[user_type_id] " +
                "LEFT JOIN [sys].[types] b ON b.[user_type_id] = t.[system_type_id] " +
                "LEFT JOIN [sys].[computed_columns] cc ON cc.[object_id] = c.[object_id] AND cc.[column_id] = c.[column_id] " +
                "LEFT JOIN [sys].[identity_columns] ic ON ic.[object_id] = c.[object_id] AND ic.[column_id] = c.[column_id] " +
                "LEFT JOIN [sys].[default_constraints] d ON d.[object_id] = c.[default_object_id] " +
                "ORDER BY c.[object_id], c.[column_id]";
            Read(state.Connection, sql, r =>
            {
                var objectId = Int(r, "object_id");
                var columnId = Int(r, "column_id");
                var name = Str(r, "name");
                var isUserType = Bool(r, "is_user_defined");
                // For a column of an alias type, typeName is the alias's system base type, so type
                // formatting and DataType follow the base.
                var typeName = isUserType ? Str(r, "base_type") : Str(r, "type_name");
                state.ColumnNames[(objectId, columnId)] = name;
                // A view column keeps only its name and DataType.
                if (state.Views.TryGetValue(objectId, out var view))
                {
                    view.Columns.Add(new View.ViewColumn { Name = name, Type = ParseDataType(typeName) });
                    return;
                }
                // Columns of any other object, such as a filtered-out table, are skipped once
                // their name is recorded.
                List<Table.TableColumn> columns;
                if (state.Tables.TryGetValue(objectId, out var table))
                    columns = table.Columns;
                else if (state.TableTypes.TryGetValue(objectId, out var tableType))
                    columns = tableType.Columns;
                else
                    return;
                var maxLength = Int(r, "max_length");
                // Ordinal counts the columns added so far, starting from 0, while Position keeps
                // the catalog column_id. An nvarchar column with max_length 100 gets SqlType
                // "nvarchar(50)", and a column of an alias type shows the alias name instead.
                var column = new Table.TableColumn
                {
                    Ordinal = columns.Count,
                    Position = columnId,
                    Name = name,
                    SqlType = isUserType ? Str(r, "type_name")
                        : FormatSqlType(typeName, CharLength(typeName, maxLength), Int(r, "precision"),
                        Int(r, "scale")),
                    TypeInfo = ParseDataType(typeName),
                    Length = CharLength(typeName, maxLength),
                    Precision = Int(r, "precision"),
                    Scale = Int(r, "scale"),
                    IsNullable = Bool(r, "is_nullable"),
                    IsIdentity = Bool(r, "is_identity"),
                    DefaultName = NullableStr(r, "default_name"),
                };
                // Links the column to its alias type when LoadUserTypes read one with that id.
                if (isUserType && state.UserTypes.TryGetValue(Int(r, "user_type_id"), out var userType))
                    column.UserType = userType;
                // A typed XML column gets the collection that LoadXmlSchemaCollections read; any
                // other column finds none.
                if (state.XmlCollections.TryGetValue(Int(r, "xml_collection_id"), out var collection))
                    column.SchemaCollection = collection;
                if (Bool(r, "is_computed"))
                {
                    column.ComputedExpression = NullableStr(r, "computed_definition");
                    column.IsComputedPersisted = Bool(r, "is_persisted");
                }
                // Seed and increment come from the sys.identity_columns join and are read only for
                // identity columns.
                if (column.IsIdentity)
                {
                    column.SeedValue = NullableInt(r, "seed_value");
                    column.IncrementValue = NullableInt(r, "increment_value");
                }
                columns.Add(column);
            });
        }

        static void LoadIndexes(LoadState state)
        {
            // First pass: reads the columns of every index, grouped by (object id, index id) into
            // key columns and included columns, with each group in key order.
            const string columnSql =
                "SELECT ic.[object_id], ic.[index_id], ic.[column_id], ic.[is_descending_key], ic.[is_included_column] " +
                "FROM [sys].[index_columns] ic ORDER BY ic.[object_id], ic.[index_id], ic.[key_ordinal], ic.[index_column_id]";
            var keyColumns = new Dictionary<(int, int), List<KeyColumn>>();
            var includedColumns = new Dictionary<(int, int), List<Index.IndexIncludedColumn>>();
            Read(state.Connection, columnSql, r =>
            {
                var key = (Int(r, "object_id"), Int(r, "index_id"));
                // A column id missing from ColumnNames leaves the name null.
                state.ColumnNames.TryGetValue((key.Item1, Int(r, "column_id")), out var name);
                if (Bool(r, "is_included_column"))
                {
                    if (!includedColumns.TryGetValue(key, out var included))
                        includedColumns[key] = included = new List<Index.IndexIncludedColumn>();
                    included.Add(new Index.IndexIncludedColumn { Name = name, Alias = name });
                    return;
                }
                if (!keyColumns.TryGetValue(key, out var list))
                    keyColumns[key] = list = new List<KeyColumn>();
                var descending = Bool(r, "is_descending_key");
                list.Add(new KeyColumn { ColumnName = name, IsDescending = descending,
                    SortDirection = descending ? "DESC" : "ASC" });
            });

            // Second pass: reads every index with a type above the @heap value 0, joined to its
            // key constraint for is_system_named. That column reads 0 where there is no
            // constraint.
            const string sql =
                "SELECT i.[object_id], i.[index_id], i.[name], i.[type], i.[is_unique], i.[is_primary_key], " +
                "i.[is_unique_constraint], " +
                "i.[has_filter], i.[filter_definition], COALESCE(k.[is_system_named], 0) AS [is_system_named] " +
                "FROM [sys].[indexes] i LEFT JOIN [sys].[key_constraints] k ON k.[parent_object_id] = i.[object_id] " +
                "AND k.[unique_index_id] = i.[index_id] " +
                "WHERE i.[type] > @heap ORDER BY i.[object_id], i.[index_id]";
            Read(state.Connection, sql, r =>
            {
                var objectId = Int(r, "object_id");
                var key = (objectId, Int(r, "index_id"));
                var kind = (IndexKind)Int(r, "type");
                // The index type number is cast to IndexKind, and both IndexKind.Clustered and
                // IndexKind.ColumnstoreClustered count as clustered.
                var clustered = kind == IndexKind.Clustered || kind == IndexKind.ColumnstoreClustered;
                keyColumns.TryGetValue(key, out var columns);
                // An index with no key columns gets an empty list.
                columns = columns ?? new List<KeyColumn>();
                var isPrimaryKey = Bool(r, "is_primary_key");
                var isUniqueConstraint = Bool(r, "is_unique_constraint");
                // For a table type, only primary key and unique constraints are kept, and its
                // other indexes are skipped.
                if (state.TableTypes.TryGetValue(objectId, out var tableType))
                {
                    if (isPrimaryKey || isUniqueConstraint)
                        tableType.Constraints.Add(new UdTableType.TableTypeConstraint
                        {
                            Ordinal = tableType.Constraints.Count,
                            Kind = isPrimaryKey ? UdTableType.ConstraintKind.PrimaryKey : UdTableType.ConstraintKind.Unique,
                            Options = kind,
                            Columns = columns,
                        });
                    return;
                }
                state.Tables.TryGetValue(objectId, out var table);
                state.Views.TryGetValue(objectId, out var view);
                // An index whose object is neither a loaded table nor a loaded view is skipped.
                var owner = (ProjectItemBase)table ?? view;
                if (owner == null)
                    return;
                var name = Str(r, "name");
                // A clustered index on Id ascending and Name descending gives "CLUSTERED (", then
                // the quoted Id with ASC and the quoted Name with DESC joined by ", ", then ")".
                var keyText = (clustered ? "CLUSTERED" : "NONCLUSTERED") + " (" + string.Join(", ",
                    columns.Select(x => ProjectItemBase.QuoteName(x.ColumnName) + " " + x.SortDirection)) + ")";
                if (table != null && isPrimaryKey)
                {
                    var clause = "CONSTRAINT " + ProjectItemBase.QuoteName(name) + " PRIMARY KEY " + keyText;
                    // A name the server generated differs in every database: the compared script leaves it out.
                    state.PrimaryKeyClauses[table] = Bool(r, "is_system_named") ? "PRIMARY KEY " + keyText : clause;
                    table.PrimaryKeyName = name;
                    table.PrimaryKeyIsSystemNamed = Bool(r, "is_system_named");
                    table.PrimaryKeyFields = columns.Select(x => x.ColumnName).ToList();
                    // The ALTER TABLE script keeps the name even where the server generated it,
                    // unlike the clause stored for the compared table text. Key columns are
                    // matched to table columns by exact name. A key column that matches none is
                    // left out of MemberColumns but stays in Columns.
                    table.PrimaryKey = new PrimaryKeyConstraint
                    {
                        Name = name,
                        OwnerTable = table,
                        MemberColumns = columns.Select(x => table.Columns.FirstOrDefault(c => c.Name == x.ColumnName))
                            .Where(x => x != null).ToList(),
                        Columns = columns,
                        IsClustered = clustered,
                        Script = "ALTER TABLE " + table.BracketName + " ADD " + clause,
                    };
                    return;
                }
                if (table != null && isUniqueConstraint)
                {
                    // A unique constraint on a table is stored as a constraint, not as an index.
                    // Its Ordinal is its 0-based place among the table's unique constraints.
                    var unique = new UniqueConstraint
                    {
                        Ordinal = table.UniqueList.Count,
                        Name = name,
                        OwnerTable = table,
                        ParentObject = table,
                        OwnerSchema = table.OwnerSchema,
                        Options = kind,
                        Columns = columns,
                        IsClustered = clustered,
                    };
                    unique.Text = "ALTER TABLE " + table.BracketName + " ADD CONSTRAINT "
                        + ProjectItemBase.QuoteName(name) + " UNIQUE " + keyText;
                    table.UniqueList.Add(unique);
                    state.Project.UniqueConstraints.Add(unique);
                    return;
                }
                // The filter text is kept only when the index has a filter.
                var filter = Bool(r, "has_filter") ? NullableStr(r, "filter_definition") : null;
                includedColumns.TryGetValue(key, out var included);
                var index = new Index
                {
                    Name = name,
                    OwnerSchema = owner.OwnerSchema,
                    ParentObject = owner,
                    OwnerObject = (IIndexList)owner,
                    Options = kind,
                    Columns = columns,
                    IncludedColumns = included ?? new List<Index.IndexIncludedColumn>(),
                    IsClustered = clustered,
                    IsUnique = Bool(r, "is_unique"),
                    FilterText = filter,
                };
                // Ordinal is the index's 0-based place on its owner, taken before the index is
                // added.
                index.Ordinal = ((IIndexList)owner).Indexes.Count;
                ((IIndexList)owner).Indexes.Add(index);
                // View indexes and table indexes go to separate project lists.
                if (view != null)
                    state.Project.ViewIndexes.Add(index);
                else
                    state.Project.Indexes.Add(index);
            }, ("@heap", 0));
        }

        static void LoadCheckConstraints(LoadState state)
        {
            const string sql =
                "SELECT k.[object_id], k.[name], k.[parent_object_id], k.[parent_column_id], k.[definition], k.[is_disabled], " +
                "k.[is_not_for_replication], k.[is_not_trusted] " +
                "FROM [sys].[check_constraints] k ORDER BY k.[parent_object_id], k.[name]";
            Read(state.Connection, sql, r =>
            {
                // Only checks on loaded tables are kept.
                if (!state.Tables.TryGetValue(Int(r, "parent_object_id"), out var table))
                    return;
                var item = new CheckConstraint
                {
                    ObjectId = Int(r, "object_id"),
                    Name = Str(r, "name"),
                    OwnerTable = table,
                    ParentObject = table,
                    OwnerSchema = table.OwnerSchema,
                    Position = table.CheckList.Count,
                    Expression = NullableStr(r, "definition"),
                    IsDisabled = Bool(r, "is_disabled"),
                    IsNotForReplication = Bool(r, "is_not_for_replication"),
                    IsWithNoCheck = Bool(r, "is_not_trusted"),
                };
                // is_not_trusted gives WITH NOCHECK, and otherwise the text says WITH CHECK. NOT
                // FOR REPLICATION goes between CHECK and the expression.
                item.Text = "ALTER TABLE " + table.BracketName + (item.IsWithNoCheck ? " WITH NOCHECK" : " WITH CHECK")
                    + " ADD CONSTRAINT " + ProjectItemBase.QuoteName(item.Name) + " CHECK "
                    + (item.IsNotForReplication ? "NOT FOR REPLICATION " : "") + item.Expression;
                // A table-level check has parent_column_id 0, which names no column, so only a
                // column-level check marks its column's CheckName.
                if (state.ColumnNames.TryGetValue((table.ObjectId, Int(r, "parent_column_id")), out var columnName))
                {
                    var column = table.Columns.FirstOrDefault(x => x.Name == columnName);
                    if (column != null)
                        column.CheckName = item.Name;
                }
                table.CheckList.Add(item);
                state.Project.CheckConstraints.Add(item);
            });
        }

        static void LoadDefaultConstraints(LoadState state)
        {
            const string sql =
                "SELECT d.[object_id], d.[name], d.[parent_object_id], d.[parent_column_id], d.[definition], " +
                "d.[is_system_named] " +
                "FROM [sys].[default_constraints] d ORDER BY d.[parent_object_id], d.[name]";
            Read(state.Connection, sql, r =>
            {
                if (!state.Tables.TryGetValue(Int(r, "parent_object_id"), out var table))
                    return;
                // The column name comes from ColumnNames and is null when the id is missing there.
                state.ColumnNames.TryGetValue((table.ObjectId, Int(r, "parent_column_id")), out var columnName);
                // Take a default with definition D on column Qty. A system-named one gives ALTER
                // TABLE, the table's bracket name, " ADD DEFAULT D FOR " and the quoted Qty. A
                // named one adds CONSTRAINT and its quoted name before DEFAULT.
                var item = new DefaultConstraint
                {
                    ObjectId = Int(r, "object_id"),
                    Name = Str(r, "name"),
                    OwnerTable = table,
                    ParentObject = table,
                    OwnerSchema = table.OwnerSchema,
                    Position = table.DefaultConstraintList.Count,
                    Expression = NullableStr(r, "definition"),
                    ColumnName = columnName,
                    IsSystemNamed = Bool(r, "is_system_named"),
                };
                // A name the server generated differs in every database: the compared script leaves it out.
                item.Text = "ALTER TABLE " + table.BracketName + " ADD "
                    + (item.IsSystemNamed ? "" : "CONSTRAINT " + ProjectItemBase.QuoteName(item.Name) + " ") + "DEFAULT "
                    + item.Expression + " FOR " + ProjectItemBase.QuoteName(columnName);
                table.DefaultConstraintList.Add(item);
                state.Project.DefaultConstraints.Add(item);
            });
        }

        static void LoadForeignKeys(LoadState state)
        {
            // First pass: reads the column pairs of every foreign key, grouped by constraint id in
            // constraint_column_id order.
            const string columnSql =
                "SELECT fc.[constraint_object_id], fc.[constraint_column_id], fc.[parent_object_id], fc.[parent_column_id], " +
                "fc.[referenced_object_id], fc.[referenced_column_id] " +
                "FROM [sys].[foreign_key_columns] fc ORDER BY fc.[constraint_object_id], fc.[constraint_column_id]";
            var pairs = new Dictionary<int, List<ForeignKey.ForeignKeyColumnPair>>();
            Read(state.Connection, columnSql, r =>
            {
                var keyId = Int(r, "constraint_object_id");
                if (!pairs.TryGetValue(keyId, out var list))
                    pairs[keyId] = list = new List<ForeignKey.ForeignKeyColumnPair>();
                // Column names come from ColumnNames, so they are found even for a table that was
                // filtered out. That table's name is then null.
                state.ColumnNames.TryGetValue((Int(r, "parent_object_id"), Int(r, "parent_column_id")), out var parentColumn);
                state.ColumnNames.TryGetValue((Int(r, "referenced_object_id"), Int(r, "referenced_column_id")),
                    out var referencedColumn);
                state.Tables.TryGetValue(Int(r, "parent_object_id"), out var parentTable);
                state.Tables.TryGetValue(Int(r, "referenced_object_id"), out var referencedTable);
                // Ordinal is the catalog's constraint_column_id, not a count from 0.
                list.Add(new ForeignKey.ForeignKeyColumnPair
                {
                    Ordinal = Int(r, "constraint_column_id"),
                    ParentColumnName = parentColumn,
                    ReferencedColumnName = referencedColumn,
                    ParentTableName = parentTable?.Name,
                    ReferencedTableName = referencedTable?.Name,
                });
            });

            const string sql =
                "SELECT f.[object_id], f.[name], f.[parent_object_id], f.[referenced_object_id], " +
                "f.[delete_referential_action], " +
                "f.[update_referential_action], f.[is_disabled], f.[is_not_for_replication] " +
                "FROM [sys].[foreign_keys] f ORDER BY f.[parent_object_id], f.[name]";
            Read(state.Connection, sql, r =>
            {
                // A key is kept only when its parent table was loaded. The referenced table may be
                // missing, in which case it stays null.
                if (!state.Tables.TryGetValue(Int(r, "parent_object_id"), out var table))
                    return;
                state.Tables.TryGetValue(Int(r, "referenced_object_id"), out var referenced);
                pairs.TryGetValue(Int(r, "object_id"), out var columnPairs);
                // The referential action numbers from the catalog are cast straight to
                // CascadeAction. ReferencedOrdinal is the key's 0-based place among the keys read
                // so far that reference the same table, or 0 where that table was not loaded.
                var item = new ForeignKey
                {
                    ObjectId = Int(r, "object_id"),
                    Name = Str(r, "name"),
                    OwnerTable = table,
                    ParentObject = table,
                    OwnerSchema = table.OwnerSchema,
                    ReferencedTable = referenced,
                    ColumnPairs = columnPairs ?? new List<ForeignKey.ForeignKeyColumnPair>(),
                    DeleteAction = (ForeignKey.CascadeAction)Int(r, "delete_referential_action"),
                    UpdateAction = (ForeignKey.CascadeAction)Int(r, "update_referential_action"),
                    IsDisabled = Bool(r, "is_disabled"),
                    IsNotForReplication = Bool(r, "is_not_for_replication"),
                    Ordinal = table.ForeignKeyList.Count,
                    ReferencedOrdinal = referenced?.ReferencingKeys.Count ?? 0,
                };
                // ON DELETE and ON UPDATE appear only for an action other than NoAction. A
                // referenced table that was not loaded leaves its name empty between REFERENCES
                // and the column list.
                item.Text = "ALTER TABLE " + table.BracketName + " ADD CONSTRAINT "
                    + ProjectItemBase.QuoteName(item.Name) + " FOREIGN KEY ("
                    + string.Join(", ", item.ColumnPairs.Select(x => ProjectItemBase.QuoteName(x.ParentColumnName)))
                    + ") REFERENCES "
                    + (referenced?.BracketName ?? "") + " ("
                    + string.Join(", ", item.ColumnPairs.Select(x => ProjectItemBase.QuoteName(x.ReferencedColumnName))) + ")"
                    + (item.DeleteAction == ForeignKey.CascadeAction.NoAction ? ""
                        : " ON DELETE " + TableStructureRows.ActionText(item.DeleteAction))
                    + (item.UpdateAction == ForeignKey.CascadeAction.NoAction ? ""
                        : " ON UPDATE " + TableStructureRows.ActionText(item.UpdateAction))
                    + (item.IsNotForReplication ? " NOT FOR REPLICATION" : "");
                table.ForeignKeyList.Add(item);
                // The referenced table also lists the key, and later keys read that list for their
                // ReferencedOrdinal.
                referenced?.ReferencingKeys.Add(item);
                state.Project.ForeignKeys.Add(item);
            });
        }

        /// <summary>
        /// Maps each trigger's object id to the names of the events that fire it, such as INSERT
        /// and UPDATE.
        /// </summary>
        static Dictionary<int, List<string>> ReadTriggerEvents(LoadState state)
        {
            const string sql = "SELECT e.[object_id], e.[type_desc] FROM [sys].[trigger_events] e ORDER BY e.[object_id]";
            var events = new Dictionary<int, List<string>>();
            Read(state.Connection, sql, r =>
            {
                var id = Int(r, "object_id");
                if (!events.TryGetValue(id, out var list))
                    events[id] = list = new List<string>();
                list.Add(Str(r, "type_desc"));
            });
            return events;
        }

        static void LoadTriggers(LoadState state)
        {
            // Events are read first and in full, so each trigger row can look up its own.
            var events = ReadTriggerEvents(state);
            // Reads only triggers whose parent_class equals the @objectClass value 1;
            // LoadDdlTriggers reads class 0.
            const string sql =
                "SELECT t.[object_id], t.[name], t.[parent_id], t.[is_disabled], t.[is_instead_of_trigger], m.[definition], " +
                "o.[create_date], o.[modify_date] " +
                "FROM [sys].[triggers] t JOIN [sys].[objects] o ON o.[object_id] = t.[object_id] " +
                "LEFT JOIN [sys].[sql_modules] m ON m.[object_id] = t.[object_id] " +
                "WHERE t.[parent_class] = @objectClass ORDER BY t.[name]";
            Read(state.Connection, sql, r =>
            {
                var parentId = Int(r, "parent_id");
                state.Tables.TryGetValue(parentId, out var table);
                state.Views.TryGetValue(parentId, out var view);
                var owner = (ProjectItemBase)table ?? view;
                // A trigger whose table or view was not loaded, or whose name fails the Triggers
                // filter, is skipped.
                if (owner == null || !PassesFilter(state, ProjectItemType.Triggers, Str(r, "name")))
                    return;
                events.TryGetValue(Int(r, "object_id"), out var triggerEvents);
                triggerEvents = triggerEvents ?? new List<string>();
                // The insert, update and delete flags are set by exact matches on the event names,
                // so a trigger without events gets none.
                var item = new Trigger
                {
                    ObjectId = Int(r, "object_id"),
                    Name = Str(r, "name"),
                    OwnerSchema = owner.OwnerSchema,
                    ParentObject = owner,
                    ParentObjectName = owner.Name,
                    ParentObjectBracketName = owner.BracketName,
                    Text = NullableStr(r, "definition"),
                    IsDisabled = Bool(r, "is_disabled"),
                    IsInsteadOf = Bool(r, "is_instead_of_trigger"),
                    IsInsert = triggerEvents.Contains("INSERT"),
                    IsUpdate = triggerEvents.Contains("UPDATE"),
                    IsDelete = triggerEvents.Contains("DELETE"),
                    DateCreated = Date(r, "create_date"),
                    DateModified = Date(r, "modify_date"),
                };
                ((ITriggerList)owner).Triggers.Add(item);
                // Triggers on views and triggers on tables go to separate project lists.
                if (view != null)
                    state.Project.ViewTriggers.Items.Add(item);
                else
                    state.Project.Triggers.Items.Add(item);
            }, ("@objectClass", 1));
        }

        static void LoadDdlTriggers(LoadState state)
        {
            // Reads triggers whose parent_class equals the @databaseClass value 0, with name and
            // text only. No name filter applies and no owner is linked.
            const string sql =
                "SELECT t.[object_id], t.[name], m.[definition] " +
                "FROM [sys].[triggers] t LEFT JOIN [sys].[sql_modules] m ON m.[object_id] = t.[object_id] " +
                "WHERE t.[parent_class] = @databaseClass ORDER BY t.[name]";
            Read(state.Connection, sql, r => state.Project.DdlTriggers.Items.Add(new DdlTrigger
            {
                ObjectId = Int(r, "object_id"),
                Name = Str(r, "name"),
                Text = NullableStr(r, "definition"),
            }), ("@databaseClass", 0));
        }

        static void LoadSequences(LoadState state)
        {
            // The sequence values are cast to nvarchar(40) in SQL, so they arrive as text and go
            // into the script as the server writes them.
            const string sql =
                "SELECT q.[object_id], q.[name], s.[name] AS [schema_name], t.[name] AS [type_name], t.[is_user_defined], " +
                "b.[name] AS [base_type], t.[user_type_id], q.[precision], " +
                "CAST(q.[start_value] AS nvarchar(40)) AS [start_value], " +
                "CAST(q.[increment] AS nvarchar(40)) AS [increment], " +
                "CAST(q.[minimum_value] AS nvarchar(40)) AS [minimum_value], " +
                "CAST(q.[maximum_value] AS nvarchar(40)) AS [maximum_value], q.[is_cycling], q.[is_cached], q.[cache_size] " +
                "FROM [sys].[sequences] q JOIN [sys].[schemas] s ON s.[schema_id] = q.[schema_id] " +
                "JOIN [sys].[types] t ON t.[user_type_id] = q.[user_type_id] " +
                "LEFT JOIN [sys].[types] b ON b.[user_type_id] = t.[system_type_id] " +
                "ORDER BY s.[name], q.[name]";
            Read(state.Connection, sql, r =>
            {
                // For a sequence of an alias type, ValueType follows the base system type, while
                // the script names the alias.
                var isUserType = Bool(r, "is_user_defined");
                var item = new Sequence
                {
                    ObjectId = Int(r, "object_id"),
                    Name = Str(r, "name"),
                    OwnerSchema = Str(r, "schema_name"),
                    ValueType = ParseDataType(isUserType ? Str(r, "base_type") : Str(r, "type_name")),
                    Precision = Int(r, "precision"),
                    StartValue = Str(r, "start_value"),
                    Increment = Str(r, "increment"),
                    MinValue = NullableStr(r, "minimum_value"),
                    MaxValue = NullableStr(r, "maximum_value"),
                    IsCycling = Bool(r, "is_cycling"),
                    IsCached = Bool(r, "is_cached"),
                    CacheSize = NullableInt(r, "cache_size"),
                };
                if (isUserType && state.UserTypes.TryGetValue(Int(r, "user_type_id"), out var userType))
                    item.UserDataType = userType;
                // Take a bigint sequence with start 1, increment 1, minimum 1, maximum 100, no
                // cycle and cache 50. It gives "CREATE SEQUENCE", the bracket name, then " AS
                // bigint START WITH 1 INCREMENT BY 1 MINVALUE 1 MAXVALUE 100 NO CYCLE CACHE 50". A
                // cached sequence without a cache size writes CACHE alone.
                item.Text = "CREATE SEQUENCE " + item.BracketName + " AS " + Str(r, "type_name")
                    + " START WITH " + item.StartValue + " INCREMENT BY " + item.Increment
                    + (item.MinValue != null ? " MINVALUE " + item.MinValue : " NO MINVALUE")
                    + (item.MaxValue != null ? " MAXVALUE " + item.MaxValue : " NO MAXVALUE")
                    + (item.IsCycling ? " CYCLE" : " NO CYCLE")
                    + (item.IsCached ? (item.CacheSize.HasValue ? " CACHE " + item.CacheSize : " CACHE") : " NO CACHE");
                state.Project.Sequences.Add(item);
            });
        }

        static void LoadChangeTracking(LoadState state)
        {
            // Reads the change tracking settings of the connection's current database, matched by
            // name.
            const string databaseSql =
                "SELECT c.[is_auto_cleanup_on], c.[retention_period], c.[retention_period_units_desc] " +
                "FROM [sys].[change_tracking_databases] c JOIN [sys].[databases] d ON d.[database_id] = c.[database_id] " +
                "WHERE d.[name] = @database";
            var autoCleanup = false;
            string retention = null;
            // The last row read wins. With no row, auto cleanup stays off and the retention stays
            // null. Retention 2 with units DAYS gives "2 DAYS".
            Read(state.Connection, databaseSql, r =>
            {
                autoCleanup = Bool(r, "is_auto_cleanup_on");
                retention = Int(r, "retention_period") + " " + Str(r, "retention_period_units_desc");
            }, ("@database", state.Connection.Database));

            const string sql = "SELECT c.[object_id] FROM [sys].[change_tracking_tables] c ORDER BY c.[object_id]";
            Read(state.Connection, sql, r =>
            {
                // Only loaded tables get change tracking, and each shares the database's auto
                // cleanup and retention.
                if (!state.Tables.TryGetValue(Int(r, "object_id"), out var table))
                    return;
                var item = new TableChangeTracking
                {
                    ObjectId = table.ObjectId,
                    Name = table.Name,
                    OwnerSchema = table.OwnerSchema,
                    OwnerTable = table,
                    ParentObject = table,
                    IsAutoCleanup = autoCleanup,
                    RetentionText = retention,
                };
                // The script names no options; the database settings are kept in IsAutoCleanup and
                // RetentionText instead.
                item.Text = "ALTER TABLE " + table.BracketName + " ENABLE CHANGE_TRACKING";
                table.ChangeTrackingInfo = item;
                state.Project.TableChangeTrackings.Add(item);
            });
        }

        /// <summary>
        /// No filter ("", "NULL", "NO") passes every name; else the whole name must match, case-insensitive,
        /// with * and % for any run of characters and ? for one character.
        /// </summary>
        static bool PassesFilter(LoadState state, ProjectItemType category, string name)
        {
            string filter = null;
            // A missing open info, filter map or entry leaves the filter null, which passes every
            // name.
            state.Project.OpenInfo?.ObjectFilters?.TryGetValue(category, out filter);
            filter = (filter ?? string.Empty).Trim();
            // "NULL" and "NO" match exactly, in upper case only.
            if (filter.Length == 0 || filter == "NULL" || filter == "NO")
                return true;
            // Other regex characters are escaped, so a dot in the filter matches only a dot. For
            // example, "Ord%" becomes ^Ord.*$, which matches "orders" but not "MyOrders". "T?"
            // becomes ^T.$, which matches any two-character name starting with T or t.
            var pattern = "^" + Regex.Escape(filter).Replace(Regex.Escape(WildcardValue.Wildcard), ".*")
                .Replace("%", ".*").Replace(@"\?", ".") + "$";
            return Regex.IsMatch(name, pattern, RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// The type as a column definition writes it: "nvarchar(50)", "varchar(max)",
        /// "decimal(10, 2)", "datetime2(7)" or the bare name; length in characters (-1 is max). The structure rows use it too.
        /// </summary>
        internal static string FormatSqlType(string typeName, int length, int precision, int? scale)
        {
            if (HasLength(typeName))
                return typeName + "(" + (length == -1 ? "max" : length.ToString()) + ")";
            // A missing scale writes 0, so numeric with precision 18 and a null scale gives
            // "numeric(18, 0)".
            if (HasPrecision(typeName))
                return typeName + "(" + precision + ", " + (scale ?? 0) + ")";
            switch (typeName)
            {
                case "datetime2":
                case "datetimeoffset":
                case "time":
                    // These three types show their scale only when one is given. The loaders here
                    // always pass one, so time with scale 7 gives "time(7)".
                    return scale.HasValue ? typeName + "(" + scale + ")" : typeName;
                default:
                    return typeName;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, on system type names written in lower case.
        /// </summary>
        internal static bool HasLength(string typeName) => typeName == "varchar" || typeName == "char"
            || typeName == "varbinary" || typeName == "binary" || typeName == "nvarchar" || typeName == "nchar";

        internal static bool HasPrecision(string typeName) => typeName == "decimal" || typeName == "numeric";

        /// <summary>
        /// The length in characters: sys.columns gives bytes, two per character for nchar and
        /// nvarchar; -1 (max) stays -1.
        /// </summary>
        static int CharLength(string typeName, int maxLength) =>
            maxLength > 0 && (typeName == "nvarchar" || typeName == "nchar") ? maxLength / 2 : maxLength;

        /// <summary>
        /// Matches the name against the DataType members case-sensitively, so "int" gives
        /// DataType.@int; a name with no member gives sql_variant.
        /// </summary>
        static DataType ParseDataType(string typeName) =>
            Enum.TryParse<DataType>(typeName, out var type) ? type : DataType.sql_variant;

        /// <summary>
        /// Runs one query and calls read once per row, in order. The named parameters go as name
        /// and value pairs to DataTableRecordSet.AddParameters. The command and reader are disposed
        /// even when read throws.
        /// </summary>
        static void Read(DbConnection connection, string sql, Action<DbDataReader> read,
            params (string Name, object Value)[] parameters)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                DataTableRecordSet.AddParameters(command,
                    parameters.Select(x => new KeyValuePair<string, object>(x.Name, x.Value)));
                // The reader stays open for the whole loop. Each callback here only fills objects
                // and the LoadState maps, and none runs a query of its own.
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        read(reader);
            }
        }

        static string NullableStr(DbDataReader r, string name)
        {
            var value = r[name];
            // DBNull becomes null; any other value goes through Convert.ToString.
            return value is DBNull ? null : Convert.ToString(value);
        }

        /// <summary>
        /// A null column reads as an empty string, so names and schema names are never null.
        /// </summary>
        static string Str(DbDataReader r, string name) => NullableStr(r, name) ?? string.Empty;

        static long? NullableLong(DbDataReader r, string name)
        {
            var value = r[name];
            // Convert.ToInt64 takes any numeric column, such as a tinyint or an int id.
            return value is DBNull ? (long?)null : Convert.ToInt64(value);
        }

        /// <summary>
        /// Narrows the long to int and keeps null.
        /// </summary>
        static int? NullableInt(DbDataReader r, string name) => (int?)NullableLong(r, name);

        /// <summary>
        /// A null column reads as 0, so a missing id looks up key 0, and a missing precision or
        /// scale formats as 0.
        /// </summary>
        static int Int(DbDataReader r, string name) => NullableInt(r, name) ?? 0;

        static bool Bool(DbDataReader r, string name)
        {
            var value = r[name];
            // A null flag reads as false.
            return !(value is DBNull) && Convert.ToBoolean(value);
        }

        static DateTime? Date(DbDataReader r, string name)
        {
            var value = r[name];
            // A null date stays null rather than becoming a default date.
            return value is DBNull ? (DateTime?)null : Convert.ToDateTime(value);
        }
    }
}
