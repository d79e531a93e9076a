using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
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
    static Table.TableColumn Column(string name, string type, bool nullable = true) =>
        new Table.TableColumn { Name = name, SqlType = type, IsNullable = nullable };

    static Index NewIndex(string name, IndexKind kind) => new Index { Name = name, Options = kind };

    static UniqueConstraint Unique(string name, IndexKind kind) => new UniqueConstraint { Name = name, Options = kind };

    /// <summary>
    /// Orders on two sides: Name is wider on the right, Added only on the right; IX_Date is
    /// clustered on the left only, IX_Customer only on the left; UQ_Code is clustered on the left,
    /// CK_Qty only on the right.
    /// </summary>
    static Table[] OrdersPair()
    {
        var left = new Table { Name = "Orders", OwnerSchema = "dbo" };
        left.Columns = new List<Table.TableColumn> { Column("Id", "int", false), Column("Name", "nvarchar(50)"), Column("Date", "datetime") };
        left.IndexList.Add(NewIndex("IX_Date", IndexKind.Clustered));
        left.IndexList.Add(NewIndex("IX_Customer", IndexKind.NonClustered));
        left.UniqueList.Add(Unique("UQ_Code", IndexKind.Clustered));

        var right = new Table { Name = "Orders", OwnerSchema = "dbo" };
        right.Columns = new List<Table.TableColumn> { Column("Id", "int", false), Column("Name", "nvarchar(100)"), Column("Date", "datetime"), Column("Added", "bit") };
        right.IndexList.Add(NewIndex("IX_Date", IndexKind.NonClustered));
        right.UniqueList.Add(Unique("UQ_Code", IndexKind.NonClustered));
        right.CheckList.Add(new CheckConstraint { Name = "CK_Qty", Expression = "([Qty]>(0))" });
        foreach (var index in left.IndexList)
            index.Members = left;
        foreach (var index in right.IndexList)
            index.Members = right;
        return new[] { left, right };
    }

    static Dictionary<string, string> States(DataTable list) =>
        list.Rows.Cast<DataRow>().ToDictionary(x => (string)x[TableStructureRows.NameColumn], x => (string)x[TableStructureRows.StateColumn]);

    static Settings.TableStructureDiffSettings AllChecked() => new Settings.TableStructureDiffSettings
    {
        CheckColumnOrder = true,
        CheckDefaultConstraints = true,
        CheckCheckConstraints = true,
        CheckUniqueConstraints = true,
        CheckFkConstraints = true,
        CheckIndexes = true,
        CheckTriggers = true,
        CheckChangeTracking = true,
    };

    [Fact]
    public void StructureListsGiveEachColumnConstraintAndIndexItsState()
    {
        var pair = OrdersPair();
        var lists = TableStructureRows.All(pair[0], pair[1], ColumnOrderType.AscendingOrdinalPosition, AllChecked());

        Assert.Equal(new[] { "Columns", "Constraints", "Indexes", "Triggers", "ChangeTracking" }, lists.Select(x => x.TableName));
        Assert.Equal(new[] { "Id", "Name", "Date", "Added" }, lists[0].Rows.Cast<DataRow>().Select(x => (string)x["Name"]));
        Assert.Equal(new Dictionary<string, string> { ["Id"] = "Unchanged", ["Name"] = "Changed", ["Date"] = "Unchanged", ["Added"] = "RightNew" }, States(lists[0]));
        Assert.Equal(new Dictionary<string, string> { ["UQ_Code"] = "Changed", ["CK_Qty"] = "RightNew" }, States(lists[1]));
        Assert.Equal(new Dictionary<string, string> { ["IX_Customer"] = "LeftNew", ["IX_Date"] = "Changed" }, States(lists[2]));
        Assert.Empty(lists[3].Rows);
        Assert.Empty(lists[4].Rows);
        Assert.Equal(new[] { "UNIQUE", "CHECK" }, lists[1].Rows.Cast<DataRow>().Select(x => (string)x["Kind"]));

        var name = lists[0].Rows[1];
        Assert.Equal("[Name] nvarchar(50) NULL", name["Left"]);
        Assert.Equal("[Name] nvarchar(100) NULL", name["Right"]);
        Assert.Equal(DBNull.Value, lists[0].Rows[3]["Left"]);
        Assert.Equal(4, lists[0].Rows[3]["RightPosition"]);
    }

    [Fact]
    public void SummaryCountsEachListsRowsByState()
    {
        var pair = OrdersPair();
        var summary = TableStructureRows.Summary(TableStructureRows.All(pair[0], pair[1], ColumnOrderType.AscendingOrdinalPosition, AllChecked()));
        var columns = summary.Rows[0];
        Assert.Equal("Columns", columns["List"]);
        Assert.Equal(new object[] { 0, 1, 1, 2 }, new[] { columns["LeftNew"], columns["RightNew"], columns["Changed"], columns["Unchanged"] });
        Assert.Equal(5, summary.Rows.Count);
    }

    [Fact]
    public void MovedColumnIsChangedOnlyWhenSettingsCheckColumnOrder()
    {
        var left = new Table { Name = "T", Columns = new List<Table.TableColumn> { Column("A", "int"), Column("B", "int") } };
        var right = new Table { Name = "T", Columns = new List<Table.TableColumn> { Column("B", "int"), Column("A", "int") } };

        Assert.All(States(TableStructureRows.Columns(left, right, ColumnOrderType.AscendingOrdinalPosition, true)).Values, x => Assert.Equal("Changed", x));
        Assert.All(States(TableStructureRows.Columns(left, right, ColumnOrderType.AscendingOrdinalPosition, false)).Values, x => Assert.Equal("Unchanged", x));
    }

    [Fact]
    public void ColumnOrderByNameSortsTheColumnsListByName()
    {
        var pair = OrdersPair();
        var columns = TableStructureRows.Columns(pair[0], pair[1], ColumnOrderType.AscendingName, true);
        Assert.Equal(new[] { "Added", "Date", "Id", "Name" }, columns.Rows.Cast<DataRow>().Select(x => (string)x["Name"]));
    }

    [Fact]
    public void KindsTheSettingsDoNotCheckAreLeftOutOfTheLists()
    {
        var pair = OrdersPair();
        var settings = AllChecked();
        settings.CheckIndexes = false;
        settings.CheckUniqueConstraints = false;
        var lists = TableStructureRows.All(pair[0], pair[1], ColumnOrderType.AscendingOrdinalPosition, settings);
        Assert.Empty(lists[2].Rows);
        Assert.Equal(new[] { "CK_Qty" }, States(lists[1]).Keys);
    }

    [Fact]
    public void ConstraintsMatchThePrimaryKeyAndDefaultsWhateverTheirNames()
    {
        var id = Column("Id", "int", false);
        var left = new Table { Name = "T", Columns = new List<Table.TableColumn> { id }, PrimaryKey = new PrimaryKeyConstraint { Name = "PK__T__1" } };
        left.PrimaryKey.MemberColumns.Add(id);
        left.DefaultConstraintList.Add(new DefaultConstraint { Name = "DF__T__Id__1", ColumnName = "Id", Expression = "((0))" });
        var right = new Table { Name = "T", Columns = new List<Table.TableColumn> { id }, PrimaryKey = new PrimaryKeyConstraint { Name = "PK__T__2" } };
        right.PrimaryKey.MemberColumns.Add(id);
        right.DefaultConstraintList.Add(new DefaultConstraint { Name = "DF__T__Id__2", ColumnName = "Id", Expression = "((1))" });

        var constraints = TableStructureRows.Constraints(left, right, AllChecked());

        Assert.Equal(new[] { "Changed", "Changed" }, constraints.Rows.Cast<DataRow>().Select(x => (string)x["State"]));
        Assert.Equal("CONSTRAINT [DF__T__Id__1] DEFAULT ((0)) FOR [Id]", constraints.Rows[1]["Left"]);
    }

    [Fact]
    public void TriggersAndChangeTrackingAreComparedByTheirText()
    {
        var left = new Table { Name = "T", ChangeTrackingInfo = new TableChangeTracking { IsAutoCleanup = true, RetentionText = "2 DAYS" } };
        left.TriggerList.Add(new Trigger { Name = "TR_A", Text = "CREATE TRIGGER TR_A ON T AFTER INSERT AS SELECT 1" });
        var right = new Table { Name = "T" };
        right.TriggerList.Add(new Trigger { Name = "TR_A", Text = "CREATE TRIGGER TR_A ON T AFTER INSERT AS SELECT 1", IsDisabled = true });

        var settings = AllChecked();
        Assert.Equal("Changed", TableStructureRows.Triggers(left, right, settings).Rows[0]["State"]);
        var tracking = TableStructureRows.ChangeTracking(left, right, settings).Rows[0];
        Assert.Equal("LeftNew", tracking["State"]);
        Assert.Equal("CHANGE_TRACKING = ON (AUTO_CLEANUP = ON, RETENTION = 2 DAYS)", tracking["Left"]);
    }

    [Fact]
    public void SelectedRowsTextDiffComparesEachSidesDefinitions()
    {
        var pair = OrdersPair();
        var selected = TableStructureRows.Columns(pair[0], pair[1], ColumnOrderType.AscendingOrdinalPosition, true).Copy();
        selected.Rows.RemoveAt(0);
        selected.Rows.RemoveAt(1);

        Assert.Equal("[Name] nvarchar(50) NULL", TableStructureRows.SideText(selected, false).Split(Environment.NewLine)[0]);
        Assert.Equal("[Name] nvarchar(100) NULL" + Environment.NewLine + "[Added] bit NULL", TableStructureRows.SideText(selected, true));
        Assert.Equal(string.Empty, TableStructureRows.SideText(null, true));
    }

    /// <summary>
    /// V_Orders on two sides with the same definition: the left has an index and a trigger, the
    /// right only a changed trigger.
    /// </summary>
    [Fact]
    public void ViewDdlListsHoldEachSidesIndexAndTriggerScripts()
    {
        var left = new View { Name = "V_Orders", OwnerSchema = "dbo", Text = "CREATE VIEW V_Orders AS SELECT Id FROM Orders" };
        left.ViewIndexList.Add(new Index { Name = "IX_V", Options = IndexKind.Clustered, Members = left, Columns = new List<KeyColumn> { new KeyColumn { ColumnName = "Id" } } });
        left.TriggerList.Add(new Trigger { Name = "TR_V", Text = "CREATE TRIGGER TR_V ON V_Orders INSTEAD OF INSERT AS SELECT 1\r\n" });
        var right = new View { Name = "V_Orders", OwnerSchema = "dbo", Text = "CREATE VIEW V_Orders AS SELECT Id FROM Orders" };
        right.TriggerList.Add(new Trigger { Name = "TR_V", Text = "CREATE TRIGGER TR_V ON V_Orders INSTEAD OF INSERT AS SELECT 2" });

        Assert.Equal("CREATE CLUSTERED INDEX [IX_V] ON [dbo].[V_Orders] ([Id] ASC)", left.DDLForIndexes());
        Assert.Equal(string.Empty, right.DDLForIndexes());

        var indexes = ViewDefinitionRows.Ddl("Indexes", left.DDLForIndexes(), left.Name, right.DDLForIndexes(), right.Name);
        Assert.Equal("LeftNew", indexes.Rows[0]["State"]);
        Assert.Equal(DBNull.Value, indexes.Rows[0]["Right"]);
        var triggers = ViewDefinitionRows.Ddl("Triggers", left.DDLForTriggers(), left.Name, right.DDLForTriggers(), right.Name);
        Assert.Equal("Changed", triggers.Rows[0]["State"]);
        Assert.Equal("CREATE TRIGGER TR_V ON V_Orders INSTEAD OF INSERT AS SELECT 1", triggers.Rows[0]["Left"]);
        Assert.Equal("Unchanged", ViewDefinitionRows.Definition(left, right).Rows[0]["State"]);
        Assert.Empty(ViewDefinitionRows.Ddl("Indexes", "", "A", null, "B").Rows);
    }

    /// <summary>
    /// The open info of a made-up database in the SQL Server stand-in.
    /// </summary>
    class StandInOpenInfo : ProjectOpenInfo
    {
        internal CatalogDatabase StandIn;

        internal override DbConnection OpenConnection(bool p0 = false, bool p1 = false, IProjectActions p2 = null) =>
            p1 ? StandIn.CreateConnection() : StandIn.OpenConnection();
    }

    [Fact]
    public void ViewColumnsAreReadByNameInPositionOrderUpToTheLimit()
    {
        using (var db = new CatalogDatabase())
        {
            db.Execute(@"INSERT INTO INFORMATION_SCHEMA.COLUMNS (TABLE_NAME, COLUMN_NAME, ORDINAL_POSITION, DATA_TYPE, IS_NULLABLE) VALUES
                ('V_Orders', 'Total', 2, 'money', 'YES'), ('V_Orders', 'Id', 1, 'int', 'NO'), ('V_Orders', 'Extra', 3, 'bit', 'YES'),
                ('Orders', 'Other', 1, 'int', 'NO');");
            var project = new Project { OpenInfo = new StandInOpenInfo { StandIn = db } };
            int? count = null;

            var columns = project.SelectTableColumns(new MssqlOptions { RecordLimit = 2 }, "V_Orders", true, x => count = x);

            Assert.Equal(new[] { "Id", "Total" }, columns.Rows.Cast<DataRow>().Select(x => (string)x[MssqlColumnMetadata.ColumnName]));
            Assert.Equal(2, count);
        }
    }

    static Dictionary<string, List<List<string>>> ReadWorkbook(string path)
    {
        var result = new Dictionary<string, List<List<string>>>();
        using (var document = SpreadsheetDocument.Open(path, false))
        {
            var workbook = document.WorkbookPart;
            foreach (var sheet in workbook.Workbook.Sheets.Elements<Sheet>())
            {
                var part = (WorksheetPart)workbook.GetPartById(sheet.Id);
                result[sheet.Name] = part.Worksheet.Descendants<Row>()
                    .Select(r => r.Elements<Cell>().Select(c => c.InlineString?.InnerText ?? c.CellValue?.Text).ToList())
                    .ToList();
            }
        }
        return result;
    }

    [Fact]
    public void ExportedWorkbookHasASheetPerTableWithItsCells()
    {
        var pair = OrdersPair();
        var lists = TableStructureRows.All(pair[0], pair[1], ColumnOrderType.AscendingOrdinalPosition, AllChecked());
        var numbers = new DataTable("Numbers");
        numbers.Columns.Add("N", typeof(int));
        numbers.Columns.Add("Text", typeof(string));
        numbers.Rows.Add(42, "a \"b\"");
        var sheets = lists.Select(x => Tuple.Create(x.TableName, x)).ToList();
        sheets.Add(Tuple.Create("Numbers", numbers));
        sheets.Add(Tuple.Create("Empty", (DataTable)null));
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
        try
        {
            ProjectTarget.Export(path, sheets);
            var workbook = ReadWorkbook(path);

            Assert.Equal(new[] { "Columns", "Constraints", "Indexes", "Triggers", "ChangeTracking", "Numbers", "Empty" }, workbook.Keys);
            Assert.Equal(new[] { "State", "Name", "LeftPosition", "Left", "RightPosition", "Right" }, workbook["Columns"][0]);
            Assert.Equal(new[] { "Changed", "Name", "2", "[Name] nvarchar(50) NULL", "2", "[Name] nvarchar(100) NULL" }, workbook["Columns"][2]);
            // Empty cells are left out of the row.
            Assert.Equal(new[] { "RightNew", "Added", "4", "[Added] bit NULL" }, workbook["Columns"][4]);
            Assert.Equal(new[] { "42", "a \"b\"" }, workbook["Numbers"][1]);
            Assert.Single(workbook["Triggers"]);
            Assert.Empty(workbook["Empty"]);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void DelimitedExporterWritesHeaderAndQuotedFields()
    {
        var text = new StringWriter();
        var exporter = new DelimitedExporter<string[]>(text);
        exporter.AddColumn("Id", x => x[0]);
        exporter.AddColumn("Note", ColumnOptions.Narrow, x => x[1]);

        exporter.AddRows(new List<string[]> { new[] { "1", "plain" }, new[] { "2", "a, \"b\"\nc" }, new[] { "3", null } }, true);

        var nl = Environment.NewLine;
        Assert.Equal("Id,Note" + nl + "1,plain" + nl + "2,\"a, \"\"b\"\"\nc\"" + nl + "3," + nl, text.ToString());
    }

    [Fact]
    public void BatchExporterWritesRowsWithoutHeaderWhenNotAsked()
    {
        var text = new StringWriter();
        var exporter = new BatchExporter<int>(text, ";");
        exporter.AddColumn("N", x => x);
        exporter.AddColumn("Half", x => x / 2.0);

        exporter.AddRows(new List<int> { 1, 4 }, false);

        Assert.Equal("1;0.5" + Environment.NewLine + "4;2" + Environment.NewLine, text.ToString());
    }
}
