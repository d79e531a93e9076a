using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AccdbMerge.Common;
using GarmeZo.Data;
using Microsoft.Data.Sqlite;
using MssqlMerge.Data;
using SqlServerStandIn;

/// <summary>A ProjectOpenInfo whose connections go to a stand-in database.</summary>
public class StandInOpenInfo : ProjectOpenInfo
{
    /// <summary>
    /// Every connection this open info hands out comes from this one database, so they all see the
    /// same data.
    /// </summary>
    readonly CatalogDatabase database;

    public StandInOpenInfo(CatalogDatabase database, string name)
    {
        this.database = database;
        Database = name;
        ServerName = "standin";
    }

    /// <summary>
    /// withoutDatabase and progress are ignored. When unopened is true the caller gets a connection
    /// from CreateConnection to open itself; otherwise it gets one already open.
    /// </summary>
    internal override DbConnection OpenConnection(bool withoutDatabase = false, bool unopened = false, IProjectActions progress = null)
        => unopened ? database.CreateConnection() : database.OpenConnection();
}

/// <summary>Two made-up databases: the right one adds table Products, changes view vOrders, makes IX_Orders_Customer unique,
/// gives Orders' system-named primary key and Customers' system-named default other names and lacks procedure
/// pGetOrders.</summary>
public static class MadeUpDatabases
{
    /// <summary>
    /// Runs first on both sides. The CREATE TABLE statements make the user tables, and the INSERTs
    /// describe them and other objects as sys catalog rows. vOrders has object and column rows
    /// here, but its definition comes from each side's script.
    /// </summary>
    const string Common = @"
CREATE TABLE dbo.Customers (Id INTEGER PRIMARY KEY, Name TEXT NOT NULL, Created TEXT);
CREATE TABLE dbo.Orders (Id INTEGER PRIMARY KEY, CustomerId INTEGER, Total NUMERIC);
INSERT INTO sys.schemas (schema_id, name, principal_id) VALUES (5, 'sales', 1), (16384, 'db_owner', 1);
INSERT INTO sys.objects (object_id, name, type) VALUES
 (101, 'Customers', 'U'), (102, 'Orders', 'U'), (201, 'vOrders', 'V'), (302, 'fTotal', 'FN'), (401, 'trOrders', 'TR');
INSERT INTO sys.objects (object_id, name, type, is_ms_shipped) VALUES (999, 'sp_shipped', 'P', 1);
INSERT INTO sys.columns (object_id, column_id, name, user_type_id, max_length, precision, scale, is_nullable,
 is_identity, default_object_id) VALUES
 (101, 1, 'Id', 56, 4, 10, 0, 0, 1, 0), (101, 2, 'Name', 231, 100, 0, 0, 0, 0, 0), (101, 3, 'Created', 61, 8, 23, 3, 1, 0, 501),
 (102, 1, 'Id', 56, 4, 10, 0, 0, 0, 0), (102, 2, 'CustomerId', 56, 4, 10, 0, 1, 0, 0), (102, 3, 'Total', 106, 9, 10, 2, 1, 0, 0),
 (201, 1, 'Id', 56, 4, 10, 0, 0, 0, 0), (201, 2, 'Name', 231, 100, 0, 0, 0, 0, 0);
INSERT INTO sys.identity_columns (object_id, column_id, seed_value, increment_value) VALUES (101, 1, 1, 1);
INSERT INTO sys.default_constraints (object_id, name, parent_object_id, parent_column_id, definition, is_system_named)
 VALUES (501, 'DF_Customers_Created', 101, 3, '(getdate())', 1);
INSERT INTO sys.check_constraints (object_id, name, parent_object_id, parent_column_id, definition)
 VALUES (502, 'CK_Orders_Total', 102, 3, '([Total]>=(0))');
INSERT INTO sys.indexes (object_id, index_id, name, type, is_unique, is_primary_key) VALUES
 (101, 1, 'PK_Customers', 1, 1, 1), (102, 1, 'PK_Orders', 1, 1, 1), (102, 2, 'IX_Orders_Customer', 2, 0, 0);
INSERT INTO sys.indexes (object_id, index_id, name, is_unique, is_unique_constraint) VALUES (101, 2, 'UQ_Customers_Name', 1, 1);
INSERT INTO sys.key_constraints (object_id, name, parent_object_id, type, unique_index_id, is_system_named) VALUES
 (503, 'PK_Customers', 101, 'PK', 1, 0), (504, 'PK_Orders', 102, 'PK', 1, 1);
INSERT INTO sys.index_columns
 (object_id, index_id, index_column_id, column_id, key_ordinal, is_descending_key, is_included_column) VALUES
 (101, 1, 1, 1, 1, 0, 0), (101, 2, 1, 2, 1, 0, 0), (102, 1, 1, 1, 1, 0, 0), (102, 2, 1, 2, 1, 1, 0), (102, 2, 2, 3, 0, 0, 1);
INSERT INTO sys.foreign_keys (object_id, name, parent_object_id, referenced_object_id, delete_referential_action)
 VALUES (505, 'FK_Orders_Customers', 102, 101, 1);
INSERT INTO sys.foreign_key_columns (constraint_object_id, constraint_column_id, parent_object_id, parent_column_id,
 referenced_object_id, referenced_column_id)
 VALUES (505, 1, 102, 2, 101, 1);
INSERT INTO sys.triggers (object_id, name, parent_class, parent_id) VALUES (401, 'trOrders', 1, 102), (402, 'trDdl', 0, 0);
INSERT INTO sys.trigger_events (object_id, type_desc) VALUES (401, 'INSERT'), (401, 'UPDATE'), (402, 'CREATE_TABLE');
INSERT INTO sys.sql_modules (object_id, definition) VALUES
 (302, 'CREATE FUNCTION dbo.fTotal() RETURNS INT AS BEGIN RETURN 1 END'),
 (401, 'CREATE TRIGGER dbo.trOrders ON dbo.Orders AFTER INSERT, UPDATE AS SET NOCOUNT ON'),
 (402, 'CREATE TRIGGER trDdl ON DATABASE FOR CREATE_TABLE AS PRINT 1');
INSERT INTO sys.types (user_type_id, system_type_id, name, schema_id, max_length, is_nullable, is_user_defined)
 VALUES (257, 231, 'Phone', 1, 40, 1, 1);
INSERT INTO sys.types (user_type_id, system_type_id, name, schema_id, is_user_defined, is_table_type)
 VALUES (258, 243, 'IdList', 1, 1, 1);
INSERT INTO sys.table_types (user_type_id, type_table_object_id, name) VALUES (258, 601, 'IdList');
INSERT INTO sys.columns (object_id, column_id, name, user_type_id, max_length, is_nullable) VALUES (601, 1, 'Id', 56, 4, 0);
INSERT INTO sys.sequences (object_id, name, start_value, increment, maximum_value, cache_size)
 VALUES (701, 'OrderNumbers', 1000, 5, 99999999999999999999, 50);
INSERT INTO sys.xml_schema_collections (xml_collection_id, name) VALUES (65536, 'OrderSchema');
INSERT INTO sys.change_tracking_databases (database_id, retention_period) VALUES (1, 3);
INSERT INTO sys.change_tracking_tables (object_id) VALUES (102);
";

    /// <summary>
    /// Left-only rows: procedure pGetOrders with its definition, and the vOrders definition without
    /// a WHERE clause.
    /// </summary>
    const string Left = @"
INSERT INTO sys.objects (object_id, name, type) VALUES (301, 'pGetOrders', 'P');
INSERT INTO sys.sql_modules (object_id, definition) VALUES
 (201, 'CREATE VIEW dbo.vOrders AS SELECT Id, Name FROM dbo.Customers'),
 (301, 'CREATE PROCEDURE dbo.pGetOrders AS SELECT * FROM dbo.Orders');
";

    /// <summary>
    /// The UPDATEs work only because Create appends this after Common, so the rows they change
    /// already exist. Index 2 of Orders becomes unique, the Orders primary key index and the
    /// Created default get other names, and vOrders gains a WHERE clause.
    /// </summary>
    const string Right = @"
CREATE TABLE dbo.Products (Id INTEGER PRIMARY KEY, Title TEXT);
INSERT INTO sys.objects (object_id, name, type) VALUES (103, 'Products', 'U');
INSERT INTO sys.columns (object_id, column_id, name, user_type_id, max_length, is_nullable) VALUES
 (103, 1, 'Id', 56, 4, 0), (103, 2, 'Title', 167, -1, 1);
UPDATE sys.indexes SET is_unique = 1 WHERE object_id = 102 AND index_id = 2;
UPDATE sys.indexes SET name = 'PK__Orders__3214EC07' WHERE object_id = 102 AND index_id = 1;
UPDATE sys.default_constraints SET name = 'DF__Customers__Creat__3B75D760' WHERE object_id = 501;
INSERT INTO sys.sql_modules (object_id, definition) VALUES
 (201, 'CREATE VIEW dbo.vOrders AS SELECT Id, Name FROM dbo.Customers WHERE Name IS NOT NULL');
";

    /// <summary>
    /// right selects the Right script and false the Left one, run in one Execute after Common. Each
    /// call builds a fresh database that the caller owns.
    /// </summary>
    public static CatalogDatabase Create(bool right)
    {
        var database = new CatalogDatabase();
        database.Execute(Common + (right ? Right : Left));
        return database;
    }

    /// <summary>Loads one side through its open info, as the program does.</summary>
    public static Project Load(CatalogDatabase database, string name)
    {
        // The given name becomes the open info's Database, and the server name is fixed at
        // standin. The project reaches ProjectLoader.Load with only OpenInfo set.
        var project = new Project { OpenInfo = new StandInOpenInfo(database, name) };
        ProjectLoader.Load(project);
        return project;
    }
}

/// <summary>Two stand-in databases built from the given SQL, open as left and right.</summary>
public abstract class StandInPair : IDisposable
{
    protected readonly CatalogDatabase leftDatabase = new CatalogDatabase();
    protected readonly CatalogDatabase rightDatabase = new CatalogDatabase();
    protected readonly DbConnection left;
    protected readonly DbConnection right;

    /// <summary>
    /// Both scripts run before either connection opens, so each connection sees its database fully
    /// built. The two scripts are independent of each other.
    /// </summary>
    protected StandInPair(string leftSql, string rightSql)
    {
        leftDatabase.Execute(leftSql);
        rightDatabase.Execute(rightSql);
        left = leftDatabase.OpenConnection();
        right = rightDatabase.OpenConnection();
    }

    /// <summary>
    /// The connections are disposed first, then the databases that made them.
    /// </summary>
    public void Dispose()
    {
        left.Dispose();
        right.Dispose();
        leftDatabase.Dispose();
        rightDatabase.Dispose();
    }
}

/// <summary>An open SQLite connection with dbo in memory, built from the given SQL, that takes SET IDENTITY_INSERT as SQL
/// Server does: ON for one table of the session at a time, kept through a rollback.</summary>
public sealed class IdentityInsertConnection : SqliteConnection
{
    /// <summary>
    /// Name of the table whose IDENTITY_INSERT is ON, exactly as written in the SET statement, or
    /// null. It is a field on the connection, not SQLite state, so a rollback leaves it unchanged.
    /// </summary>
    string identityInsertOn;

    /// <summary>
    /// Opens at once on a private in-memory database and attaches a second in-memory database as
    /// dbo, so names such as [dbo].[Customer] resolve. sql runs in the same command after the
    /// attach and goes straight to SQLite, so it is not intercepted.
    /// </summary>
    public IdentityInsertConnection(string sql) : base("Data Source=:memory:")
    {
        Open();
        new SqliteCommand("ATTACH DATABASE ':memory:' AS [dbo];" + sql, this).ExecuteNonQuery();
    }

    /// <summary>
    /// Every command made here is the intercepting Command, and it joins the connection's current
    /// transaction, if there is one.
    /// </summary>
    public override SqliteCommand CreateCommand() => new Command { Connection = this, Transaction = Transaction };

    sealed class Command : SqliteCommand
    {
        public override int ExecuteNonQuery()
        {
            // Only a text that is exactly one SET IDENTITY_INSERT statement is caught: one table
            // name, upper-case ON or OFF, and a trailing semicolon. Anything else goes to SQLite
            // unchanged.
            var set = Regex.Match(CommandText, @"^SET IDENTITY_INSERT (\S+) (ON|OFF);$");
            if (!set.Success)
                return base.ExecuteNonQuery();
            var connection = (IdentityInsertConnection)Connection;
            // Names compare as exact strings. ON for [dbo].[Customer] followed by ON for
            // [dbo].[Order] throws, naming [dbo].[Customer]. Repeating ON for the same name is
            // allowed.
            if (set.Groups[2].Value == "ON" && connection.identityInsertOn != null
                && connection.identityInsertOn != set.Groups[1].Value)
                throw new SqliteException("IDENTITY_INSERT is already ON for table " + connection.identityInsertOn + ".", 1);
            // OFF sets the state to null, whatever table it names.
            connection.identityInsertOn = set.Groups[2].Value == "ON" ? set.Groups[1].Value : null;
            // The statement never reaches SQLite, so no row count is reported.
            return -1;
        }
    }
}

public static class TestData
{
    /// <summary>
    /// Ends with a newline so further statements can be appended to it.
    /// </summary>
    public const string CustomerTable = "CREATE TABLE [dbo].[Customer] ([Id] INTEGER PRIMARY KEY, [Name] TEXT, [City] TEXT);\n";

    /// <summary>
    /// With no keys, params yields an empty array, so PrimaryKeyFields is an empty list rather than
    /// null.
    /// </summary>
    public static Table NewTable(string name, string text = null, params string[] keys) =>
        new Table { Name = name, OwnerSchema = "dbo", Text = text, PrimaryKeyFields = keys.ToList() };

    /// <summary>
    /// The 32-digit hex GUID in front keeps names apart across tests. Only a path is built; no file
    /// is created.
    /// </summary>
    public static string TempFile(string name) => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "-" + name);
}
