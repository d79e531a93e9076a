using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using AccdbMerge.ViewModel;
using GarmeZo.Common.SettingOptions;
using GarmeZo.Dal;
using GarmeZo.Data;
using MssqlMerge.Data;
using SqlServerStandIn;
using Xunit;

/// <summary>
/// Batch data diff (J11), the field mapping of the custom data diff (J12) and the query diff
/// (J13), through the model classes their view models call, on two stand-in databases.
/// </summary>
public class BatchCustomQueryTests : IDisposable
{
    readonly CatalogDatabase leftDatabase = new CatalogDatabase();
    readonly CatalogDatabase rightDatabase = new CatalogDatabase();
    readonly DbConnection left;
    readonly DbConnection right;

    public BatchCustomQueryTests()
    {
        leftDatabase.Execute(@"
CREATE TABLE [dbo].[Customer] ([Id] INTEGER PRIMARY KEY, [Name] TEXT, [City] TEXT);
INSERT INTO [dbo].[Customer] VALUES (1, 'Anna', 'Berlin'), (2, 'Bert', 'Hamburg'), (3, 'Carl', 'Munich'), (4, 'Dora', 'Bonn');
CREATE TABLE [dbo].[Note] ([Text] TEXT);
INSERT INTO [dbo].[Note] VALUES ('a');
CREATE TABLE [dbo].[OnlyLeft] ([Id] INTEGER PRIMARY KEY);
INSERT INTO [dbo].[OnlyLeft] VALUES (1), (2);");
        rightDatabase.Execute(@"
CREATE TABLE [dbo].[Customer] ([Id] INTEGER PRIMARY KEY, [Name] TEXT, [City] TEXT);
INSERT INTO [dbo].[Customer] VALUES (1, 'Anna', 'Berlin'), (2, 'Bert', 'Bremen'), (3, 'Carl', 'Munich'), (5, 'Emil', 'Kiel'), (6, 'Fred', 'Ulm');
CREATE TABLE [dbo].[Note] ([Text] TEXT);
INSERT INTO [dbo].[Note] VALUES ('a'), ('b');
CREATE TABLE [dbo].[OnlyRight] ([Id] INTEGER PRIMARY KEY);
INSERT INTO [dbo].[OnlyRight] VALUES (1), (2), (3);");
        left = leftDatabase.OpenConnection();
        right = rightDatabase.OpenConnection();
    }

    public void Dispose()
    {
        left.Dispose();
        right.Dispose();
        leftDatabase.Dispose();
        rightDatabase.Dispose();
    }

    static Table NewTable(string name, params string[] keys) =>
        new Table { Name = name, OwnerSchema = "dbo", PrimaryKeyFields = keys.ToList() };

    static List<BatchTableComparison> Pairs(IEnumerable<string> slice = null) => BatchTableComparison.PairTables(
        new[] { NewTable("Customer", "Id"), NewTable("Note"), NewTable("OnlyLeft", "Id") },
        new[] { NewTable("Customer", "Id"), NewTable("Note"), NewTable("OnlyRight", "Id") },
        slice);

    [Fact]
    public void BatchOverTwoLoadedProjectsPairsTheirTablesOnTheLoadedKeys()
    {
        using (var leftDb = MadeUpDatabases.Create(false))
        using (var rightDb = MadeUpDatabases.Create(true))
        {
            leftDb.Execute("INSERT INTO dbo.Customers VALUES (1, 'Anna', NULL), (2, 'Bert', NULL)");
            rightDb.Execute("INSERT INTO dbo.Customers VALUES (1, 'Anna', NULL), (2, 'Berta', NULL), (3, 'Carl', NULL); INSERT INTO dbo.Products VALUES (1, 'Tea')");
            var rows = BatchTableComparison.PairTables(MadeUpDatabases.Load(leftDb, "Left").Tables, MadeUpDatabases.Load(rightDb, "Right").Tables);
            using (var leftConnection = leftDb.OpenConnection())
            using (var rightConnection = rightDb.OpenConnection())
            {
                foreach (var row in rows)
                    row.Run(leftConnection, rightConnection, false, false);
            }

            Assert.Equal(new[] { "dbo.Customers:Both", "dbo.Orders:Both", "dbo.Products:Right" }, rows.Select(r => r.DisplayName + ":" + r.Type));
            Assert.Equal(new long?[] { 2, 3, 0, 1, 1 }, new[] { rows[0].TotalInLeft, rows[0].TotalInRight, rows[0].NewInLeft, rows[0].NewInRight, rows[0].Changed });
            Assert.True(rows[1].IsUnchanged);
            Assert.Equal(1, rows[2].NewInRight);
        }
    }

    [Fact]
    public void TableOnOneSideHasAllItsRowsNewThere()
    {
        var rows = Pairs();
        foreach (var row in rows)
            row.Run(left, right, false, false);

        var onlyLeft = rows.Single(r => r.DisplayName == "dbo.OnlyLeft");
        Assert.Equal(BatchTableType.Left, onlyLeft.Type);
        Assert.Equal(2, onlyLeft.NewInLeft);
        Assert.Null(onlyLeft.TotalInRight);
        var onlyRight = rows.Single(r => r.DisplayName == "dbo.OnlyRight");
        Assert.Equal(BatchTableType.Right, onlyRight.Type);
        Assert.Equal(3, onlyRight.NewInRight);
    }

    [Fact]
    public void PairWithoutCommonKeyKeepsTotalsAndReportsAnError()
    {
        var note = Pairs().Single(r => r.DisplayName == "dbo.Note");
        note.Run(left, right, false, false);

        Assert.False(note.HasCommonKey);
        Assert.NotNull(note.Error);
        Assert.Equal(1, note.TotalInLeft);
        Assert.Equal(2, note.TotalInRight);
        Assert.Null(note.Changed);
    }

    [Fact]
    public void ViewPairWithoutClusteredIndexIsCountedButNotMatched()
    {
        leftDatabase.Execute("CREATE VIEW [dbo].[Cities] AS SELECT [City] FROM [Customer]");
        rightDatabase.Execute("CREATE VIEW [dbo].[Cities] AS SELECT [City] FROM [Customer]");
        var views = BatchTableComparison.PairTables(new[] { new View { Name = "Cities", OwnerSchema = "dbo" } }, new[] { new View { Name = "Cities", OwnerSchema = "dbo" } });
        views[0].Run(left, right, false, false);

        Assert.True(views[0].IsView);
        Assert.False(views[0].IsIndexedView);
        Assert.False(views[0].IsMergeable);
        Assert.Equal(new long?[] { 4, 5 }, new[] { views[0].TotalInLeft, views[0].TotalInRight });
        Assert.NotNull(views[0].Error);
    }

    [Fact]
    public void TotalsOnlyCountsRowsWithoutComparing()
    {
        var customer = Pairs().First();
        customer.Run(left, right, false, false, totalsOnly: true);

        Assert.Equal(4, customer.TotalInLeft);
        Assert.Equal(5, customer.TotalInRight);
        Assert.Null(customer.Changed);
        Assert.Null(customer.Error);
    }

    [Fact]
    public void DataSliceFromRowsNamesThemAndLimitsTheNextBatch()
    {
        var slice = BatchTableComparison.CreateDataSlice("Slice", Pairs().Where(r => r.Type != BatchTableType.Both));

        Assert.Equal(new[] { "dbo.OnlyLeft", "dbo.OnlyRight" }, slice.Items.Select(i => i.DisplayName));
        Assert.Equal(new[] { BatchTableType.Left, BatchTableType.Right }, slice.Items.Select(i => i.Type));
        Assert.All(slice.Items, i => Assert.Equal(Guid.Empty, i.CustomItemId));
        Assert.Equal(new[] { "dbo.OnlyLeft", "dbo.OnlyRight" }, Pairs(slice.Items.Select(i => i.DisplayName)).Select(r => r.DisplayName));
    }

    [Fact]
    public void CustomMappingOfTheProfileComparesItsMappedColumnsOnItsKey()
    {
        var mapping = new DiffProfile.TableMapping
        {
            Id = Guid.NewGuid(),
            DisplayName = "Customer cities",
            TableName1 = new DiffProfile.TableName { Schema = "dbo", Name = "Customer" },
            ColumnMappings = new List<DiffProfile.ColumnMapping>
            {
                new DiffProfile.ColumnMapping { Type = FieldMapItemType.Key, Name1 = "Name", Name2 = "Name" },
                new DiffProfile.ColumnMapping { Type = FieldMapItemType.Compare, Name1 = "City", Name2 = "City" },
            },
        };
        var row = BatchTableComparison.FromMapping(mapping);
        row.Run(left, right, false, false);

        // Matched on Name: Anna and Carl unchanged, Bert changed, Dora only left, Emil and Fred only right.
        Assert.Equal(new long?[] { 1, 2, 1, 2 }, new[] { row.NewInLeft, row.NewInRight, row.Changed, row.Unchanged });
    }

    [Fact]
    public void BatchMergeToRightWithDeleteLeavesThePairWithoutDifferences()
    {
        var customer = Pairs().First();
        customer.Merge(left, right, toRight: true, delete: false, updateOnlyChanged: true, deleteOnMerge: true, ignoreCase: false, ignoreWhitespace: false);
        customer.Run(left, right, false, false);

        Assert.True(customer.IsUnchanged);
        Assert.Equal(4, customer.TotalInRight);
    }

    [Fact]
    public void BatchDeleteRemovesOnlyTheRowsTheTargetAloneHas()
    {
        var customer = Pairs().First();
        customer.Merge(left, right, toRight: true, delete: true, updateOnlyChanged: false, deleteOnMerge: false, ignoreCase: false, ignoreWhitespace: false);
        customer.Run(left, right, false, false);

        Assert.Equal(new long?[] { 1, 0, 1 }, new[] { customer.NewInLeft, customer.NewInRight, customer.Changed });
    }

    [Fact]
    public void TableWithoutCommonKeyIsNotMerged()
    {
        var note = Pairs().Single(r => r.DisplayName == "dbo.Note");

        Assert.False(note.IsMergeable);
        Assert.Throws<InvalidOperationException>(() => note.Merge(left, right, true, false, false, false, false, false));
    }

    static List<CustomDataDiffField> Fields(params string[] names) =>
        names.Select(n => new CustomDataDiffField { Name = n, Type = DataType.nvarchar }).ToList();

    [Fact]
    public void AutoFillByNamePairsEqualNamesIgnoringCaseThenAddsTheRightLeftovers()
    {
        var pairs = CustomDataDiffMapping.AutoFill(Fields("Id", "Name", "Zip"), Fields("name", "ID", "Phone"), CustomDataDiffAutofill.ByName);

        Assert.Equal(new[] { "Id:ID", "Name:name", "Zip:", ":Phone" }, pairs.Select(p => p.Key?.Name + ":" + p.Value?.Name));
    }

    [Fact]
    public void AutoFillByPositionPairsInOrderAndNoneLeavesTheRightEmpty()
    {
        var byPosition = CustomDataDiffMapping.AutoFill(Fields("A", "B"), Fields("X", "Y", "Z"), CustomDataDiffAutofill.ByPosition);
        var none = CustomDataDiffMapping.AutoFill(Fields("A", "B"), Fields("X"), CustomDataDiffAutofill.None);

        Assert.Equal(new[] { "A:X", "B:Y", ":Z" }, byPosition.Select(p => p.Key?.Name + ":" + p.Value?.Name));
        Assert.Equal(new[] { "A:", "B:" }, none.Select(p => p.Key?.Name + ":" + p.Value?.Name));
    }

    [Fact]
    public void MappedPairIsKeyOnALeftKeyFieldCompareOtherwiseAndNoneWithASideMissing()
    {
        var id = Fields("Id")[0];
        var name = Fields("Name")[0];
        var keys = new[] { "ID" };

        Assert.Equal(FieldMapItemType.Key, CustomDataDiffMapping.GetMapItemType(id, id, keys));
        Assert.Equal(FieldMapItemType.Compare, CustomDataDiffMapping.GetMapItemType(name, name, keys));
        Assert.Equal(FieldMapItemType.None, CustomDataDiffMapping.GetMapItemType(name, null, keys));
    }

    [Fact]
    public void MovesStayInsideTheListAndDeleteSelectsTheNextRow()
    {
        var rows = new List<string> { "a", "b", "c", "d" };

        Assert.Equal(0, CustomDataDiffMapping.MoveTo(rows, 2, 0));          // top
        Assert.Equal("cabd", string.Concat(rows));
        Assert.Equal(0, CustomDataDiffMapping.MoveTo(rows, 0, -1));         // up from the top stays
        Assert.Equal(2, CustomDataDiffMapping.MoveTo(rows, 1, 2));          // down
        Assert.Equal("cbad", string.Concat(rows));
        Assert.Equal(3, CustomDataDiffMapping.MoveTo(rows, 0, rows.Count - 1)); // bottom
        Assert.Equal("badc", string.Concat(rows));
        Assert.Equal(3, CustomDataDiffMapping.MoveTo(rows, 3, 4));          // down from the bottom stays
        Assert.Equal(2, CustomDataDiffMapping.Delete(rows, 3));             // the last row goes: the new last is next
        Assert.Equal("bad", string.Concat(rows));
        Assert.Equal(1, CustomDataDiffMapping.Delete(rows, 1));
        Assert.Equal("bd", string.Concat(rows));
    }

    [Fact]
    public void QueryPairComparedOnKeyFieldsGivesNewChangedAndUnchangedRows()
    {
        const string sql = "SELECT [Id], [Name], [City] FROM [dbo].[Customer] ORDER BY [Id]";
        var runner = new DiffQueryRunner();
        var leftResult = runner.Run(left, sql);
        var rightResult = new DiffQueryRunner().Run(right, sql);

        var rows = DiffQueryRunner.CompareResultset(leftResult.Tables[0], rightResult.Tables[0], new[] { "Id" }, new[] { "Id" }, false, false);
        var counts = DataDiffCounts.Of(rows);

        Assert.True(runner.ElapsedTime >= 0);
        Assert.Equal(new long[] { 1, 2, 1, 2 }, new[] { counts.LeftNew, counts.RightNew, counts.Changed, counts.Unchanged });
        Assert.Equal(DataDiffRowState.Changed, rows.Single(r => Convert.ToInt64(r.KeyValues[0]) == 2).State);
    }

    [Fact]
    public void QueryKeyFieldsDecideWhichRowsMatch()
    {
        var leftResult = new DiffQueryRunner().Run(left, "SELECT [City], [Name] FROM [dbo].[Customer]");
        var rightResult = new DiffQueryRunner().Run(right, "SELECT [City], [Name] FROM [dbo].[Customer]");

        // On City, Hamburg and Bremen don't match; on Name, Bert's row is one changed row.
        var byCity = DataDiffCounts.Of(DiffQueryRunner.CompareResultset(leftResult.Tables[0], rightResult.Tables[0], new[] { "City" }, new[] { "City" }, false, false));
        var byName = DataDiffCounts.Of(DiffQueryRunner.CompareResultset(leftResult.Tables[0], rightResult.Tables[0], new[] { "Name" }, new[] { "Name" }, false, false));

        Assert.Equal(new long[] { 2, 3, 0 }, new[] { byCity.LeftNew, byCity.RightNew, byCity.Changed });
        Assert.Equal(new long[] { 1, 2, 1 }, new[] { byName.LeftNew, byName.RightNew, byName.Changed });
    }

    [Fact]
    public void QueryRunKeepsEveryResultSetAndShowsThemSideBySide()
    {
        var result = new DiffQueryRunner().Run(left, "SELECT [Id], [Name] FROM [dbo].[Customer]; SELECT [Id] AS [X], [Id] AS [X] FROM [dbo].[OnlyLeft];");

        Assert.Equal(2, result.Tables.Count);
        Assert.Equal(new[] { "X", "X_2" }, result.Tables[1].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        var rightResult = new DiffQueryRunner().Run(right, "SELECT [Id], [Name] FROM [dbo].[Customer]");
        var rows = DiffQueryRunner.CompareResultset(result.Tables[0], rightResult.Tables[0], new[] { "Id" }, new[] { "Id" }, false, false);
        var table = DiffQueryRunner.BuildSideBySide(rows, result.Tables[0], rightResult.Tables[0]);

        Assert.Equal(new[] { "State", "Id", "Name", "Id (right)", "Name (right)" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        var onlyLeft = table.Rows.Cast<DataRow>().Single(r => (string)r["State"] == "LeftNew");
        Assert.Equal("Dora", onlyLeft["Name"]);
        Assert.Equal(DBNull.Value, onlyLeft["Name (right)"]);
    }
}
