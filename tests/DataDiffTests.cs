/*
 * Tests row matching, paging, merge scripting and applying, ID remapping of related tables,
 * export, and script batching on two Customer tables that the base class builds from the
 * constructor's scripts and reaches through the left and right connections. Compare reads both
 * tables keyed on Id and returns the matched rows. Most tests feed those rows into PageCache or
 * MergeModel, apply the result and call Compare again to see which rows now match. LoadedTables
 * fills a separate catalog with generated system-table rows, so the foreign-key tests get loaded
 * tables with known parents and children. xUnit runs the constructor anew for every test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Data.Sqlite;
using Xunit;

public class DataDiffTests : StandInPair
{
    /// <summary>
    /// Matched on Id, row 1 is equal, row 2 differs in City, row 3 differs in Name only by case and
    /// a trailing space, row 4 is only on the left and row 5 only on the right, with the same name
    /// and city as left row 4.
    /// </summary>
    public DataDiffTests() : base(
        TestData.CustomerTable + "INSERT INTO [dbo].[Customer] VALUES (1, 'Anna', 'Berlin'), (2, 'Bert', 'Hamburg'),"
            + " (3, 'Carl', 'Munich'), (4, 'Dora', 'Bonn')",
        TestData.CustomerTable + "INSERT INTO [dbo].[Customer] VALUES (1, 'Anna', 'Berlin'), (2, 'Bert', 'Bremen'),"
            + " (3, 'CARL ', 'Munich'), (5, 'Dora', 'Bonn')")
    {
    }

    /// <summary>
    /// The single key column passed to most reads and merges below.
    /// </summary>
    static List<string> Keys = new List<string> { "Id" };
    /// <summary>
    /// The columns of the Customer table in the order the merge scripts list them.
    /// </summary>
    static readonly string[] Columns = { "Id", "Name", "City" };

    /// <summary>
    /// Reads a whole table keyed on Id and returns each row's values as an object array, for plain
    /// comparisons in assertions.
    /// </summary>
    static List<object[]> Rows(DbConnection connection, string table) =>
        DataTableRecordSet.Read(connection, table, null, Keys).Table.Rows.Cast<DataRow>().Select(r => r.ItemArray).ToList();

    /// <summary>
    /// Reads both Customer tables afresh on each call, so a call after a merge or delete sees the
    /// data as written.
    /// </summary>
    List<DataDiffRow> Compare(bool ignoreCase = false, bool ignoreWhitespace = false)
    {
        var comparison = new DataRecordSetComparison(
            DataTableRecordSet.Read(left, "dbo.Customer", null, Keys),
            DataTableRecordSet.Read(right, "dbo.Customer", null, Keys))
        {
            IgnoreCase = ignoreCase,
            IgnoreWhitespace = ignoreWhitespace,
        };
        return comparison.Compare();
    }

    [Fact]
    public void RowsMatchByKeyAndGetTheirStatesUnderTheCaseAndWhitespaceOptions()
    {
        var rows = Compare();

        // Keys are strings and come out in key order, 1 to 5, across both sides.
        Assert.Equal(new[] { "1", "2", "3", "4", "5" }, rows.Select(r => r.Key));
        // A row whose key changed is new on both sides: its old key on the left, its new one on the right.
        Assert.Equal(new[] { DataDiffRowState.Unchanged, DataDiffRowState.Changed, DataDiffRowState.Changed,
            DataDiffRowState.LeftNew, DataDiffRowState.RightNew }, rows.Select(r => r.State));
        // Only City, the third column, differs in row 2.
        Assert.Equal(new[] { false, false, true }, rows[1].ChangedColumns);
        // A row on one side only has no values for the other side: Right is null for row 4 and
        // Left for row 5.
        Assert.Null(rows[3].Right);
        Assert.Null(rows[4].Left);

        // Case and whitespace options make strings equal only together here ('Carl' vs 'CARL ').
        Assert.Equal(DataDiffRowState.Changed, Compare(ignoreCase: true)[2].State);
        Assert.Equal(DataDiffRowState.Changed, Compare(ignoreWhitespace: true)[2].State);
        Assert.Equal(DataDiffRowState.Unchanged, Compare(ignoreCase: true, ignoreWhitespace: true)[2].State);
    }

    [Fact]
    public void KeysOfDifferentCountsCannotMatch()
    {
        // The right side is keyed on two columns and the left on one, so the comparison cannot
        // pair keys and Compare throws.
        var comparison = new DataRecordSetComparison(
            DataTableRecordSet.Read(left, "dbo.Customer", null, Keys),
            DataTableRecordSet.Read(right, "dbo.Customer", null, new List<string> { "Id", "Name" }));
        Assert.Throws<InvalidOperationException>(() => comparison.Compare());
    }

    [Fact]
    public void PagesCutTheFilteredRows()
    {
        var rows = Compare();
        // Five rows at two per page give three pages, the last holding only row 5.
        var all = new PageCache(rows, 2);
        Assert.Equal(3, all.TotalPages);
        // Pages are numbered from 0, so page 1 holds rows 3 and 4.
        Assert.Equal(new[] { "3", "4" }, all.GetPage(1).Select(r => r.Key));
        // A page past the last gives an empty list rather than an exception.
        Assert.Empty(all.GetPage(3));
        // Page 0 holds rows 1 and 2, and only row 2 is changed; Count covers all pages, where rows
        // 2 and 3 are changed.
        Assert.Equal(1, all.CountOnPage(0, DataDiffRowState.Changed));
        Assert.Equal(2, all.Count(DataDiffRowState.Changed));

        var newAndChanged = new PageCache(rows, 2, AccdbMerge.ViewModel.ItemListDiffType.NewAndChanged);
        // The NewAndChanged filter drops the unchanged row 1 before paging.
        Assert.Equal(new[] { "2", "3", "4", "5" }, newAndChanged.Rows.Select(r => r.Key));
        // With no rows there is still one, empty, page.
        Assert.Equal(1, new PageCache(new List<DataDiffRow>(), 2).TotalPages);
    }

    [Fact]
    public void MergeToRightScriptsTheSelectedRowsWithParameters()
    {
        // An extra left-only row that neither database holds, with a quote in its name and a null
        // city, to check escaping and NULL.
        var emil = new DataDiffRow { Key = "6", Left = new object[] { 6L, "Emil's", DBNull.Value },
            State = DataDiffRowState.LeftNew };
        // Row 1 is unchanged and left out; row 5 is new on the right, and merging to the right
        // without delete writes nothing for it, so four statements follow.
        var model = MergeModel.ForDataMerge("dbo.Customer", Columns, Keys,
            Compare().Where(r => r.Key != "1").Append(emil), toRight: true, delete: false, updateOnlyChanged: true);

        // The script holds the values, so that it runs by itself; the run sends them as parameters, NULL as it is.
        var script = model.BuildScript(null).Split(Environment.NewLine);
        // With updateOnlyChanged each UPDATE sets only the changed columns (City for row 2, Name
        // for row 3), strings go as N literals with quotes doubled, and DBNull goes as NULL.
        Assert.Equal(new[]
        {
            "-- [dbo].[Customer]: 4 row(s)",
            "UPDATE [dbo].[Customer] SET [City] = N'Hamburg' WHERE [Id] = 2;",
            "UPDATE [dbo].[Customer] SET [Name] = N'Carl' WHERE [Id] = 3;",
            "INSERT INTO [dbo].[Customer] ([Id], [Name], [City]) VALUES (4, N'Dora', N'Bonn');",
            "INSERT INTO [dbo].[Customer] ([Id], [Name], [City]) VALUES (6, N'Emil''s', NULL);",
        }, script);
        // A timestamp with seven fractional digits is written in full by default but with three
        // digits for a datetime column.
        var time = new DateTime(2024, 2, 29, 13, 14, 15).AddTicks(1234567);
        Assert.Equal(("'2024-02-29T13:14:15.1234567'", "'2024-02-29T13:14:15.123'"),
            (MergeModel.Literal(time), MergeModel.Literal(time, MssqlMerge.Data.DataType.datetime)));
        // A value goes as its column's type: on SQL Server a datetime2 keeps its precision, a text column takes varchar.
        var command = new System.Data.SqlClient.SqlCommand();
        // The type for the City parameter is read from the right table rather than given by hand.
        DataTableRecordSet.AddParameters(command, new Dictionary<string, object> { ["@p0"] = DateTime.Now, ["@p1"] = "Bonn" },
            new Dictionary<string, MssqlMerge.Data.DataType> { ["@p0"] = MssqlMerge.Data.DataType.datetime2,
                ["@p1"] = DataTableRecordSet.Read(right, "dbo.Customer", null, Keys).ColumnTypes["City"] });
        Assert.Equal(new[] { SqlDbType.DateTime2, SqlDbType.VarChar },
            command.Parameters.Cast<System.Data.SqlClient.SqlParameter>().Select(p => p.SqlDbType));
        // Merged to the left with every column updated, the update writes all but the key.
        Assert.Contains("UPDATE [dbo].[Customer] SET [Name] = N'Bert', [City] = N'Bremen' WHERE [Id] = 2;",
            MergeModel.ForDataMerge("dbo.Customer", Columns, Keys, new[] { Compare()[1] }, toRight: false, delete: false,
                updateOnlyChanged: false).BuildScript(null));

        // Written identity values go in under IDENTITY_INSERT of the table; a delete writes none.
        var identity = MergeModel.ForDataMerge("dbo.Customer", Columns, Keys, Compare(), true, false, true, null,
            new[] { "Id" }).BuildScript(null).Split(Environment.NewLine);
        // Index 1 follows the header comment line, so the ON statement opens the script body and
        // OFF closes it.
        Assert.Equal(("SET IDENTITY_INSERT [dbo].[Customer] ON;", "SET IDENTITY_INSERT [dbo].[Customer] OFF;"),
            (identity[1], identity[^1]));
        // With delete set, no identity values are written, so no IDENTITY_INSERT appears.
        Assert.DoesNotContain("IDENTITY_INSERT", MergeModel.ForDataMerge("dbo.Customer", Columns, Keys, Compare(),
            true, true, false, null, new[] { "Id" }).BuildScript(null));

        // Applying runs the four statements on the right and returns 4.
        Assert.Equal(4, model.Apply(right));
        // Rows 1 to 4 now match; row 5 stays only on the right, and row 6 is now there too with
        // its quote and NULL intact.
        Assert.Equal(new[] { "1", "2", "3", "4" },
            Compare().Where(r => r.State == DataDiffRowState.Unchanged).Select(r => r.Key));
        Assert.Equal(new object[] { 6L, "Emil's", DBNull.Value }, Rows(right, "dbo.Customer").Last());
    }

    [Fact]
    public void DeleteRemovesTheSelectedRowsOfItsSideOnly()
    {
        // Deleting on the left with rows 4 and 5 selected: row 5 has no left side, so only one
        // statement results.
        var model = MergeModel.ForDataMerge("dbo.Customer", Columns, Keys,
            Compare().Where(r => r.Key == "4" || r.Key == "5"), toRight: false, delete: true, updateOnlyChanged: false);
        Assert.Equal(1, model.StatementCount);
        Assert.Equal(1, model.Apply(left));
        // Row 4 is gone from the left; row 5 remains as a right-only row.
        Assert.Equal(new[] { "1", "2", "3", "5" }, Compare().Select(r => r.Key));
    }

    [Fact]
    public void AFailingStatementRollsBackTheWholeMerge()
    {
        // The SQLite trigger aborts any insert of a Bonn row into the right table, so inserting
        // row 4 fails.
        rightDatabase.Execute("CREATE TRIGGER [dbo].[NoBonn] BEFORE INSERT ON [Customer] WHEN NEW.[City] = 'Bonn'"
            + " BEGIN SELECT RAISE(ABORT, 'no'); END");
        var model = MergeModel.ForDataMerge("dbo.Customer", Columns, Keys, Compare(), toRight: true, delete: false,
            updateOnlyChanged: true);
        // By default the first failure rolls back every statement, so row 2 is still changed
        // afterwards.
        Assert.ThrowsAny<DbException>(() => model.Apply(right));
        Assert.Equal(DataDiffRowState.Changed, Compare()[1].State);

        // Not stopping at the first error: the failing row is left out, the others are written.
        model.SetStopOnError(false);
        // Now the two updates, for rows 2 and 3, are written and the insert of row 4 is left out.
        Assert.Equal(2, model.Apply(right));
        Assert.Equal(DataDiffRowState.Unchanged, Compare()[1].State);

        // SET options outlive the rollback: after an identity table's failing row the next identity table on that
        // connection still goes in under IDENTITY_INSERT.
        using (var session = new IdentityInsertConnection(TestData.CustomerTable
            + "INSERT INTO [dbo].[Customer] VALUES (1, 'Anna', NULL);"
            + " CREATE TABLE [dbo].[Note] ([Id] INTEGER PRIMARY KEY, [Text] TEXT);"))
        {
            // Builds a left-only row with key 1 from the given values.
            DataDiffRow New(params object[] values) =>
                new DataDiffRow { Key = "1", Left = values, State = DataDiffRowState.LeftNew };
            // Row 1 already exists in the session's Customer table, so this identity insert fails
            // and is rolled back.
            Assert.ThrowsAny<DbException>(() => MergeModel.ForDataMerge("dbo.Customer", Columns, Keys,
                new[] { New(1L, "Anna", null) }, true, false, true, null, new[] { "Id" }).Apply(session));
            // The next identity table on the same session still takes its row, and the call
            // returns 1.
            Assert.Equal(1, MergeModel.ForDataMerge("dbo.Note", new[] { "Id", "Text" }, Keys, new[] { New(1L, "a") },
                true, false, true, null, new[] { "Id" }).Apply(session));
        }
    }

    /// <summary>
    /// Tables with an Id primary key and a Ref column, loaded; a foreign key per entry, from the Id (1) or Ref (2)
    /// column of one to the Id of another.
    /// </summary>
    static Dictionary<string, GarmeZo.Data.IFkTable> LoadedTables(string[] names,
        params (string from, int column, string to)[] keys)
    {
        // Object ids are 100 plus the table's position in names, so each table's own rows and the
        // foreign keys that name it share one id.
        int Id(string name) => 100 + Array.IndexOf(names, name);
        // For each table: an object row, columns Id (1) and Ref (2), and a primary key index whose
        // only key column is Id; then, for each entry of keys, a foreign key numbered by its
        // position.
        var sql = string.Concat(names.Select(n => $@"INSERT INTO sys.objects (object_id, name, type) VALUES ({Id(n)}, '{n}', 'U');
INSERT INTO sys.columns (object_id, column_id, name, user_type_id) VALUES ({Id(n)}, 1, 'Id', 56), ({Id(n)}, 2, 'Ref', 56);
INSERT INTO sys.indexes (object_id, index_id, name, type, is_unique, is_primary_key) VALUES ({Id(n)}, 1, 'PK_{n}', 1, 1, 1);
INSERT INTO sys.index_columns (object_id, index_id, index_column_id, column_id, key_ordinal) VALUES ({Id(n)}, 1, 1, 1, 1);"))
            + string.Concat(keys.Select((k, i) =>
                $@"INSERT INTO sys.foreign_keys (object_id, name, parent_object_id, referenced_object_id) VALUES
 ({i}, 'FK{i}', {Id(k.from)}, {Id(k.to)});
INSERT INTO sys.foreign_key_columns VALUES ({i}, 1, {Id(k.from)}, {k.column}, {Id(k.to)}, 1);"));
        // The dictionary is built, keyed on each loaded table's Name, before the catalog database
        // is disposed.
        using (var database = new SqlServerStandIn.CatalogDatabase())
        {
            database.Execute(sql);
            return MadeUpDatabases.Load(database, "main").Tables.ToDictionary(t => t.Name, t => (GarmeZo.Data.IFkTable)t);
        }
    }

    [Fact]
    public void IdRemapFollowsTheLoadedForeignKeysInLevelsSelectionAndOrder()
    {
        // OrderExtra's Ids follow Order's, OrderNote's OrderExtra's; Account refers to OrderExtra;
        // A and B follow each other, A refers to C.
        var t = LoadedTables(new[] { "Order", "OrderExtra", "OrderNote", "Customer", "Account", "A", "B", "C" },
            ("OrderExtra", 1, "Order"), ("OrderNote", 1, "OrderExtra"), ("Account", 2, "OrderExtra"),
            ("A", 1, "B"), ("B", 1, "A"), ("A", 2, "C"));
        var (order, orderExtra, orderNote, customer) = (t["Order"], t["OrderExtra"], t["OrderNote"], t["Customer"]);
        var tables = t.Values.ToList();

        // A circle of parents has no level.
        Assert.Equal(new int?[] { 0, 1, 2, 0, null },
            new[] { order, orderExtra, orderNote, customer, t["A"] }.Select(MergeModel.IdRemapLevel));
        // The mapping table's name puts ~map_ before the table name within its schema, and
        // IsIdRemapTable also accepts the bracketed form.
        Assert.Equal("dbo.~map_OrderExtra", MergeModel.IdRemapTableName(orderExtra));
        Assert.True(MergeModel.IsIdRemapTable("[dbo].[~map_OrderExtra]"));

        // Selecting a table keeps it apart from its parent and children.
        var selected = MergeModel.IdRemapSelect(new HashSet<GarmeZo.Data.IFkTable> { order, orderNote, customer },
            orderExtra, true, tables);
        // Order, the parent of OrderExtra, and OrderNote, its child, leave the selection while the
        // unrelated Customer stays; OrderBy on a boolean puts false first, so OrderExtra comes
        // first whatever order the set yields.
        Assert.Equal(new[] { orderExtra, customer }, selected.OrderBy(x => x.Name == "dbo.Customer"));

        // The children come with their parent, lower levels first; a table after a table it refers to.
        Assert.Equal(new[] { "dbo.Customer", "dbo.OrderExtra", "dbo.Account", "dbo.OrderNote" },
            MergeModel.IdRemapMergeOrder(selected.Append(t["Account"]), tables).Select(x => x.Name));
        // Other parents are the tables reached through Ref rather than Id: A's Id follows B, so
        // only C is returned.
        Assert.Equal(new[] { t["C"] }, MergeModel.IdRemapOtherParents(t["A"], tables));
    }

    [Fact]
    public void TheSideRestrictionOfTheTextDiffNamesTheTableThroughTheCatalog()
    {
        leftDatabase.Execute("INSERT INTO [INFORMATION_SCHEMA].[TABLES] ([TABLE_SCHEMA], [TABLE_NAME])"
            + " VALUES ('sales', 'Order'), ('stock', 'Order')");
        // Left now holds an Order table in two schemas; without a schema, FindTableName gives
        // sales.Order, the first one inserted.
        var info = new AccdbMerge.ViewModel.ConnectionInfo { WhereClause = "c.relname = 'Order'", OrderByClause = "1" };
        Assert.Equal("sales.Order", info.FindTableName(left));
        // With the diffed object's schema, its own table of that name.
        info.Schema = "stock";
        Assert.Equal("stock.Order", info.FindTableName(left));
        // When no table matches the clause, the result is null.
        Assert.Null(new AccdbMerge.ViewModel.ConnectionInfo { WhereClause = "c.relname = 'None'" }.FindTableName(left));
    }

    [Fact]
    public void ExportWritesEachSidesRowsOfThePageOrOfAllPages()
    {
        // At two rows per page, page 2 holds only row 5.
        var cache = new PageCache(Compare(), 2);
        var columns = Columns.ToList();
        // Page 2's only row has no left side, so the left table is empty; the right table holds
        // that row, its state text first and then its values.
        var page = cache.ExportTables(2, false, columns, columns);
        Assert.Empty(page[0].Item2.Rows);
        Assert.Equal(new object[] { "RightNew", 5L, "Dora", "Bonn" }, page[1].Item2.Rows[0].ItemArray);
        // A column of the table named State stands beside the added state column.
        var all = cache.ExportTables(0, true, columns, new List<string> { "Id", "Name", "State" });
        // Over all pages the left table gets rows 1 to 4, every row with a left side, and each
        // table is labelled with its side.
        Assert.Equal(4, all[0].Item2.Rows.Count);
        Assert.Equal("Left", all[0].Item1);
        Assert.Equal(new[] { "State", "Id", "Name", "State" }, all[1].Item2.Columns.Cast<DataColumn>().Select(c => c.Caption));
    }

    [Fact]
    public void IdRemapMergeGivesNewKeysAndMapsTheParentsOfChildAndFollowingRows()
    {
        const string order = "CREATE TABLE [dbo].[Order] ([Id] INTEGER PRIMARY KEY, [CustomerId] INTEGER, [Total] INTEGER);";
        const string note = "CREATE TABLE [dbo].[CustomerNote] ([Id] INTEGER PRIMARY KEY, [Note] TEXT);";
        // Left has orders 10 (customer 2) and 11 (customer 1) and notes for customers 2 and 3; the
        // right has only order 1, for customer 1.
        leftDatabase.Execute(order + note + "INSERT INTO [dbo].[Order] VALUES (10, 2, 99), (11, 1, 7);"
            + " INSERT INTO [dbo].[CustomerNote] VALUES (2, 'late payer'), (3, 'VIP')");
        rightDatabase.Execute(order + note + "INSERT INTO [dbo].[Order] VALUES (1, 1, 5)");
        // Customer 2 (changed) and customer 4 (left only) are remapped; both left orders are
        // left-only.
        var customers = Compare().Where(r => r.Key == "2" || r.Key == "4").ToList();
        var orders = new DataRecordSetComparison(
            DataTableRecordSet.Read(left, "dbo.Order", null, Keys),
            DataTableRecordSet.Read(right, "dbo.Order", null, Keys)).Compare().Where(r => r.HasLeft).ToList();
        // A following table takes the rows whose keys were merged in its parent; another chosen table (Order, by its
        // loaded foreign key from Ref) the rows whose one-column foreign key refers to a key merged in this run.
        var t = LoadedTables(new[] { "Customer", "Order", "CustomerNote" }, ("Order", 2, "Customer"),
            ("CustomerNote", 1, "Customer"));
        // Only customer key 2 counts as merged in this run.
        var merged = new Dictionary<MssqlMerge.Data.Table, HashSet<string>>
            { [(MssqlMerge.Data.Table)t["Customer"]] = new HashSet<string> { "2" } };
        // CustomerNote follows Customer through its Id, so only note 2, whose key was merged, is
        // taken.
        var notes = MergeModel.IdRemapChildRows(DataTableRecordSet.Read(left, "dbo.CustomerNote", null, Keys).Table,
            Keys, (MssqlMerge.Data.Table)t["CustomerNote"], merged, sourceIsLeft: true);
        Assert.Equal(new[] { "2" }, notes.Select(r => r.Key));
        var orderRows = DataTableRecordSet.Read(left, "dbo.Order", null, Keys).Table;
        // Renamed so the order data carries the Ref column that its loaded foreign key names; only
        // order 10, whose customer 2 was merged, is then taken.
        orderRows.Columns["CustomerId"].ColumnName = "Ref";
        Assert.Equal(new[] { "10" }, MergeModel.IdRemapChildRows(orderRows, Keys, (MssqlMerge.Data.Table)t["Order"],
            merged, true).Select(r => r.Key));

        // Each customer row gets a new key, one above the target's highest, and the mapping table
        // is created first.
        var parent = MergeModel.ForIdRemapMerge("dbo.Customer", Columns, "Id", "int", customers, toRight: true, null,
            createMapTable: true, removeMapTable: false);
        Assert.Contains("CREATE TABLE [dbo].[~map_Customer] ([SourceId] int NOT NULL, [TargetId] int NOT NULL);",
            parent.BuildScript(null));
        Assert.Contains("INSERT INTO [dbo].[Customer] ([Id], [Name], [City]) SELECT (SELECT COALESCE(MAX([Id]), 0) + 1"
            + " FROM [dbo].[Customer]), N'Bert', N'Hamburg';", parent.BuildScript(null));
        // An identity key goes in under IDENTITY_INSERT of its table: the rows' step only, not the mapping table's
        // CREATE and DROP.
        var identity = MergeModel.ForIdRemapMerge("dbo.Customer", Columns, "Id", "int", customers, true, null, true,
            true, null, new[] { "Id" });
        // The mapping table is both created and removed here, giving three items, and only the
        // middle one writes rows.
        Assert.Equal(new[] { false, true, false },
            identity.Items.Select(i => i.BuildScript(null).Contains("SET IDENTITY_INSERT [dbo].[Customer] ON;")));
        // Customer runs first, so its mapping table exists when Order and CustomerNote map
        // CustomerId and Id through it, and the drop runs last; Order skips Total and removes its
        // own mapping table in its step.
        MergeModel.Combine(new[]
        {
            parent,
            MergeModel.ForIdRemapMerge("dbo.Order", new[] { "Id", "CustomerId", "Total" }, "Id", "int", orders, toRight: true,
                new Dictionary<string, string> { ["CustomerId"] = "dbo.~map_Customer" }, createMapTable: true,
                removeMapTable: true, skipColumns: new[] { "Total" }),
            MergeModel.ForIdRemapMerge("dbo.CustomerNote", new[] { "Id", "Note" }, "Id", "int", notes, true,
                new Dictionary<string, string> { ["Id"] = "dbo.~map_Customer" }, true, false),
            MergeModel.ForDrop(new[] { "dbo.~map_Customer", "dbo.~map_CustomerNote" }),
        }).Apply(right);

        var customerRows = Rows(right, "dbo.Customer");
        // The right's highest key was 5, so the remapped customers become 6 and 7.
        Assert.Equal(new object[] { 6L, "Bert", "Hamburg" }, customerRows[4]);
        Assert.Equal(new object[] { 7L, "Dora", "Bonn" }, customerRows[5]);
        // An order of a customer not remapped keeps its customer.
        Assert.Equal(new[] { new object[] { 2L, 6L, DBNull.Value }, new object[] { 3L, 1L, DBNull.Value } },
            Rows(right, "dbo.Order").Skip(1));
        // Orders get keys 2 and 3 after the right's order 1, with Total NULL because it was
        // skipped; note 2 takes customer 2's new key, 6.
        Assert.Equal(new object[] { 6L, "late payer" }, Rows(right, "dbo.CustomerNote")[0]);
        // The mapping tables are gone: the order's by its own step, the others by the drop.
        Assert.Throws<SqliteException>(() => Rows(right, "dbo.~map_Order"));
        Assert.Throws<SqliteException>(() => Rows(right, "dbo.~map_Customer"));
    }

    [Fact]
    public void ARepeatedKeyIsComparedOnceAndCounted()
    {
        // Key 1 appears twice with different names, and the right side is a copy, so both sides
        // hold the same duplicate.
        var table = new DataTable();
        table.Columns.Add("Id", typeof(object));
        table.Columns.Add("Name", typeof(object));
        table.Rows.Add(1L, "a");
        table.Rows.Add(1L, "b");
        var comparison = new DataRecordSetComparison(new DataTableRecordSet("l", table, Keys),
            new DataTableRecordSet("r", table.Copy(), Keys));
        var rows = comparison.Compare();
        // Each side keeps one row per key, and the extra row is counted instead of being compared.
        Assert.Single(rows);
        Assert.Equal(DataDiffRowState.Unchanged, rows[0].State);
        Assert.Equal(1, comparison.LeftDuplicateCount);
        Assert.Equal(1, comparison.RightDuplicateCount);
    }

    [Fact]
    public void AScriptRunsBatchBySplitAtGoInOneTransactionOrEachByItself()
    {
        // Both batches insert key 8, so the second one fails; the GO separator matches in any case
        // and with spaces around it.
        var script = "INSERT INTO [dbo].[Customer] VALUES (8, 'Hugo', 'Kiel')\nGO\n"
            + "INSERT INTO [dbo].[Customer] VALUES (8, 'Ina', 'Ulm')\n  go  \n";
        var model = MergeModel.ForScript(script);
        Assert.Equal(2, model.Items.Count);
        // As one transaction, the failure undoes the first batch too, leaving the right with its 4
        // rows.
        Assert.ThrowsAny<DbException>(() => model.Apply(right, true));
        Assert.Equal(4, Rows(right, "dbo.Customer").Count);
        // Run batch by batch, the first one commits before the second fails, giving 5 rows.
        Assert.ThrowsAny<DbException>(() => model.Apply(right, false));
        Assert.Equal(5, Rows(right, "dbo.Customer").Count);
    }

    [Fact]
    public void ATableImportCreatesTheTableWithTheChosenFieldsRows()
    {
        using (var database = new SqlServerStandIn.CatalogDatabase())
        using (var target = database.OpenConnection())
        {
            var source = TestData.NewTable("Customer", TestData.CustomerTable, "Id");
            // With only Id and City chosen, the target table is created and the 4 left rows are
            // copied.
            Assert.Equal(4, MergeModel.ForTableImport(source, left, new[] { "Id", "City" }, true, true).Apply(target));
            var rows = Rows(target, "dbo.Customer");
            // Name was not chosen, so it is NULL in the target.
            Assert.Equal(new object[] { 2L, DBNull.Value, "Hamburg" }, rows[1]);

            // Computed and rowversion columns are left out; identity values go in under IDENTITY_INSERT.
            source.Columns = new List<MssqlMerge.Data.Table.TableColumn> { new() { Name = "Id", IsIdentity = true },
                new() { Name = "Name", ComputedExpression = "[City]" },
                new() { Name = "City", TypeInfo = MssqlMerge.Data.DataType.timestamp } };
            // Only Id is written, because Name is computed and City is a timestamp; Id's identity
            // flag puts IDENTITY_INSERT around the inserts.
            var script = MergeModel.ForTableImport(source, left, null, true, false).BuildScript(null);
            Assert.Contains("SET IDENTITY_INSERT [dbo].[Customer] ON;" + Environment.NewLine
                + "INSERT INTO [dbo].[Customer] ([Id]) VALUES (1);", script);
            Assert.EndsWith("SET IDENTITY_INSERT [dbo].[Customer] OFF;", script);
        }
    }
}
