/*
 * Tests how table and view structures are compared. The Rows helpers return one DataTable per kind
 * of item, and each row holds a name, a state (Unchanged, Changed, LeftNew or RightNew) and the
 * definition text for each side. Summary counts those states, and settings switch kinds off. The
 * file also reads view columns from a catalog database with a record limit, and exports result
 * tables to a workbook with one sheet per table and to CSV. Lists and OrdersPair supply the shared
 * fixture; each call builds new tables, so tests do not share state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using AccdbMerge.Common;
using AccdbMerge.ViewModel;
using DocumentFormat.OpenXml.Packaging;
using MssqlMerge.Data;
using SqlServerStandIn;
using Xunit;
using View = MssqlMerge.Data.View;
using Index = MssqlMerge.Data.Index;
using Table = MssqlMerge.Data.Table;
using UniqueConstraint = MssqlMerge.Data.UniqueConstraint;
using Sheet = DocumentFormat.OpenXml.Spreadsheet.Sheet;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;

public class StructureAndExportTests
{
    /// <summary>
    /// The column is nullable unless stated, which is why the expected definitions end in NULL.
    /// </summary>
    static Table.TableColumn Column(string name, string type, bool nullable = true) =>
        new Table.TableColumn { Name = name, SqlType = type, IsNullable = nullable };

    /// <summary>
    /// Orders on two sides: Name wider on the right, Added only there; IX_Date and UQ_Code
    /// clustered on the left only, IX_Customer only on the left, CK_Qty only on the right.
    /// </summary>
    static Table[] OrdersPair()
    {
        var left = new Table { Name = "Orders", OwnerSchema = "dbo" };
        left.Columns = new List<Table.TableColumn> { Column("Id", "int", false), Column("Name", "nvarchar(50)"),
            Column("Date", "datetime") };
        left.IndexList.Add(new Index { Name = "IX_Date", Options = IndexKind.Clustered, OwnerObject = left });
        left.IndexList.Add(new Index { Name = "IX_Customer", Options = IndexKind.NonClustered, OwnerObject = left });
        left.UniqueList.Add(new UniqueConstraint { Name = "UQ_Code", Options = IndexKind.Clustered });

        var right = new Table { Name = "Orders", OwnerSchema = "dbo" };
        right.Columns = new List<Table.TableColumn> { Column("Id", "int", false), Column("Name", "nvarchar(100)"),
            Column("Date", "datetime"), Column("Added", "bit") };
        right.IndexList.Add(new Index { Name = "IX_Date", Options = IndexKind.NonClustered, OwnerObject = right });
        right.UniqueList.Add(new UniqueConstraint { Name = "UQ_Code", Options = IndexKind.NonClustered });
        right.CheckList.Add(new CheckConstraint { Name = "CK_Qty", Expression = "([Qty]>(0))" });
        return new[] { left, right };
    }

    /// <summary>
    /// Compares OrdersPair by ascending ordinal position. A null settings argument falls back to
    /// the defaults of a new Settings.
    /// </summary>
    static DataTable[] Lists(Settings.TableStructureDiffSettings settings = null)
    {
        var pair = OrdersPair();
        return TableStructureRows.All(pair[0], pair[1], ColumnOrderType.AscendingOrdinalPosition,
            settings ?? new Settings().TableStructureDiff);
    }

    /// <summary>
    /// Maps each row's name to its state. ToDictionary throws on a repeated name, so every list
    /// passed here must hold distinct names.
    /// </summary>
    static Dictionary<string, string> States(DataTable list) =>
        list.Rows.Cast<DataRow>().ToDictionary(x => (string)x[TableStructureRows.NameColumn],
            x => (string)x[TableStructureRows.StateColumn]);

    [Fact]
    public void StructureListsGiveEachColumnConstraintAndIndexItsStateAndTheSummaryCountsThem()
    {
        var lists = Lists();

        // All returns five tables in this fixed order, and the tests use positions 0 to 4 to pick
        // a kind.
        Assert.Equal(new[] { "Columns", "Constraints", "Indexes", "Triggers", "ChangeTracking" }, lists.Select(x => x.TableName));
        Assert.Equal(new[] { "Id", "Name", "Date", "Added" }, lists[0].Rows.Cast<DataRow>().Select(x => (string)x["Name"]));
        // Name differs only in width and is Changed; Added exists only on the right and is
        // RightNew.
        Assert.Equal(new Dictionary<string, string> { ["Id"] = "Unchanged", ["Name"] = "Changed",
            ["Date"] = "Unchanged", ["Added"] = "RightNew" }, States(lists[0]));
        // UQ_Code differs only in being clustered and is Changed; CK_Qty exists only on the right.
        Assert.Equal(new Dictionary<string, string> { ["UQ_Code"] = "Changed", ["CK_Qty"] = "RightNew" }, States(lists[1]));
        // IX_Date is clustered on the left and nonclustered on the right, so it is Changed;
        // IX_Customer exists only on the left.
        Assert.Equal(new Dictionary<string, string> { ["IX_Customer"] = "LeftNew", ["IX_Date"] = "Changed" }, States(lists[2]));
        // Neither side has triggers, yet the Triggers table is still returned, with no rows.
        Assert.Empty(lists[3].Rows);
        Assert.Equal(new[] { "UNIQUE", "CHECK" }, lists[1].Rows.Cast<DataRow>().Select(x => (string)x["Kind"]));
        // Row 1 is Name. Its right side text is the column definition built from name, type and
        // nullability.
        Assert.Equal("[Name] nvarchar(100) NULL", lists[0].Rows[1]["Right"]);
        // A column missing on one side leaves that side's cell DBNull. RightPosition holds Added's
        // ordinal, 4.
        Assert.Equal(DBNull.Value, lists[0].Rows[3]["Left"]);
        Assert.Equal(4, lists[0].Rows[3]["RightPosition"]);

        // Summary gives one row per list. For Columns the counts are LeftNew 0, RightNew 1
        // (Added), Changed 1 (Name) and Unchanged 2 (Id, Date).
        var columns = TableStructureRows.Summary(lists).Rows[0];
        Assert.Equal("Columns", columns["List"]);
        Assert.Equal(new object[] { 0, 1, 1, 2 },
            new[] { columns["LeftNew"], columns["RightNew"], columns["Changed"], columns["Unchanged"] });

        // Kinds the settings do not check are left out of the lists.
        var settings = new Settings().TableStructureDiff;
        // With indexes and unique constraints switched off, the index list is empty and UQ_Code
        // drops out, leaving only CK_Qty.
        settings.CheckIndexes = settings.CheckUniqueConstraints = false;
        lists = Lists(settings);
        Assert.Empty(lists[2].Rows);
        Assert.Equal(new[] { "CK_Qty" }, States(lists[1]).Keys);
    }

    [Fact]
    public void MovedColumnIsChangedOnlyWhenColumnOrderIsCheckedAndOrderByNameSortsByName()
    {
        // A and B trade places but keep their types, so only position differs.
        var left = new Table { Name = "T", Columns = new List<Table.TableColumn> { Column("A", "int"), Column("B", "int") } };
        var right = new Table { Name = "T", Columns = new List<Table.TableColumn> { Column("B", "int"), Column("A", "int") } };
        // With the last argument true, position counts and both columns are Changed; with false,
        // both are Unchanged.
        Assert.All(States(TableStructureRows.Columns(left, right,
            ColumnOrderType.AscendingOrdinalPosition, true)).Values, x => Assert.Equal("Changed", x));
        Assert.All(States(TableStructureRows.Columns(left, right,
            ColumnOrderType.AscendingOrdinalPosition, false)).Values, x => Assert.Equal("Unchanged", x));

        var pair = OrdersPair();
        // AscendingName orders rows alphabetically regardless of ordinal position.
        var byName = TableStructureRows.Columns(pair[0], pair[1], ColumnOrderType.AscendingName, true);
        Assert.Equal(new[] { "Added", "Date", "Id", "Name" }, byName.Rows.Cast<DataRow>().Select(x => (string)x["Name"]));
    }

    [Fact]
    public void ConstraintsMatchThePrimaryKeyAndDefaultsWhateverTheirNames()
    {
        var id = Column("Id", "int", false);
        // n goes into both constraint names and into the default's expression, so Side(0) and
        // Side(1) differ in name and in default value. Both sides share one Id column.
        Table Side(int n, bool systemNamed = false, bool clustered = true)
        {
            var table = new Table { Name = "T", Columns = new List<Table.TableColumn> { id },
                PrimaryKeyIsSystemNamed = systemNamed,
                PrimaryKey = new PrimaryKeyConstraint { Name = "PK__T__" + n, IsClustered = clustered } };
            table.PrimaryKey.Columns.Add(new KeyColumn { ColumnName = "Id" });
            table.DefaultConstraintList.Add(new DefaultConstraint { Name = "DF__T__Id__" + n, ColumnName = "Id",
                Expression = "((" + n + "))", IsSystemNamed = systemNamed });
            return table;
        }
        var settings = new Settings().TableStructureDiff;

        var constraints = TableStructureRows.Constraints(Side(0), Side(1), settings);

        // With user-given names, the primary keys differ by name and the defaults differ by name
        // and expression, so both rows are Changed.
        Assert.Equal(new[] { "Changed", "Changed" }, constraints.Rows.Cast<DataRow>().Select(x => (string)x["State"]));
        // A named default is written with a CONSTRAINT [name] prefix.
        Assert.Equal("CONSTRAINT [DF__T__Id__0] DEFAULT ((0)) FOR [Id]", constraints.Rows[1]["Left"]);
        // Names the server generated are left out; a clustered key still differs from a nonclustered one.
        constraints = TableStructureRows.Constraints(Side(0, true), Side(1, true), settings);
        // System-generated names are ignored, so the keys match. The defaults still differ because
        // ((0)) is not ((1)).
        Assert.Equal(new[] { "Unchanged", "Changed" }, constraints.Rows.Cast<DataRow>().Select(x => (string)x["State"]));
        Assert.Equal(("PRIMARY KEY CLUSTERED ([Id] ASC)", "DEFAULT ((0)) FOR [Id]"),
            ((string)constraints.Rows[0]["Left"], (string)constraints.Rows[1]["Left"]));
        // Same n and system-named on both sides, so the only difference is clustered versus
        // nonclustered, and that alone makes the key Changed.
        Assert.Equal("Changed", TableStructureRows.Constraints(Side(0, true), Side(0, true, false), settings).Rows[0]["State"]);
    }

    [Fact]
    public void TriggersAndChangeTrackingAreComparedByTheirText()
    {
        const string trigger = "CREATE TRIGGER TR_A ON T AFTER INSERT AS SELECT 1";
        var left = new Table { Name = "T",
            ChangeTrackingInfo = new TableChangeTracking { IsAutoCleanup = true, RetentionText = "2 DAYS" } };
        left.TriggerList.Add(new Trigger { Name = "TR_A", Text = trigger });
        var right = new Table { Name = "T" };
        // The trigger text is identical, so only IsDisabled on the right can make the trigger
        // Changed.
        right.TriggerList.Add(new Trigger { Name = "TR_A", Text = trigger, IsDisabled = true });

        var settings = new Settings().TableStructureDiff;
        Assert.Equal("Changed", TableStructureRows.Triggers(left, right, settings).Rows[0]["State"]);
        // Change tracking is set only on the left, so the row is LeftNew. Its text is built from
        // IsAutoCleanup and RetentionText.
        var tracking = TableStructureRows.ChangeTracking(left, right, settings).Rows[0];
        Assert.Equal("LeftNew", tracking["State"]);
        Assert.Equal("CHANGE_TRACKING = ON (AUTO_CLEANUP = ON, RETENTION = 2 DAYS)", tracking["Left"]);
    }

    [Fact]
    public void SelectedRowsTextDiffComparesEachSidesDefinitions()
    {
        // A copy keeps the original lists intact. RemoveAt(0) drops Id, leaving Name, Date and
        // Added; RemoveAt(1) then drops Date, leaving Name and Added.
        var selected = Lists()[0].Copy();
        selected.Rows.RemoveAt(0);
        selected.Rows.RemoveAt(1);

        // The false flag selects the left side. Added has no left definition, so only the first
        // line, Name, is checked.
        Assert.Equal("[Name] nvarchar(50) NULL", TableStructureRows.SideText(selected, false).Split(Environment.NewLine)[0]);
        // The right side joins each selected row's definition with NewLine.
        Assert.Equal("[Name] nvarchar(100) NULL" + Environment.NewLine + "[Added] bit NULL",
            TableStructureRows.SideText(selected, true));
        // A null table gives an empty string rather than throwing.
        Assert.Equal(string.Empty, TableStructureRows.SideText(null, true));
    }

    [Fact]
    public void ViewDdlListsHoldEachSidesIndexAndTriggerScripts()
    {
        // The same definition; the left has an index and a trigger, the right a changed trigger.
        var left = new View { Name = "V_Orders", OwnerSchema = "dbo", Text = "CREATE VIEW V_Orders AS SELECT Id FROM Orders" };
        left.ViewIndexList.Add(new Index { Name = "IX_V", Options = IndexKind.Clustered, OwnerObject = left,
            Columns = new List<KeyColumn> { new KeyColumn { ColumnName = "Id" } } });
        // The left trigger ends in CRLF and differs from the right one in its body.
        left.TriggerList.Add(new Trigger { Name = "TR_V",
            Text = "CREATE TRIGGER TR_V ON V_Orders INSTEAD OF INSERT AS SELECT 1\r\n" });
        var right = new View { Name = "V_Orders", OwnerSchema = "dbo", Text = left.Text };
        right.TriggerList.Add(new Trigger { Name = "TR_V",
            Text = "CREATE TRIGGER TR_V ON V_Orders INSTEAD OF INSERT AS SELECT 2" });

        // The script is built from the kind, schema, view name and key columns, with each column
        // marked ASC.
        Assert.Equal("CREATE CLUSTERED INDEX [IX_V] ON [dbo].[V_Orders] ([Id] ASC)", left.DDLForIndexes());
        var settings = new Settings().ViewDefinitionDiff;
        var indexes = ViewDefinitionRows.Indexes(left, right, settings);
        Assert.Equal("LeftNew", indexes.Rows[0]["State"]);
        // The index exists only on the left, so its right cell is DBNull.
        Assert.Equal(DBNull.Value, indexes.Rows[0]["Right"]);
        var triggers = ViewDefinitionRows.Triggers(left, right, settings);
        Assert.Equal("Changed", triggers.Rows[0]["State"]);
        // The left cell shows the trigger text without its trailing CRLF.
        Assert.Equal("CREATE TRIGGER TR_V ON V_Orders INSTEAD OF INSERT AS SELECT 1", triggers.Rows[0]["Left"]);
        // Both views share the same Text, so the definition is Unchanged.
        Assert.Equal("Unchanged", ViewDefinitionRows.Definition(left, right).Rows[0]["State"]);
        Assert.Empty(ViewDefinitionRows.Ddl("Indexes", "", "A", null, "B").Rows);
        // Kinds the settings do not check are left out.
        settings.CheckTriggers = false;
        Assert.Empty(ViewDefinitionRows.Triggers(left, right, settings).Rows);
    }

    [Fact]
    public void ViewColumnsAreReadByNameInPositionOrderUpToTheLimit()
    {
        // The catalog database's INFORMATION_SCHEMA.COLUMNS is filled by hand and disposed when
        // the test ends.
        using (var db = new CatalogDatabase())
        {
            // V_Orders columns are inserted out of position order. Code belongs to schema sales
            // and Other to table Orders, and the expected result holds neither.
            db.Execute(@"INSERT INTO INFORMATION_SCHEMA.COLUMNS
                (TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION, DATA_TYPE, IS_NULLABLE) VALUES
                ('V_Orders', 'Total', 2, 'money', 'YES'), ('V_Orders', 'Id', 1, 'int', 'NO'),
                ('V_Orders', 'Extra', 3, 'bit', 'YES'), ('Orders', 'Other', 1, 'int', 'NO');
                INSERT INTO INFORMATION_SCHEMA.COLUMNS (TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION)
                VALUES ('sales', 'V_Orders', 'Code', 0);");
            int? count = null;
            // RecordLimit 2 keeps Id and Total, positions 1 and 2, and cuts off Extra at 3. The
            // callback stores the count it is given.
            var columns = new Project { OpenInfo = new StandInOpenInfo(db, "main") }
                .SelectTableColumns(new MssqlOptions { RecordLimit = 2 }, "dbo", "V_Orders", true, x => count = x);

            Assert.Equal(new[] { "Id", "Total" },
                columns.Rows.Cast<DataRow>().Select(x => (string)x[MssqlColumnMetadata.ColumnName]));
            // The callback's count equals the number of rows returned, 2, not the three columns
            // the view has.
            Assert.Equal(2, count);
        }
    }

    [Fact]
    public void ExportedWorkbookHasASheetPerTableWithItsCells()
    {
        var sheets = Lists().Select(x => Tuple.Create(x.TableName, x)).ToList();
        // A null table still gets a named sheet, with no rows in it.
        sheets.Add(Tuple.Create("Empty", (DataTable)null));
        var path = TestData.TempFile("e.xlsx");
        try
        {
            ProjectTarget.Export(path, sheets);
            var workbook = new Dictionary<string, List<List<string>>>();
            // Reads each sheet back as rows of cell text, taking inline string text when present
            // and otherwise the cell value.
            using (var document = SpreadsheetDocument.Open(path, false))
                foreach (var sheet in document.WorkbookPart.Workbook.Sheets.Elements<Sheet>())
                    workbook[sheet.Name] = ((WorksheetPart)document.WorkbookPart.GetPartById(sheet.Id)).Worksheet
                        .Descendants<Row>().Select(r => r.Elements<Cell>()
                            .Select(c => c.InlineString?.InnerText ?? c.CellValue?.Text).ToList()).ToList();

            Assert.Equal(new[] { "Columns", "Constraints", "Indexes", "Triggers", "ChangeTracking", "Empty" }, workbook.Keys);
            // Row 0 of a sheet holds the DataTable's column names.
            Assert.Equal(new[] { "State", "Name", "LeftPosition", "Left", "RightPosition", "Right" }, workbook["Columns"][0]);
            // Row 2 is Name, after the header and Id; positions are written as text such as "2".
            Assert.Equal(new[] { "Changed", "Name", "2", "[Name] nvarchar(50) NULL", "2", "[Name] nvarchar(100) NULL" },
                workbook["Columns"][2]);
            // Empty cells are left out of the row.
            Assert.Equal(new[] { "RightNew", "Added", "4", "[Added] bit NULL" }, workbook["Columns"][4]);
            // The Triggers list has no rows, so its sheet holds only the header row.
            Assert.Single(workbook["Triggers"]);
            Assert.Empty(workbook["Empty"]);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void ASideTableGoesToCsvWithHeaderAndQuotedFields()
    {
        var table = new DataTable("Left");
        table.Columns.Add("State", typeof(string));
        table.Columns.Add("Name", typeof(object));
        table.Rows.Add("Changed", "Smith, \"Jr\"");
        table.Rows.Add("LeftNew", DBNull.Value);
        var path = TestData.TempFile("left.csv");
        try
        {
            DelimitedText.WriteFile(path, table);
            // The header line comes first. A field with a comma or a quote is wrapped in quotes
            // with its inner quotes doubled, and DBNull becomes an empty field after the last
            // comma.
            Assert.Equal(new[] { "State,Name", "Changed,\"Smith, \"\"Jr\"\"\"", "LeftNew," }, File.ReadAllLines(path));
        }
        finally
        {
            File.Delete(path);
        }
    }
}
