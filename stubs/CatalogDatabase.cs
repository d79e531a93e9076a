// Stand-in for a SQL Server database: SQLite with the schemas sys, INFORMATION_SCHEMA (the catalog
// views as plain tables, with just the columns the program reads) and dbo attached.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
	/// <summary>
	/// One made-up database in temporary files, deleted by Dispose.
	/// </summary>
	public sealed class CatalogDatabase : IDisposable
	{
		/// <summary>
		/// In SQL Server these three names are schemas of one database. Here each is a separate
		/// SQLite file attached under that name, so two-part names such as [sys].[objects] still
		/// resolve.
		/// </summary>
		static readonly string[] Schemas = { "sys", "INFORMATION_SCHEMA", "dbo" };

		/// <summary>
		/// Flags are integers 0/1 (bit), codes are text ('U', 'V', 'P', 'FN', 'TR', 'PK', ...).
		/// </summary>
		const string CatalogSql = @"
CREATE TABLE [sys].[databases] (database_id INTEGER, name TEXT);
CREATE TABLE [sys].[database_principals] (principal_id INTEGER, name TEXT);
CREATE TABLE [sys].[schemas] (schema_id INTEGER, name TEXT, principal_id INTEGER DEFAULT 1);
CREATE TABLE [sys].[objects] (object_id INTEGER, name TEXT, schema_id INTEGER DEFAULT 1, parent_object_id INTEGER DEFAULT 0,
    type TEXT, create_date TEXT DEFAULT '2020-01-01', modify_date TEXT DEFAULT '2020-01-01', is_ms_shipped INTEGER DEFAULT 0);
CREATE TABLE [sys].[sql_modules] (object_id INTEGER, definition TEXT);
CREATE TABLE [sys].[types] (user_type_id INTEGER, system_type_id INTEGER, name TEXT, schema_id INTEGER DEFAULT 4,
    max_length INTEGER DEFAULT 0, precision INTEGER DEFAULT 0, scale INTEGER DEFAULT 0, is_nullable INTEGER DEFAULT 1,
    is_user_defined INTEGER DEFAULT 0, is_table_type INTEGER DEFAULT 0);
CREATE TABLE [sys].[table_types] (user_type_id INTEGER, type_table_object_id INTEGER, name TEXT, schema_id INTEGER DEFAULT 1);
CREATE TABLE [sys].[columns] (object_id INTEGER, column_id INTEGER, name TEXT, user_type_id INTEGER,
    max_length INTEGER DEFAULT 0, precision INTEGER DEFAULT 0, scale INTEGER DEFAULT 0, is_nullable INTEGER DEFAULT 1,
    is_identity INTEGER DEFAULT 0, is_computed INTEGER DEFAULT 0, default_object_id INTEGER DEFAULT 0,
    xml_collection_id INTEGER DEFAULT 0);
CREATE TABLE [sys].[identity_columns] (object_id INTEGER, column_id INTEGER, seed_value INTEGER, increment_value INTEGER);
CREATE TABLE [sys].[computed_columns] (object_id INTEGER, column_id INTEGER, definition TEXT, is_persisted INTEGER DEFAULT 0);
CREATE TABLE [sys].[default_constraints] (object_id INTEGER, name TEXT, parent_object_id INTEGER,
    parent_column_id INTEGER, definition TEXT, is_system_named INTEGER DEFAULT 0);
CREATE TABLE [sys].[check_constraints] (object_id INTEGER, name TEXT, parent_object_id INTEGER,
    parent_column_id INTEGER DEFAULT 0, definition TEXT, is_disabled INTEGER DEFAULT 0,
    is_not_for_replication INTEGER DEFAULT 0, is_not_trusted INTEGER DEFAULT 0);
CREATE TABLE [sys].[key_constraints] (object_id INTEGER, name TEXT, parent_object_id INTEGER, type TEXT, unique_index_id INTEGER,
    is_system_named INTEGER DEFAULT 0);
CREATE TABLE [sys].[indexes] (object_id INTEGER, index_id INTEGER, name TEXT, type INTEGER DEFAULT 2, is_unique INTEGER DEFAULT 0,
    is_primary_key INTEGER DEFAULT 0, is_unique_constraint INTEGER DEFAULT 0, has_filter INTEGER DEFAULT 0,
    filter_definition TEXT);
CREATE TABLE [sys].[index_columns] (object_id INTEGER, index_id INTEGER, index_column_id INTEGER, column_id INTEGER,
    key_ordinal INTEGER DEFAULT 0, is_descending_key INTEGER DEFAULT 0, is_included_column INTEGER DEFAULT 0);
CREATE TABLE [sys].[foreign_keys] (object_id INTEGER, name TEXT, parent_object_id INTEGER, referenced_object_id INTEGER,
    delete_referential_action INTEGER DEFAULT 0, update_referential_action INTEGER DEFAULT 0, is_disabled INTEGER DEFAULT 0,
    is_not_for_replication INTEGER DEFAULT 0);
CREATE TABLE [sys].[foreign_key_columns] (constraint_object_id INTEGER, constraint_column_id INTEGER, parent_object_id INTEGER,
    parent_column_id INTEGER, referenced_object_id INTEGER, referenced_column_id INTEGER);
CREATE TABLE [sys].[triggers] (object_id INTEGER, name TEXT, parent_class INTEGER DEFAULT 1, parent_id INTEGER DEFAULT 0,
    is_disabled INTEGER DEFAULT 0, is_instead_of_trigger INTEGER DEFAULT 0);
CREATE TABLE [sys].[trigger_events] (object_id INTEGER, type_desc TEXT);
CREATE TABLE [sys].[sequences] (object_id INTEGER, name TEXT, schema_id INTEGER DEFAULT 1, user_type_id INTEGER DEFAULT 127,
    precision INTEGER DEFAULT 19, start_value INTEGER DEFAULT 1, increment INTEGER DEFAULT 1, minimum_value INTEGER,
    maximum_value INTEGER, is_cycling INTEGER DEFAULT 0, is_cached INTEGER DEFAULT 1, cache_size INTEGER);
CREATE TABLE [sys].[change_tracking_databases] (database_id INTEGER, is_auto_cleanup_on INTEGER DEFAULT 1,
    retention_period INTEGER DEFAULT 2, retention_period_units_desc TEXT DEFAULT 'DAYS');
CREATE TABLE [sys].[change_tracking_tables] (object_id INTEGER);
CREATE TABLE [sys].[partitions] (object_id INTEGER, index_id INTEGER DEFAULT 0, rows INTEGER DEFAULT 0);
CREATE TABLE [sys].[xml_schema_collections] (xml_collection_id INTEGER, name TEXT, schema_id INTEGER DEFAULT 1);
CREATE TABLE [INFORMATION_SCHEMA].[TABLES] (TABLE_SCHEMA TEXT DEFAULT 'dbo', TABLE_NAME TEXT);
CREATE TABLE [INFORMATION_SCHEMA].[COLUMNS] (TABLE_SCHEMA TEXT DEFAULT 'dbo', TABLE_NAME TEXT, COLUMN_NAME TEXT,
    ORDINAL_POSITION INTEGER, COLUMN_DEFAULT TEXT, IS_NULLABLE TEXT DEFAULT 'YES', DATA_TYPE TEXT,
    CHARACTER_MAXIMUM_LENGTH INTEGER, NUMERIC_PRECISION INTEGER, NUMERIC_SCALE INTEGER);
";

		/// <summary>
		/// The built-in types (user_type_id = system_type_id), so that a test's columns can name them by id.
		/// </summary>
		const string BuiltInTypesSql = @"
INSERT INTO [sys].[types] (user_type_id, system_type_id, name, max_length, precision, scale) VALUES
 (56, 56, 'int', 4, 10, 0), (127, 127, 'bigint', 8, 19, 0), (52, 52, 'smallint', 2, 5, 0), (48, 48, 'tinyint', 1, 3, 0),
 (104, 104, 'bit', 1, 1, 0), (106, 106, 'decimal', 17, 38, 38), (108, 108, 'numeric', 17, 38, 38), (60, 60, 'money', 8, 19, 4),
 (62, 62, 'float', 8, 53, 0), (61, 61, 'datetime', 8, 23, 3), (42, 42, 'datetime2', 8, 27, 7), (40, 40, 'date', 3, 10, 0),
 (167, 167, 'varchar', 8000, 0, 0), (231, 231, 'nvarchar', 8000, 0, 0), (175, 175, 'char', 8000, 0, 0),
 (239, 239, 'nchar', 8000, 0, 0), (35, 35, 'text', 16, 0, 0), (99, 99, 'ntext', 16, 0, 0), (165, 165, 'varbinary', 8000, 0, 0),
 (173, 173, 'binary', 8000, 0, 0), (36, 36, 'uniqueidentifier', 16, 0, 0), (241, 241, 'xml', -1, 0, 0);
INSERT INTO [sys].[database_principals] (principal_id, name) VALUES (1, 'dbo'), (4, 'sys');
INSERT INTO [sys].[schemas] (schema_id, name, principal_id) VALUES (1, 'dbo', 1), (4, 'sys', 4), (3, 'INFORMATION_SCHEMA', 4);
";

		readonly string folder;

		public CatalogDatabase()
		{
			folder = Path.Combine(Path.GetTempPath(), "catalog-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			using (var connection = new CatalogConnection(this))
			using (var command = connection.CreateCommand())
			{
				connection.Open();
				command.CommandText = CatalogSql + BuiltInTypesSql
					+ "INSERT INTO [sys].[databases] (database_id, name) VALUES (1, @p0);";
				// SqliteConnection.Database reports "main", so sys.databases gets that name, not
				// the database's own name as on a real server.
				command.Parameters.AddWithValue("@p0", connection.Database);
				command.ExecuteNonQuery();
			}
		}

		public DbConnection CreateConnection() => new CatalogConnection(this);

		public DbConnection OpenConnection()
		{
			var connection = CreateConnection();
			connection.Open();
			return connection;
		}

		public void Execute(string sql)
		{
			using (var connection = OpenConnection())
				Execute(connection, sql);
		}

		static void Execute(DbConnection connection, string sql)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandText = sql;
				command.ExecuteNonQuery();
			}
		}

		string FileOf(string schema) => Path.Combine(folder, schema + ".db");

		public void Dispose()
		{
			SqliteConnection.ClearAllPools();
			try
			{
				Directory.Delete(folder, true);
			}
			catch (IOException)
			{
			}
		}

		/// <summary>
		/// Attaches the three schema files whenever it opens.
		/// </summary>
		sealed class CatalogConnection : SqliteConnection
		{
			readonly CatalogDatabase database;

			public CatalogConnection(CatalogDatabase database)
				: base(new SqliteConnectionStringBuilder { DataSource = database.FileOf("main"), Pooling = false }.ToString())
			{
				this.database = database;
			}

			public override void Open()
			{
				if (State == ConnectionState.Open)
					return;
				base.Open();
				foreach (var schema in Schemas)
				{
					using (var command = CreateCommand())
					{
						command.CommandText = "ATTACH DATABASE @file AS [" + schema + "]";
						command.Parameters.AddWithValue("@file", database.FileOf(schema));
						command.ExecuteNonQuery();
					}
				}
			}
		}
	}
}
