/*
 * Loads two databases built by MadeUpDatabases (Create(false) as the left, Create(true) as the
 * right) through ProjectLoader, and checks each object kind, its generated script and the links
 * between loaded objects. Further tests check ObjectChangeSummary's per-category counts between
 * the two, the connection strings ProjectOpenInfo builds or takes, RecentHelper's recent-pair
 * list, round trips through .acdms files and clipboard text, and the ObjectsToLoad and
 * ObjectFilters load options. Each database is created in a using block, so it is disposed when
 * the test ends.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using AccdbMerge.Common;
using MssqlMerge.Data;
using Xunit;

public class OpenAndLoadTests
{
    [Fact]
    public void LoaderReadsEveryObjectKindWithItsTextAndColumns()
    {
        using (var database = MadeUpDatabases.Create(false))
        {
            // "Left" is the caption the loaded project gets; the right database loads as "Right"
            // below.
            var project = MadeUpDatabases.Load(database, "Left");

            Assert.Equal(new[] { "dbo", "sales" }, project.Schemas.Select(x => x.Name));
            Assert.Equal(new[] { "Customers", "Orders" }, project.Tables.Select(x => x.Name));
            var customers = project.Tables[0];
            Assert.Equal(new[] { "Id", "Name", "Created" }, customers.Columns.Select(x => x.Name));
            Assert.Equal(new[] { "int", "nvarchar(50)", "datetime" }, customers.Columns.Select(x => x.SqlType));
            // Id is an identity column with seed 1, matching IDENTITY(1, 1) in the script below.
            Assert.Equal((true, 1), (customers.Columns[0].IsIdentity, customers.Columns[0].SeedValue));
            Assert.Equal("DF_Customers_Created", customers.Columns[2].DefaultName);
            Assert.Equal(new[] { "Id" }, customers.PrimaryKeyFields);
            // Precision and scale are written with a space after the comma, as in the script.
            Assert.Equal("decimal(10, 2)", project.Tables[1].Columns[2].SqlType);
            // A table is compared by its CREATE TABLE script.
            Assert.Equal(string.Join(Environment.NewLine,
                "CREATE TABLE [dbo].[Customers] (",
                "    [Id] int IDENTITY(1, 1) NOT NULL,",
                "    [Name] nvarchar(50) NOT NULL,",
                "    [Created] datetime NULL DEFAULT (getdate()),",
                "    CONSTRAINT [PK_Customers] PRIMARY KEY CLUSTERED ([Id] ASC)",
                ")"), customers.Text);
            // A system-generated name is left out; Find searches the script line by line.
            Assert.EndsWith("    PRIMARY KEY CLUSTERED ([Id] ASC)" + Environment.NewLine + ")", project.Tables[1].Text);
            // Index 0 is the CREATE TABLE line, so index 2 is the Name column's line.
            Assert.Equal("    [Name] nvarchar(50) NOT NULL,", customers.DocumentLines.LineArray[2].Text);

            var view = Assert.Single(project.Queries);
            Assert.EndsWith("vOrders AS SELECT Id, Name FROM dbo.Customers", view.Text);
            Assert.Equal(new[] { "Id", "Name" }, view.Columns.Select(x => x.Name));
            // sp_shipped, shipped with the server, is skipped.
            Assert.Equal("pGetOrders", Assert.Single(project.StoredProcedures).Name);
            Assert.Equal("fTotal", Assert.Single(project.Functions).Name);

            var trigger = Assert.Single(project.Triggers);
            Assert.Equal("Orders", trigger.ParentName);
            // The trigger on Orders fires on insert and update, not delete.
            Assert.True(trigger.IsInsert && trigger.IsUpdate && !trigger.IsDelete);
            // Assert.Same shows the table's TriggerList holds the very object in project.Triggers.
            Assert.Same(trigger, Assert.Single(project.Tables[1].TriggerList));
            // DDL triggers load into their own list, apart from table triggers.
            Assert.Equal("trDdl", Assert.Single(project.DdlTriggers).Name);

            var index = Assert.Single(project.Indexes);
            // The text shown is the one compared.
            Assert.Equal("CREATE NONCLUSTERED INDEX [IX_Orders_Customer] ON [dbo].[Orders] ([CustomerId] DESC)"
                + " INCLUDE ([Total])", index.Text);
            // A unique constraint is scripted as an ALTER TABLE adding it to its table.
            Assert.Equal("ALTER TABLE [dbo].[Customers] ADD CONSTRAINT [UQ_Customers_Name]"
                + " UNIQUE NONCLUSTERED ([Name] ASC)", Assert.Single(project.UniqueConstraints).Text);
            Assert.Equal("CK_Orders_Total", Assert.Single(project.CheckConstraints).Name);
            Assert.Equal("Created", Assert.Single(project.DefaultConstraints).ColumnName);
            var foreignKey = Assert.Single(project.ForeignKeys);
            // The foreign key points at the loaded Customers object itself, and Customers lists
            // the key among its ReferencingKeys below.
            Assert.Same(customers, foreignKey.ReferencedTable);
            Assert.Equal((ForeignKey.CascadeAction.Cascade, "CustomerId"),
                (foreignKey.DeleteAction, foreignKey.ColumnPairs.Single().ParentColumnName));
            Assert.Same(foreignKey, Assert.Single(customers.ReferencingKeys));

            Assert.Equal(("Phone", 20), (Assert.Single(project.UdDataTypes).Name, project.UdDataTypes[0].Length));
            Assert.Equal("Id", Assert.Single(Assert.Single(project.UdTableTypes).Columns).Name);
            var sequence = Assert.Single(project.Sequences);
            // A bound past the range of long, as a numeric sequence's may be, loads too.
            Assert.Equal(("1000", true), (sequence.StartValue, sequence.MaxValue != null));
            Assert.Equal("OrderSchema", Assert.Single(project.XmlSchemaCollections).Name);
            var tracking = Assert.Single(project.TableChangeTrackings);
            // The change-tracking entry links to the loaded Orders table and holds its retention
            // as text.
            Assert.Equal((project.Tables[1], "3 DAYS"), (tracking.OwnerTable, tracking.RetentionText));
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
            // Each row prints left/right totals, the two new counts and the changed and unchanged
            // counts of one category.
            string Row(ProjectItemType category)
            {
                var s = ObjectChangeSummary.Compute(left, right, category, new Settings.TextDiffSettings());
                return $"{s.LeftTotal}/{s.RightTotal} new {s.Added}/{s.Removed} changed {s.Changed} unchanged {s.Unchanged}";
            }
            // Orders differs only in its primary key's system-generated name.
            Assert.Equal("2/3 new 0/1 changed 0 unchanged 2", Row(ProjectItemType.Tables));
            Assert.Equal("1/1 new 0/0 changed 1 unchanged 0", Row(ProjectItemType.Views));
            // The left has pGetOrders and fTotal and the right only one of them, so the left-only
            // one is the first new number and the other is unchanged.
            Assert.Equal("2/1 new 1/0 changed 0 unchanged 1", Row(ProjectItemType.ProceduresAndFunctions));
            Assert.Equal("1/1 new 0/0 changed 0 unchanged 1", Row(ProjectItemType.Triggers));
            // The right's IX_Orders_Customer is unique.
            Assert.Equal("1/1 new 0/0 changed 1 unchanged 0", Row(ProjectItemType.Indexes));
            Assert.Equal("1/1 new 0/0 changed 0 unchanged 1", Row(ProjectItemType.Keys));
            // Customers' default differs only in its system-generated name.
            Assert.Equal("1/1 new 0/0 changed 0 unchanged 1", Row(ProjectItemType.Defaults));
            // A -1 length is max.
            Assert.Equal("varchar(max)", right.Tables[2].Columns[1].SqlType);
        }
    }

    [Fact]
    public void OpenConnectionBuildsTheConnectionStringForEachAuthenticationOrTakesTheGivenOne()
    {
        var windows = new ProjectOpenInfo { ServerName = "srv", Database = "db", Authentication = Authentication.Windows };
        // Only the built ConnectionString is read back through SqlConnectionStringBuilder.
        var builder = new SqlConnectionStringBuilder(windows.OpenConnection(false, true).ConnectionString);
        // Windows Authentication sets integrated security with server and database from the
        // fields.
        Assert.Equal(("srv", "db", true), (builder.DataSource, builder.InitialCatalog, builder.IntegratedSecurity));

        var login = new ProjectOpenInfo { ServerName = "srv", Database = "db", Authentication = Authentication.SqlServer,
            UserName = "sa", Password = "pw" };
        builder = new SqlConnectionStringBuilder(login.OpenConnection(false, true).ConnectionString);
        // SQL Server Authentication turns integrated security off and carries user and password.
        Assert.Equal((false, "sa", "pw"), (builder.IntegratedSecurity, builder.UserID, builder.Password));

        // Without the database, the login's default database is used.
        builder = new SqlConnectionStringBuilder(login.OpenConnection(true, true).ConnectionString);
        Assert.Equal("", builder.InitialCatalog);

        // A given connection string wins over the other fields.
        var info = new ProjectOpenInfo { ServerName = "ignored", Database = "ignored",
            ConnString = "Data Source=srv2;Initial Catalog=db2;User ID=u;Password=p" };
        builder = new SqlConnectionStringBuilder(info.OpenConnection(false, true).ConnectionString);
        Assert.Equal(("srv2", "db2"), (builder.DataSource, builder.InitialCatalog));
        // The display name takes database and server from the given connection string, not from
        // the fields.
        Assert.Equal("db2 (srv2)", info.GetDisplayName());
    }

    [Fact]
    public void RecordingAPairPutsItFirstAndReplacesTheSamePair()
    {
        var list = new List<Settings.RecentPair>();
        var left = new ProjectOpenInfo { ServerName = "Srv1", Database = "A", Authentication = Authentication.SqlServer,
            UserName = "sa", Password = "secret" };
        var right = new ProjectOpenInfo { ServerName = "srv2", Database = "B" };
        // Record returns the recorded pair and puts it at the head of the list.
        RecentHelper.Record(list, left, right, new DateTime(2024, 1, 1));
        // The same databases with sides swapped make a second, distinct pair.
        RecentHelper.Record(list, right, left, new DateTime(2024, 1, 2));
        // The same databases again, spelled with other case and spaces: the old entry goes.
        var pair = RecentHelper.Record(list, new ProjectOpenInfo { ServerName = " SRV1 ", Database = "a" },
            new ProjectOpenInfo { ServerName = "SRV2", Database = "b " }, new DateTime(2024, 1, 3));
        // The third call matches the first pair once names are trimmed and case is ignored; it
        // replaces it, leaving two pairs, the swapped one second with "B" on the left.
        Assert.Equal((2, pair, "B"), (list.Count, list[0], list[1].Left.Database));
        // A password is kept only when the open asked to save passwords.
        Assert.Null(list[1].Right.Password);
        left.OpenedWithSavePasswords = true;
        // With the flag set the recorded left password is the one given.
        Assert.Equal("secret", RecentHelper.Record(list, left, right, DateTime.Now).Left.Password);

        // A pair opened by connection strings is recorded with their server, database and login.
        left = new ProjectOpenInfo { ConnString = "Data Source=srv1;Initial Catalog=A;User ID=sa;Password=secret" };
        right = new ProjectOpenInfo { ConnString = "Data Source=srv2;Initial Catalog=B;Integrated Security=True" };
        pair = RecentHelper.Record(list, left, right, DateTime.Now);
        // The caption is built from the parsed database, server and authentication; the password
        // is dropped and integrated security maps to Windows.
        Assert.Equal(("A (srv1, SQL Server Authentication)", "sa", (string)null, Authentication.Windows),
            (pair.LeftCaption, pair.Left.UserName, pair.Left.Password, pair.Right.Authentication));
        // Its stored connection string lacks the password, so opening the pair asks for it.
        Assert.Equal((true, false), (pair.Left.RequiresPassword, pair.Right.RequiresPassword));
        left.OpenedWithSavePasswords = true;
        pair = RecentHelper.Record(list, left, right, DateTime.Now);
        // Once saving is allowed, the stored connection string carries the password again.
        Assert.Equal("secret", new SqlConnectionStringBuilder(pair.Left.GetConnectionString()).Password);
        Assert.False(pair.Left.RequiresPassword);

        // The list keeps at most twenty pairs, the newest first.
        for (var i = 0; i < 25; i++)
            RecentHelper.Record(list, new ProjectOpenInfo { ServerName = "s", Database = "db" + i }, right, DateTime.Now);
        // 25 distinct pairs (db0 to db24) are added; the list keeps twenty, so db24 leads and db5
        // is the oldest left, with db0 to db4 and the earlier pairs dropped.
        Assert.Equal((20, "db24", "db5"), (list.Count, list[0].Left.Database, list[19].Left.Database));
    }

    [Fact]
    public void AConnectionSavedToAnAcdmsFileLoadsBackWithoutAnUnsavedPassword()
    {
        // The finally block deletes the file whatever the assertions do.
        var path = TestData.TempFile("c.acdms");
        try
        {
            var info = new ProjectOpenInfo { ServerName = "srv", Database = "db",
                Authentication = Authentication.SqlServer, UserName = "u", Password = "p" };
            // The false argument saves the file without the password, as the null read back shows.
            Acdms.FromOpenInfo(info, false).Save(path);
            var loaded = Acdms.Load(path).ToOpenInfo();
            Assert.Equal(("srv", "db", Authentication.SqlServer, "u", (string)null),
                (loaded.ServerName, loaded.Database, loaded.Authentication, loaded.UserName, loaded.Password));
            // A connection loaded from a file remembers that file's path.
            Assert.Equal(path, loaded.FilePath);

            // Saving with true keeps the password in the file.
            Acdms.FromOpenInfo(info, true).Save(path);
            Assert.Equal("p", Acdms.Load(path).ToOpenInfo().Password);

            // Windows Authentication keeps no user: the file reads back as Windows.
            Acdms.FromOpenInfo(new ProjectOpenInfo { ServerName = "srv", Database = "db", UserName = "ignored" },
                true).Save(path);
            Assert.Equal(Authentication.Windows, Acdms.Load(path).ToOpenInfo().Authentication);

            // The path in the clipboard, quoted as Explorer copies it, opens the file's connection.
            Assert.Equal("srv", ProjectOpenInfo.FromClipboardText("\"" + path + "\"\r\n").ServerName);

            // A connection opened by connection string keeps its server, database and login.
            Acdms.FromOpenInfo(new ProjectOpenInfo
                { ConnString = "Data Source=srv2;Initial Catalog=db2;User ID=u2;Password=p2" }, true).Save(path);
            loaded = Acdms.Load(path).ToOpenInfo();
            Assert.Equal(("srv2", "db2", Authentication.SqlServer, "u2", "p2"),
                (loaded.ServerName, loaded.Database, loaded.Authentication, loaded.UserName, loaded.Password));
        }
        finally
        {
            // File.Delete does not throw when the file is absent.
            System.IO.File.Delete(path);
        }
    }

    [Fact]
    public void ClipboardTextOpensAConnectionStringAndNothingElse()
    {
        // Surrounding blanks are trimmed and the rest becomes ConnString as given.
        Assert.Equal("Server=srv;Database=db", ProjectOpenInfo.FromClipboardText(" Server=srv;Database=db ").ConnString);
        // Plain words give null.
        Assert.Null(ProjectOpenInfo.FromClipboardText("just some words"));
        // A lone Database key is not taken as a connection string.
        Assert.Null(ProjectOpenInfo.FromClipboardText("Database=db"));
        // A path to a file that does not exist gives null.
        Assert.Null(ProjectOpenInfo.FromClipboardText("C:\\missing\\file.acdms"));
    }

    [Fact]
    public void ACategoryTheOpenInfoDoesNotAskForStaysEmpty()
    {
        using (var database = MadeUpDatabases.Create(false))
        {
            // ObjectsToLoad names the only categories to read.
            var project = new Project { OpenInfo = new StandInOpenInfo(database, "Left")
                { ObjectsToLoad = new List<ProjectItemType> { ProjectItemType.Tables, ProjectItemType.Triggers } } };
            ProjectLoader.Load(project);
            Assert.Equal(2, project.Tables.Count);
            Assert.Single(project.Triggers);
            // The database holds a view and an index, as the first test shows, yet they stay empty
            // because their categories were not asked for.
            Assert.Empty(project.Queries);
            Assert.Empty(project.Indexes);
        }
    }

    [Fact]
    public void ANameFilterKeepsOnlyMatchingObjectsAndWhatFollowsThem()
    {
        using (var database = MadeUpDatabases.Create(false))
        {
            // "%ORD?RS" keeps Orders and drops Customers although its letters are upper case, and
            // "p*" keeps pGetOrders but not fTotal.
            var filters = new Dictionary<ProjectItemType, string> { [ProjectItemType.Tables] = "%ORD?RS",
                [ProjectItemType.ProceduresAndFunctions] = "p*", [ProjectItemType.Views] = "NULL" };
            var project = new Project { OpenInfo = new StandInOpenInfo(database, "Left") { ObjectFilters = filters } };
            ProjectLoader.Load(project);
            Assert.Equal("Orders", Assert.Single(project.Tables).Name);
            // The Orders index survives because its table passes the filter.
            Assert.Equal("IX_Orders_Customer", Assert.Single(project.Indexes).Name);
            Assert.Equal("pGetOrders", Assert.Single(project.StoredProcedures).Name);
            Assert.Empty(project.Functions);
            // The view still loads under the "NULL" filter text.
            Assert.Single(project.Queries);
        }
    }
}
