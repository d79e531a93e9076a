using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using AccdbMerge.Common;
using GarmeZo.Data;
using MssqlMerge.Data;
using SqlServerStandIn;
using Xunit;

/// <summary>
/// A ProjectOpenInfo whose connections go to a stand-in database instead of SQL Server; other
/// tests may use it to hand the stand-in to code that opens its connection through the open info.
/// </summary>
public class StandInOpenInfo : ProjectOpenInfo
{
    readonly CatalogDatabase database;

    public StandInOpenInfo(CatalogDatabase database, string name)
    {
        this.database = database;
        Database = name;
        ServerName = "standin";
    }

    internal override DbConnection OpenConnection(bool p0 = false, bool p1 = false, IProjectActions p2 = null)
        => p1 ? database.CreateConnection() : database.OpenConnection();
}

/// <summary>
/// Two small made-up databases that differ: the right one has the added table Products, a changed
/// view vOrders and no procedure pGetOrders.
/// </summary>
public static class MadeUpDatabases
{
    const string Common = @"
CREATE TABLE dbo.Customers (Id INTEGER PRIMARY KEY, Name TEXT NOT NULL, Created TEXT);
CREATE TABLE dbo.Orders (Id INTEGER PRIMARY KEY, CustomerId INTEGER, Total NUMERIC);
INSERT INTO sys.schemas (schema_id, name, principal_id) VALUES (5, 'sales', 1), (16384, 'db_owner', 1);
INSERT INTO sys.objects (object_id, name, type) VALUES
 (101, 'Customers', 'U'), (102, 'Orders', 'U'), (201, 'vOrders', 'V'), (302, 'fTotal', 'FN'), (401, 'trOrders', 'TR');
INSERT INTO sys.objects (object_id, name, type, is_ms_shipped) VALUES (999, 'sp_shipped', 'P', 1);
INSERT INTO sys.columns (object_id, column_id, name, user_type_id, max_length, precision, scale, is_nullable, is_identity, default_object_id) VALUES
 (101, 1, 'Id', 56, 4, 10, 0, 0, 1, 0), (101, 2, 'Name', 231, 100, 0, 0, 0, 0, 0), (101, 3, 'Created', 61, 8, 23, 3, 1, 0, 501),
 (102, 1, 'Id', 56, 4, 10, 0, 0, 0, 0), (102, 2, 'CustomerId', 56, 4, 10, 0, 1, 0, 0), (102, 3, 'Total', 106, 9, 10, 2, 1, 0, 0),
 (201, 1, 'Id', 56, 4, 10, 0, 0, 0, 0), (201, 2, 'Name', 231, 100, 0, 0, 0, 0, 0);
INSERT INTO sys.identity_columns (object_id, column_id, seed_value, increment_value) VALUES (101, 1, 1, 1);
INSERT INTO sys.default_constraints (object_id, name, parent_object_id, parent_column_id, definition) VALUES (501, 'DF_Customers_Created', 101, 3, '(getdate())');
INSERT INTO sys.check_constraints (object_id, name, parent_object_id, parent_column_id, definition) VALUES (502, 'CK_Orders_Total', 102, 3, '([Total]>=(0))');
INSERT INTO sys.indexes (object_id, index_id, name, type, is_unique, is_primary_key) VALUES
 (101, 1, 'PK_Customers', 1, 1, 1), (102, 1, 'PK_Orders', 1, 1, 1), (102, 2, 'IX_Orders_Customer', 2, 0, 0);
INSERT INTO sys.key_constraints (object_id, name, parent_object_id, type, unique_index_id) VALUES (503, 'PK_Customers', 101, 'PK', 1), (504, 'PK_Orders', 102, 'PK', 1);
INSERT INTO sys.index_columns (object_id, index_id, index_column_id, column_id, key_ordinal, is_descending_key, is_included_column) VALUES
 (101, 1, 1, 1, 1, 0, 0), (102, 1, 1, 1, 1, 0, 0), (102, 2, 1, 2, 1, 1, 0), (102, 2, 2, 3, 0, 0, 1);
INSERT INTO sys.foreign_keys (object_id, name, parent_object_id, referenced_object_id, delete_referential_action) VALUES (505, 'FK_Orders_Customers', 102, 101, 1);
INSERT INTO sys.foreign_key_columns (constraint_object_id, constraint_column_id, parent_object_id, parent_column_id, referenced_object_id, referenced_column_id)
 VALUES (505, 1, 102, 2, 101, 1);
INSERT INTO sys.triggers (object_id, name, parent_class, parent_id) VALUES (401, 'trOrders', 1, 102), (402, 'trDdl', 0, 0);
INSERT INTO sys.trigger_events (object_id, type_desc) VALUES (401, 'INSERT'), (401, 'UPDATE'), (402, 'CREATE_TABLE');
INSERT INTO sys.sql_modules (object_id, definition) VALUES
 (302, 'CREATE FUNCTION dbo.fTotal() RETURNS INT AS BEGIN RETURN 1 END'),
 (401, 'CREATE TRIGGER dbo.trOrders ON dbo.Orders AFTER INSERT, UPDATE AS SET NOCOUNT ON'),
 (402, 'CREATE TRIGGER trDdl ON DATABASE FOR CREATE_TABLE AS PRINT 1');
INSERT INTO sys.types (user_type_id, system_type_id, name, schema_id, max_length, is_nullable, is_user_defined) VALUES (257, 231, 'Phone', 1, 40, 1, 1);
INSERT INTO sys.types (user_type_id, system_type_id, name, schema_id, is_user_defined, is_table_type) VALUES (258, 243, 'IdList', 1, 1, 1);
INSERT INTO sys.table_types (user_type_id, type_table_object_id, name) VALUES (258, 601, 'IdList');
INSERT INTO sys.columns (object_id, column_id, name, user_type_id, max_length, is_nullable) VALUES (601, 1, 'Id', 56, 4, 0);
INSERT INTO sys.sequences (object_id, name, start_value, increment, cache_size) VALUES (701, 'OrderNumbers', 1000, 5, 50);
INSERT INTO sys.xml_schema_collections (xml_collection_id, name) VALUES (65536, 'OrderSchema');
INSERT INTO sys.change_tracking_databases (database_id, retention_period) VALUES (1, 3);
INSERT INTO sys.change_tracking_tables (object_id) VALUES (102);
";

    const string Left = @"
INSERT INTO sys.objects (object_id, name, type) VALUES (301, 'pGetOrders', 'P');
INSERT INTO sys.sql_modules (object_id, definition) VALUES
 (201, 'CREATE VIEW dbo.vOrders AS SELECT Id, Name FROM dbo.Customers'),
 (301, 'CREATE PROCEDURE dbo.pGetOrders AS SELECT * FROM dbo.Orders');
";

    const string Right = @"
CREATE TABLE dbo.Products (Id INTEGER PRIMARY KEY, Title TEXT);
INSERT INTO sys.objects (object_id, name, type) VALUES (103, 'Products', 'U');
INSERT INTO sys.columns (object_id, column_id, name, user_type_id, max_length, is_nullable) VALUES (103, 1, 'Id', 56, 4, 0), (103, 2, 'Title', 167, -1, 1);
INSERT INTO sys.sql_modules (object_id, definition) VALUES
 (201, 'CREATE VIEW dbo.vOrders AS SELECT Id, Name FROM dbo.Customers WHERE Name IS NOT NULL');
";

    public static CatalogDatabase Create(bool right)
    {
        var database = new CatalogDatabase();
        database.Execute(Common + (right ? Right : Left));
        return database;
    }

    /// <summary>
    /// Loads the made-up database of one side through its open info, as the program does.
    /// </summary>
    public static Project Load(CatalogDatabase database, string name)
    {
        var project = new Project { OpenInfo = new StandInOpenInfo(database, name) };
        ProjectLoader.Load(project);
        return project;
    }
}

public class OpenAndLoadTests
{
    [Fact]
    public void LoaderReadsEveryObjectKindWithItsTextAndColumns()
    {
        using (var database = MadeUpDatabases.Create(false))
        {
            var project = MadeUpDatabases.Load(database, "Left");

            Assert.Equal(new[] { "dbo", "sales" }, project.Schemas.Select(x => x.Name));
            Assert.Equal(new[] { "Customers", "Orders" }, project.Tables.Select(x => x.Name));
            var customers = project.Tables[0];
            Assert.Equal("[dbo].[Customers]", customers.BracketName);
            Assert.Equal(new[] { "Id", "Name", "Created" }, customers.Columns.Select(x => x.Name));
            Assert.Equal(new[] { "int", "nvarchar(50)", "datetime" }, customers.Columns.Select(x => x.SqlType));
            Assert.True(customers.Columns[0].IsIdentity);
            Assert.Equal(1, customers.Columns[0].SeedValue);
            Assert.False(customers.Columns[1].IsNullable);
            Assert.Equal("DF_Customers_Created", customers.Columns[2].DefaultName);
            Assert.Equal("PK_Customers", customers.PrimaryKeyName);
            Assert.Equal(new[] { "Id" }, customers.PrimaryKeyFields);
            Assert.Equal("decimal(10, 2)", project.Tables[1].Columns[2].SqlType);

            var view = Assert.Single(project.Queries);
            Assert.Equal("CREATE VIEW dbo.vOrders AS SELECT Id, Name FROM dbo.Customers", view.Text);
            Assert.Equal(new[] { "Id", "Name" }, view.Columns.Select(x => x.Name));
            var procedure = Assert.Single(project.StoredProcedures);
            Assert.Equal("pGetOrders", procedure.Name);
            Assert.Equal(ProjectItemType.Procedure, procedure.ProjectItemType);
            Assert.StartsWith("CREATE PROCEDURE", procedure.Text);
            Assert.Equal("fTotal", Assert.Single(project.Functions).Name);

            var trigger = Assert.Single(project.Triggers);
            Assert.Equal("Orders", trigger.ParentName);
            Assert.True(trigger.IsInsert && trigger.IsUpdate && !trigger.IsDelete);
            Assert.StartsWith("CREATE TRIGGER dbo.trOrders", trigger.Text);
            Assert.Same(trigger, Assert.Single(project.Tables[1].TriggerList));
            Assert.Equal("trDdl", Assert.Single(project.DdlTriggers).Name);

            var index = Assert.Single(project.Indexes);
            Assert.Equal("CREATE NONCLUSTERED INDEX [IX_Orders_Customer] ON [dbo].[Orders] ([CustomerId] DESC) INCLUDE ([Total])", index.DiffText);
            Assert.Equal("CK_Orders_Total", Assert.Single(project.CheckConstraints).Name);
            Assert.Equal("Created", Assert.Single(project.DefaultConstraints).ColumnName);
            var foreignKey = Assert.Single(project.ForeignKeys);
            Assert.Same(customers, foreignKey.ReferencedTable);
            Assert.Equal(ForeignKey.CascadeAction.Cascade, foreignKey.DeleteAction);
            Assert.Equal("CustomerId", foreignKey.ColumnPairs.Single().ParentColumnName);
            Assert.Same(foreignKey, Assert.Single(customers.ReferencingKeys));

            Assert.Equal("Phone", Assert.Single(project.UdDataTypes).Name);
            Assert.Equal(20, project.UdDataTypes[0].Length);
            Assert.Equal("Id", Assert.Single(Assert.Single(project.UdTableTypes).Columns).Name);
            var sequence = Assert.Single(project.Sequences);
            Assert.Equal(1000, sequence.StartValue);
            Assert.Equal(50, sequence.CacheSize);
            Assert.Equal("OrderSchema", Assert.Single(project.XmlSchemaCollections).Name);
            var tracking = Assert.Single(project.TableChangeTrackings);
            Assert.Same(project.Tables[1], tracking.OwnerTable);
            Assert.Equal("3 DAYS", tracking.RetentionText);
        }
    }

    [Fact]
    public void CountsPerCategoryShowTheAddedTableTheChangedViewAndTheDroppedProcedure()
    {
        using (var leftDatabase = MadeUpDatabases.Create(false))
        using (var rightDatabase = MadeUpDatabases.Create(true))
        {
            var left = MadeUpDatabases.Load(leftDatabase, "Left");
            var right = MadeUpDatabases.Load(rightDatabase, "Right");
            var options = new Settings.TextDiffSettings();
            string Row(ProjectItemType category)
            {
                var s = ObjectChangeSummary.Compute(left, right, category, options);
                return $"{s.LeftTotal}/{s.RightTotal} new {s.Added}/{s.Removed} changed {s.Changed} unchanged {s.Unchanged}";
            }
            Assert.Equal("2/3 new 0/1 changed 0 unchanged 2", Row(ProjectItemType.Tables));
            Assert.Equal("1/1 new 0/0 changed 1 unchanged 0", Row(ProjectItemType.Views));
            Assert.Equal("2/1 new 1/0 changed 0 unchanged 1", Row(ProjectItemType.ProceduresAndFunctions));
            Assert.Equal("1/1 new 0/0 changed 0 unchanged 1", Row(ProjectItemType.Triggers));
            Assert.Equal("1/1 new 0/0 changed 0 unchanged 1", Row(ProjectItemType.Indexes));
            Assert.Equal("1/1 new 0/0 changed 0 unchanged 1", Row(ProjectItemType.ForeignKeys));
            Assert.Equal("1/1 new 0/0 changed 0 unchanged 1", Row(ProjectItemType.Defaults));
            Assert.Equal("0/0 new 0/0 changed 0 unchanged 0", Row(ProjectItemType.Keys));
        }
    }

    [Fact]
    public void DefinitionsCompareUnderTheTextDiffOptions()
    {
        const string a = "CREATE VIEW v AS\r\n  SELECT  1;\r\n";
        const string b = "create view V as\n\nselect 1";
        Assert.NotEqual(ObjectChangeSummary.Normalize(a, new Settings.TextDiffSettings()), ObjectChangeSummary.Normalize(b, new Settings.TextDiffSettings()));
        var options = new Settings.TextDiffSettings { CaseInsensitive = true, WhitespaceInsensitive = true, EmptyLineInsensitive = true, TrimTrailingSemicolon = true };
        Assert.Equal(ObjectChangeSummary.Normalize(a, options), ObjectChangeSummary.Normalize(b, options));
    }

    [Fact]
    public void OpenConnectionBuildsTheConnectionStringForEachAuthentication()
    {
        var windows = new ProjectOpenInfo { ServerName = "srv", Database = "db", Authentication = Authentication.Windows };
        var builder = new SqlConnectionStringBuilder(windows.OpenConnection(false, true).ConnectionString);
        Assert.Equal("srv", builder.DataSource);
        Assert.Equal("db", builder.InitialCatalog);
        Assert.True(builder.IntegratedSecurity);

        var login = new ProjectOpenInfo { ServerName = "srv", Database = "db", Authentication = Authentication.SqlServer, UserName = "sa", Password = "pw" };
        builder = new SqlConnectionStringBuilder(login.OpenConnection(false, true).ConnectionString);
        Assert.False(builder.IntegratedSecurity);
        Assert.Equal("sa", builder.UserID);
        Assert.Equal("pw", builder.Password);

        // Without the database, the login's default database is used.
        builder = new SqlConnectionStringBuilder(login.OpenConnection(true, true).ConnectionString);
        Assert.Equal("", builder.InitialCatalog);
    }

    [Fact]
    public void OpenConnectionUsesTheGivenConnectionStringOverTheOtherFields()
    {
        var info = new ProjectOpenInfo { ServerName = "ignored", Database = "ignored", ConnString = "Data Source=srv2;Initial Catalog=db2;User ID=u;Password=p" };
        var builder = new SqlConnectionStringBuilder(info.OpenConnection(false, true).ConnectionString);
        Assert.Equal("srv2", builder.DataSource);
        Assert.Equal("db2", builder.InitialCatalog);
        Assert.Equal("u", builder.UserID);
        Assert.Equal("db2 (srv2)", info.GetDisplayName());
    }

    [Fact]
    public void RecordingAPairPutsItFirstAndReplacesTheSamePair()
    {
        var list = new List<Settings.RecentPair>();
        var left = new ProjectOpenInfo { ServerName = "Srv1", Database = "A", Authentication = Authentication.SqlServer, UserName = "sa", Password = "secret" };
        var right = new ProjectOpenInfo { ServerName = "srv2", Database = "B" };
        RecentHelper.Record(list, left, right, new DateTime(2024, 1, 1));
        RecentHelper.Record(list, right, left, new DateTime(2024, 1, 2));
        // The same databases again, spelled with other case and spaces: the old entry goes.
        var pair = RecentHelper.Record(list, new ProjectOpenInfo { ServerName = " SRV1 ", Database = "a" }, new ProjectOpenInfo { ServerName = "SRV2", Database = "b " }, new DateTime(2024, 1, 3));
        Assert.Equal(2, list.Count);
        Assert.Same(pair, list[0]);
        Assert.Equal("B", list[1].Left.Database);
        // A password is kept only when the open asked to save passwords.
        Assert.Null(list[1].Right.Password);
        left.OpenedWithSavePasswords = true;
        Assert.Equal("secret", RecentHelper.Record(list, left, right, DateTime.Now).Left.Password);
    }

    [Fact]
    public void APairOpenedByConnectionStringsIsRecordedWithItsServerAndDatabase()
    {
        var list = new List<Settings.RecentPair>();
        var left = new ProjectOpenInfo { ConnString = "Data Source=srv1;Initial Catalog=A;User ID=sa;Password=secret" };
        var right = new ProjectOpenInfo { ConnString = "Data Source=srv2;Initial Catalog=B;Integrated Security=True" };
        var pair = RecentHelper.Record(list, left, right, DateTime.Now);
        Assert.Equal("A (srv1, SQL Server Authentication)", pair.LeftCaption);
        Assert.Equal(("sa", (string)null), (pair.Left.UserName, pair.Left.Password));
        Assert.Equal("", new SqlConnectionStringBuilder(pair.Left.GetConnectionString()).Password);
        Assert.Equal(Authentication.Windows, pair.Right.Authentication);
        left.OpenedWithSavePasswords = true;
        pair = RecentHelper.Record(list, left, right, DateTime.Now);
        Assert.Single(list);
        Assert.Equal("secret", new SqlConnectionStringBuilder(pair.Left.GetConnectionString()).Password);
    }

    [Fact]
    public void TheRecentListKeepsAtMostTwentyPairs()
    {
        var list = new List<Settings.RecentPair>();
        for (var i = 0; i < 25; i++)
            RecentHelper.Record(list, new ProjectOpenInfo { ServerName = "s", Database = "db" + i }, new ProjectOpenInfo { ServerName = "s", Database = "x" }, DateTime.Now);
        Assert.Equal(20, list.Count);
        Assert.Equal("db24", list[0].Left.Database);
        Assert.Equal("db5", list[19].Left.Database);
    }

    [Fact]
    public void AConnectionSavedToAnAcdmsFileLoadsBackWithoutAnUnsavedPassword()
    {
        var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".acdms");
        try
        {
            var info = new ProjectOpenInfo { ServerName = "srv", Database = "db", Authentication = Authentication.SqlServer, UserName = "u", Password = "p" };
            Acdms.FromOpenInfo(info, false).Save(path);
            var loaded = Acdms.Load(path).ToOpenInfo();
            Assert.Equal(("srv", "db", Authentication.SqlServer, "u", (string)null), (loaded.ServerName, loaded.Database, loaded.Authentication, loaded.UserName, loaded.Password));
            Assert.Equal(path, loaded.FilePath);

            Acdms.FromOpenInfo(info, true).Save(path);
            Assert.Equal("p", Acdms.Load(path).ToOpenInfo().Password);

            // Windows Authentication keeps no user: the file reads back as Windows.
            Acdms.FromOpenInfo(new ProjectOpenInfo { ServerName = "srv", Database = "db", UserName = "ignored" }, true).Save(path);
            Assert.Equal(Authentication.Windows, Acdms.Load(path).ToOpenInfo().Authentication);

            // The path in the clipboard, quoted as Explorer copies it, opens the file's connection.
            Assert.Equal("srv", ProjectOpenInfo.FromClipboardText("\"" + path + "\"\r\n").ServerName);
        }
        finally
        {
            System.IO.File.Delete(path);
        }
    }

    [Fact]
    public void ClipboardTextOpensAConnectionStringAndNothingElse()
    {
        Assert.Equal("Server=srv;Database=db", ProjectOpenInfo.FromClipboardText(" Server=srv;Database=db ").ConnString);
        Assert.Null(ProjectOpenInfo.FromClipboardText("just some words"));
        Assert.Null(ProjectOpenInfo.FromClipboardText("Database=db"));
        Assert.Null(ProjectOpenInfo.FromClipboardText("C:\\missing\\file.acdms"));
    }

    [Fact]
    public void ATableIsComparedByItsCreateTableScript()
    {
        using (var database = MadeUpDatabases.Create(false))
        {
            var customers = MadeUpDatabases.Load(database, "Left").Tables[0];
            Assert.Equal(string.Join(Environment.NewLine,
                "CREATE TABLE [dbo].[Customers] (",
                "    [Id] int IDENTITY(1, 1) NOT NULL,",
                "    [Name] nvarchar(50) NOT NULL,",
                "    [Created] datetime NULL CONSTRAINT [DF_Customers_Created] DEFAULT (getdate()),",
                "    CONSTRAINT [PK_Customers] PRIMARY KEY CLUSTERED ([Id] ASC)",
                ")"), customers.Text);
        }
    }

    [Fact]
    public void ACategoryTheOpenInfoDoesNotAskForStaysEmpty()
    {
        using (var database = MadeUpDatabases.Create(false))
        {
            var project = new Project { OpenInfo = new StandInOpenInfo(database, "Left") { ObjectsToLoad = new List<ProjectItemType> { ProjectItemType.Tables, ProjectItemType.Triggers } } };
            ProjectLoader.Load(project);
            Assert.Equal(2, project.Tables.Count);
            Assert.Single(project.Triggers);
            Assert.Empty(project.Queries);
            Assert.Empty(project.GetItems(ProjectItemType.ProceduresAndFunctions));
            Assert.Empty(project.Indexes);
            Assert.Empty(project.ForeignKeys);
        }
    }

    [Fact]
    public void LoaderSkipsObjectsShippedWithTheServer()
    {
        using (var database = MadeUpDatabases.Create(true))
        {
            var project = MadeUpDatabases.Load(database, "Right");
            Assert.Empty(project.StoredProcedures);
            Assert.Equal(new[] { "Customers", "Orders", "Products" }, project.Tables.Select(x => x.Name));
            Assert.Equal("varchar(max)", project.Tables[2].Columns[1].SqlType);
        }
    }
}
