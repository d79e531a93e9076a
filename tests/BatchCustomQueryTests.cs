/*
 * Exercises the batch comparison of paired tables, custom field mappings and query diffs on two
 * small databases, which the base class fills from the two SQL scripts the constructor passes.
 * Each test reads through the left and right connections and may change data through leftDatabase
 * and rightDatabase. xUnit makes a new instance, and so runs the constructor again, for every
 * test. Most table tests start from Pairs, call Run to count and compare, and then assert on the
 * pair's counts, error and flags; the merge test calls Merge and then Run again to see the
 * differences gone.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AccdbMerge.ViewModel;
using GarmeZo.Common.SettingOptions;
using GarmeZo.Dal;
using GarmeZo.Data;
using MssqlMerge.Data;
using Xunit;

/// <summary>Batch (J11), custom (J12) and query diff (J13) on two stand-in databases.</summary>
public class BatchCustomQueryTests : StandInPair
{
    /// <summary>
    /// Matched on Id, the two Customer sets give rows 1 and 3 unchanged, row 2 changed (its city),
    /// row 4 only on the left and rows 5 and 6 only on the right, so new left, new right, changed
    /// and unchanged read 1, 2, 1, 2; Note has no key column and holds one row on the left, two on
    /// the right.
    /// </summary>
    public BatchCustomQueryTests() : base(TestData.CustomerTable + @"
INSERT INTO [dbo].[Customer] VALUES (1, 'Anna', 'Berlin'), (2, 'Bert', 'Hamburg'), (3, 'Carl', 'Munich'), (4, 'Dora', 'Bonn');
CREATE TABLE [dbo].[Note] ([Text] TEXT);
INSERT INTO [dbo].[Note] VALUES ('a');", TestData.CustomerTable + @"
INSERT INTO [dbo].[Customer] VALUES
 (1, 'Anna', 'Berlin'), (2, 'Bert', 'Bremen'), (3, 'Carl', 'Munich'), (5, 'Emil', 'Kiel'), (6, 'Fred', 'Ulm');
CREATE TABLE [dbo].[Note] ([Text] TEXT);
INSERT INTO [dbo].[Note] VALUES ('a'), ('b');")
    {
    }

    /// <summary>
    /// Both sides share Customer (keyed on Id) and Note (no key), and each has one table the other
    /// lacks, so pairing yields Both, Left and Right rows; a slice of display names, when given,
    /// keeps only those tables, as the data-slice test shows.
    /// </summary>
    static List<BatchTableComparison> Pairs(IEnumerable<string> slice = null) => BatchTableComparison.PairTables(
        new[] { TestData.NewTable("Customer", null, "Id"), TestData.NewTable("Note"),
            TestData.NewTable("OnlyLeft", null, "Id") },
        new[] { TestData.NewTable("Customer", null, "Id"), TestData.NewTable("Note"),
            TestData.NewTable("OnlyRight", null, "Id") },
        slice);

    [Fact]
    public void BatchOverTwoLoadedProjectsPairsTheirTablesOnTheLoadedKeys()
    {
        // Products exists only in the database made with true, so its pair comes out as Right;
        // Orders gets no rows here.
        using (var leftDb = MadeUpDatabases.Create(false))
        using (var rightDb = MadeUpDatabases.Create(true))
        {
            leftDb.Execute("INSERT INTO dbo.Customers VALUES (1, 'Anna', NULL), (2, 'Bert', NULL)");
            rightDb.Execute("INSERT INTO dbo.Customers VALUES (1, 'Anna', NULL), (2, 'Berta', NULL), (3, 'Carl', NULL);"
                + " INSERT INTO dbo.Products VALUES (1, 'Tea')");
            // The tables come from loading each database, so each pair matches its rows on the
            // keys loaded with its tables.
            var rows = BatchTableComparison.PairTables(MadeUpDatabases.Load(leftDb, "Left").Tables,
                MadeUpDatabases.Load(rightDb, "Right").Tables);
            using (var leftConnection = leftDb.OpenConnection())
            using (var rightConnection = rightDb.OpenConnection())
            {
                // Every pair reuses the same two open connections, and each is run once before any
                // count is read.
                foreach (var row in rows)
                    row.Run(leftConnection, rightConnection, false, false);
            }

            // Display names are schema-qualified and come back in this order, each with the side
            // or sides that have the table.
            Assert.Equal(new[] { "dbo.Customers:Both", "dbo.Orders:Both", "dbo.Products:Right" },
                rows.Select(r => r.DisplayName + ":" + r.Type));
            // Customers: totals 2 and 3, nothing only on the left, row 3 only on the right, and
            // row 2 changed in its name.
            Assert.Equal(new long?[] { 2, 3, 0, 1, 1 }, new[] { rows[0].TotalInLeft, rows[0].TotalInRight,
                rows[0].NewInLeft, rows[0].NewInRight, rows[0].Changed });
            Assert.True(rows[1].IsUnchanged);
            // The Products row counts as new on the right, since the left has no such table.
            Assert.Equal(1, rows[2].NewInRight);
        }
    }

    [Fact]
    public void PairWithoutCommonKeyKeepsTotalsReportsAnErrorAndIsNotMerged()
    {
        // Note has no key on either side, so Run cannot match its rows but still counts them.
        var note = Pairs().Single(r => r.DisplayName == "dbo.Note");
        note.Run(left, right, false, false);

        Assert.False(note.HasCommonKey);
        Assert.NotNull(note.Error);
        Assert.Equal(1, note.TotalInLeft);
        Assert.Equal(2, note.TotalInRight);
        // Changed stays null rather than zero, because no row was compared.
        Assert.Null(note.Changed);
        Assert.False(note.IsMergeable);
        // Merging a pair without a common key throws instead of writing anything.
        Assert.Throws<InvalidOperationException>(() => note.Merge(left, right, true, false, false, false, false, false));
    }

    [Fact]
    public void ViewPairWithoutClusteredIndexIsCountedButNotMatched()
    {
        // The view is created in both databases, so each side can count its rows: 4 on the left, 5
        // on the right.
        foreach (var db in new[] { leftDatabase, rightDatabase })
            db.Execute("CREATE VIEW [dbo].[Cities] AS SELECT [City] FROM [Customer]");
        // The same View object, with no clustered index, serves as both sides; the pair is a plain
        // view that cannot be matched or merged.
        var view = new View { Name = "Cities", OwnerSchema = "dbo" };
        var views = BatchTableComparison.PairTables(new[] { view }, new[] { view });
        views[0].Run(left, right, false, false);

        Assert.Equal((true, false, false), (views[0].IsView, views[0].IsIndexedView, views[0].IsMergeable));
        Assert.Equal(new long?[] { 4, 5 }, new[] { views[0].TotalInLeft, views[0].TotalInRight });
        // The error reports the failed matching, while the totals above stay set.
        Assert.NotNull(views[0].Error);
    }

    [Fact]
    public void TotalsOnlyCountsRowsWithoutComparing()
    {
        var customer = Pairs().First();
        // totalsOnly skips the comparison: only the two totals get values, and no error is set
        // even though Customer has a key.
        customer.Run(left, right, false, false, totalsOnly: true);

        Assert.Equal(new long?[] { 4, 5, null }, new[] { customer.TotalInLeft, customer.TotalInRight, customer.Changed });
        Assert.Null(customer.Error);
    }

    [Fact]
    public void DataSliceFromRowsNamesThemAndLimitsTheNextBatch()
    {
        // Only the Left and Right pairs, the tables one side lacks, go into the slice.
        var slice = BatchTableComparison.CreateDataSlice("Slice", Pairs().Where(r => r.Type != BatchTableType.Both));

        Assert.Equal(new[] { "dbo.OnlyLeft", "dbo.OnlyRight" }, slice.Items.Select(i => i.DisplayName));
        Assert.Equal(new[] { BatchTableType.Left, BatchTableType.Right }, slice.Items.Select(i => i.Type));
        // Feeding the slice's names back into PairTables keeps just those two tables and leaves
        // out Customer and Note.
        Assert.Equal(new[] { "dbo.OnlyLeft", "dbo.OnlyRight" },
            Pairs(slice.Items.Select(i => i.DisplayName)).Select(r => r.DisplayName));
    }

    [Fact]
    public void CustomMappingOfTheProfileComparesItsMappedColumnsOnItsKey()
    {
        // The mapping keys Customer on Name and compares City, so the match no longer uses Id.
        var mapping = new DiffProfile.TableMapping
        {
            TableName1 = new DiffProfile.TableName { Schema = "dbo", Name = "Customer" },
            ColumnMappings = new List<DiffProfile.ColumnMapping>
            {
                new DiffProfile.ColumnMapping { Type = FieldMapItemType.Key, Name1 = "Name", Name2 = "Name" },
                new DiffProfile.ColumnMapping { Type = FieldMapItemType.Compare, Name1 = "City", Name2 = "City" },
            },
        };
        // The row is built and run before the mapping is changed below for the query.
        var row = BatchTableComparison.FromMapping(mapping);
        row.Run(left, right, false, false);

        // Matched on Name: Anna and Carl unchanged, Bert changed, Dora only left, Emil and Fred only right.
        Assert.Equal(new long?[] { 1, 2, 1, 2 }, new[] { row.NewInLeft, row.NewInRight, row.Changed, row.Unchanged });

        // A profile query whose key fields are saved for its second result set only: the first is
        // matched on its first column (Id: Bert changed), not on City.
        mapping.Resultset = 2;
        // The key now pairs City on the left with Name on the right; because the mapping is saved
        // for result set 2, the first result set does not use it and the counts stay the same.
        mapping.ColumnMappings[0].Name1 = "City";
        var query = BatchTableComparison.FromQuery(new DiffProfile.Query
        {
            Text = "SELECT [Id], [Name], [City] FROM [dbo].[Customer]",
            TableMappings = new List<DiffProfile.TableMapping> { mapping }
        });
        query.Run(left, right, false, false);
        Assert.Equal(new long?[] { 1, 2, 1, 2 }, new[] { query.NewInLeft, query.NewInRight, query.Changed, query.Unchanged });
        // Without a mapping for this result set, the key falls back to its first column.
        Assert.Equal(new[] { "Id" }, query.KeyFields);
    }

    [Fact]
    public void BatchMergeToRightWithDeleteLeavesThePairWithoutDifferences()
    {
        // Merging to the right with deleteOnMerge inserts row 4, updates row 2 and deletes rows 5
        // and 6, which the left lacks, leaving the right with 4 rows that match the left.
        var customer = Pairs().First();
        customer.Merge(left, right, toRight: true, delete: false, updateOnlyChanged: true, deleteOnMerge: true,
            ignoreCase: false, ignoreWhitespace: false);
        customer.Run(left, right, false, false);

        Assert.True(customer.IsUnchanged);
        Assert.Equal(4, customer.TotalInRight);

        // As in the data tab, a rowversion (or computed) column of the loaded target table is not written; nor is
        // it compared, so a row differing there only (Carl) is unchanged, and the pair too after the merge.
        leftDatabase.Execute("UPDATE [dbo].[Customer] SET [Name] = 'Berta', [City] = 'Kiel' WHERE [Id] = 2;"
            + " UPDATE [dbo].[Customer] SET [City] = 'Ulm' WHERE [Id] = 3");
        // This table marks City as timestamp, so for the pair built from it City is neither
        // written nor compared.
        var table = TestData.NewTable("Customer", null, "Id");
        table.Columns = new List<Table.TableColumn> { new() { Name = "Id" }, new() { Name = "Name" },
            new() { Name = "City", TypeInfo = DataType.timestamp } };
        var stamped = BatchTableComparison.PairTables(new[] { table }, new[] { table })[0];
        // One row is written: row 2, whose name differs; row 3 differs only in City and is not
        // counted.
        Assert.Equal(1, stamped.Merge(left, right, true, false, false, false, false, false));
        // Row 2 on the right takes the new name but keeps the city it got from the first merge,
        // since City is skipped.
        Assert.Equal(new object[] { 2L, "Berta", "Hamburg" },
            DataTableRecordSet.Read(right, "dbo.Customer", null, null).Table.Rows[1].ItemArray);
        stamped.Run(left, right, false, false);
        // With City left out of the comparison, the different city of row 3 leaves the pair
        // unchanged.
        Assert.True(stamped.IsUnchanged);
    }

    /// <summary>
    /// Builds nvarchar fields from the given names, as inputs for AutoFill.
    /// </summary>
    static List<CustomDataDiffField> Fields(params string[] names) =>
        names.Select(n => new CustomDataDiffField { Name = n, Type = DataType.nvarchar }).ToList();

    [Fact]
    public void AutoFillPairsByNameIgnoringCaseOrByPositionThenAddsTheRightLeftoversAndNoneLeavesTheRightEmpty()
    {
        // Renders each pair as left:right, with one side empty where a field has no partner; this
        // local function hides the static Pairs within the test.
        string Pairs(CustomDataDiffAutofill how, string[] left, params string[] right) =>
            string.Join(",", CustomDataDiffMapping.AutoFill(Fields(left), Fields(right), how)
                .Select(p => p.Key?.Name + ":" + p.Value?.Name));

        // By name, case is ignored (Id takes ID, Name takes name), Zip finds no partner, and the
        // unmatched right field Phone is added at the end with no left field.
        Assert.Equal("Id:ID,Name:name,Zip:,:Phone",
            Pairs(CustomDataDiffAutofill.ByName, new[] { "Id", "Name", "Zip" }, "name", "ID", "Phone"));
        // By position, the two left fields take X and Y, and the third right field Z follows
        // alone.
        Assert.Equal("A:X,B:Y,:Z", Pairs(CustomDataDiffAutofill.ByPosition, new[] { "A", "B" }, "X", "Y", "Z"));
        // With None every left field stays unpaired, and the right field X does not appear at all.
        Assert.Equal("A:,B:", Pairs(CustomDataDiffAutofill.None, new[] { "A", "B" }, "X"));
    }

    [Fact]
    public void QueryRunKeepsEveryResultSetAndComparesThemOnTheKeyFieldsSideBySide()
    {
        // The left query returns two result sets, the first with City renamed State and the second
        // with the same column name twice; Time runs the delegate and hands back the data set it
        // returns.
        var result = new DiffQueryRunner().Time(() => new StandInOpenInfo(leftDatabase, "Left")
            .StartOperation("SELECT [Id], [Name], [City] AS [State] FROM [dbo].[Customer];"
                + " SELECT [Text] AS [X], [Text] AS [X] FROM [dbo].[Note];", null, null).Data);
        var rightResult = new StandInOpenInfo(rightDatabase, "Right")
            .StartOperation("SELECT [Id], [Name], [City] FROM [dbo].[Customer]", null, null).Data;

        Assert.Equal(2, result.Tables.Count);
        // A repeated column name gets a suffix, _2 for the second X, so the column names of the
        // DataTable stay unique.
        Assert.Equal(new[] { "X", "X_2" }, result.Tables[1].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        // Both sides match on Id, and the left's State lines up with the right's City by position:
        // rows 1 and 3 are unchanged and row 2 (Hamburg against Bremen) is changed.
        var rows = DiffQueryRunner.CompareResultset(result.Tables[0], rightResult.Tables[0], new[] { "Id" },
            new[] { "Id" }, false, false);
        var counts = DataDiffCounts.Of(rows);
        Assert.Equal(new long[] { 1, 2, 1, 2 }, new[] { counts.LeftNew, counts.RightNew, counts.Changed, counts.Unchanged });
        Assert.Equal(DataDiffRowState.Changed, rows.Single(r => Convert.ToInt64(r.KeyValues[0]) == 2).State);

        // The side-by-side table puts a state column first, then the left columns, then the right
        // ones with (right) appended to their captions.
        var table = DiffQueryRunner.BuildSideBySide(rows, result.Tables[0], rightResult.Tables[0]);
        // A result column named State stands beside the added state column.
        Assert.Equal(new[] { "State", "Id", "Name", "State", "Id (right)", "Name (right)", "City (right)" },
            table.Columns.Cast<DataColumn>().Select(c => c.Caption));
        // The state column and the result's State column share a caption but not a name, so rows
        // are read through PageCache.StateColumn; row 4 is only on the left and its right-hand
        // columns hold DBNull.
        var onlyLeft = table.Rows.Cast<DataRow>().Single(r => (string)r[PageCache.StateColumn] == "LeftNew");
        Assert.Equal("Dora", onlyLeft["Name"]);
        Assert.Equal(DBNull.Value, onlyLeft["Name (right)"]);
    }
}
