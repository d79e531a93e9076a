using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using AccdbMerge.Common;
using GarmeZo.Data;
using GarmeZo.Updates;
using MssqlMerge.Data;
using GarmeZo.Dal;
using Xunit;

public class ProfileAndLicenceTests
{
    static string TempFile(string name) => Path.Combine(Path.GetTempPath(), "profile-tests-" + Guid.NewGuid().ToString("N") + "-" + name);

    static DiffProfile SampleProfile(Guid mappingId, Guid queryId)
    {
        return new DiffProfile
        {
            TableMappings = new List<DiffProfile.TableMapping>
            {
                new DiffProfile.TableMapping
                {
                    Id = mappingId,
                    DisplayName = "Orders - OrdersArchive",
                    Created = new DateTime(2024, 5, 1, 10, 30, 0),
                    TableName1 = new DiffProfile.TableName { Schema = "dbo", Name = "Orders" },
                    TableName2 = new DiffProfile.TableName { Schema = "arc", Name = "OrdersArchive" },
                    ColumnMappings = new List<DiffProfile.ColumnMapping>
                    {
                        new DiffProfile.ColumnMapping { Type = FieldMapItemType.Key, SortOrder = ListSortDirection.Ascending, Name1 = "Id", Name2 = "OrderId" },
                        new DiffProfile.ColumnMapping { Type = FieldMapItemType.Compare, Name1 = "Total", Name2 = "Amount" },
                    },
                    ShowInBatchDD = true,
                },
            },
            Queries = new List<DiffProfile.Query>
            {
                new DiffProfile.Query { Id = queryId, Title = "Open orders", Text = "SELECT * FROM [dbo].[Orders]", QueryDirection = QueryDirection.RightToLeft },
            },
            DataSlices = new List<DiffProfile.DataSlice>
            {
                new DiffProfile.DataSlice
                {
                    Name = "Sales",
                    Items = new List<DiffProfile.DataSliceItem>
                    {
                        new DiffProfile.DataSliceItem { Type = BatchTableType.Both, DisplayName = "dbo.Customers" },
                        new DiffProfile.DataSliceItem { Type = BatchTableType.Left, DisplayName = "Orders - OrdersArchive", CustomItemId = mappingId },
                    },
                },
            },
        };
    }

    [Fact]
    public void ProfileFileIsWrittenAndReadBackWithMappingsQueriesAndSlices()
    {
        var path = TempFile("p.xml");
        var mappingId = Guid.NewGuid();
        var queryId = Guid.NewGuid();
        try
        {
            SampleProfile(mappingId, queryId).Save(path);
            var read = DiffProfile.Load(path);

            Assert.Equal(path, read.SourcePath);
            Assert.Equal(DiffProfile.CurrentVersion, read.Version);
            var mapping = Assert.Single(read.TableMappings);
            Assert.Equal(mappingId, mapping.Id);
            Assert.Equal("Orders - OrdersArchive", mapping.DisplayName);
            Assert.Equal(new DateTime(2024, 5, 1, 10, 30, 0), mapping.Created);
            Assert.Equal(("dbo", "Orders"), (mapping.TableName1.Schema, mapping.TableName1.Name));
            Assert.Equal(("arc", "OrdersArchive"), (mapping.TableName2.Schema, mapping.TableName2.Name));
            Assert.True(mapping.ShowInBatchDD);
            Assert.False(mapping.OnlyKeys);
            Assert.Collection(mapping.ColumnMappings,
                c => Assert.Equal((FieldMapItemType.Key, (ListSortDirection?)ListSortDirection.Ascending, "Id", "OrderId"), (c.Type, c.SortOrder, c.Name1, c.Name2)),
                c => Assert.Equal((FieldMapItemType.Compare, (ListSortDirection?)null, "Total", "Amount"), (c.Type, c.SortOrder, c.Name1, c.Name2)));

            var query = Assert.Single(read.Queries);
            Assert.Equal((queryId, "Open orders", "SELECT * FROM [dbo].[Orders]"), (query.Id, query.Title, query.Text));
            Assert.Equal(QueryDirection.RightToLeft, query.QueryDirection);
            Assert.Equal(DiffProfile.Query.RunAgainstTarget, query.RunAgainst);

            var slice = Assert.Single(read.DataSlices);
            Assert.Equal("Sales", slice.Name);
            Assert.Collection(slice.Items,
                i => Assert.Equal((BatchTableType.Both, "dbo.Customers", Guid.Empty), (i.Type, i.DisplayName, i.CustomItemId)),
                i => Assert.Equal((BatchTableType.Left, "Orders - OrdersArchive", mappingId), (i.Type, i.DisplayName, i.CustomItemId)));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void ProfileSavedAgainGoesToTheFileItWasReadFrom()
    {
        var path = TempFile("p.xml");
        try
        {
            SampleProfile(Guid.NewGuid(), Guid.NewGuid()).Save(path);
            var read = DiffProfile.Load(path);
            read.DataSlices.Clear();
            read.Queries.RemoveAt(0);
            read.Save();

            var again = DiffProfile.Load(path);
            Assert.Empty(again.DataSlices);
            Assert.Empty(again.Queries);
            Assert.Single(again.TableMappings);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void OlderFileWithoutSlicesReadsThemAsNull()
    {
        var path = TempFile("p.xml");
        try
        {
            new DiffProfile { Queries = new List<DiffProfile.Query> { new DiffProfile.Query { Title = "q" } } }.Save(path);
            var read = DiffProfile.Load(path);
            Assert.Null(read.DataSlices);
            Assert.Null(read.TableMappings);
            Assert.Equal(QueryDirection.Both, Assert.Single(read.Queries).QueryDirection);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void Version1FileIsConvertedWithTheTableNameSplitIntoSchemaAndName()
    {
        var path = TempFile("v1.xml");
        try
        {
            var v1 = new DiffProfileV1
            {
                Version = 1,
                TableMappings = new List<DiffProfileV1.TableMapping>
                {
                    new DiffProfileV1.TableMapping
                    {
                        TableName = "sales.Orders",
                        OnlyKeys = true,
                        ColumnMappings = new List<DiffProfileV1.ColumnMapping> { new DiffProfileV1.ColumnMapping { Type = FieldMapItemType.Key, Name = "Id" } },
                    },
                },
                Queries = new List<DiffProfileV1.Query> { new DiffProfileV1.Query { Title = "q1", Text1 = "SELECT 1", Text2 = "SELECT 2", RunAgainst = DiffProfileV1.Query.RunAgainstSource } },
            };
            using (var writer = System.Xml.XmlWriter.Create(path))
                new System.Runtime.Serialization.DataContractSerializer(typeof(DiffProfileV1)).WriteObject(writer, v1);

            var read = DiffProfile.Load(path);

            Assert.Equal(DiffProfile.CurrentVersion, read.Version);
            var mapping = Assert.Single(read.TableMappings);
            Assert.NotEqual(Guid.Empty, mapping.Id);
            Assert.Equal(("sales", "Orders"), (mapping.TableName1.Schema, mapping.TableName1.Name));
            Assert.Equal(("sales", "Orders"), (mapping.TableName2.Schema, mapping.TableName2.Name));
            Assert.True(mapping.OnlyKeys);
            Assert.Equal("Id", Assert.Single(mapping.ColumnMappings).Name);
            var query = Assert.Single(read.Queries);
            Assert.Equal(("q1", "SELECT 1", "SELECT 2"), (query.Title, query.Text1, query.Text2));
            Assert.Equal(QueryDirection.LeftToRight, query.QueryDirection);
            Assert.Null(read.DataSlices);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void StartPageEntryLoadsItsRelativeFileAndBecomesCurrent()
    {
        var folder = Path.GetTempPath();
        var path = TempFile("p.xml");
        try
        {
            SampleProfile(Guid.NewGuid(), Guid.NewGuid()).Save(path);
            var info = new Settings.DiffProfileInfo { FileName = Path.GetFileName(path), Errors = "old" };

            Assert.True(DiffProfile.Load(info, folder));

            Assert.NotNull(info.Data);
            Assert.Null(info.Errors);
            Assert.Same(info.Data, DiffProfile.Current);
            Assert.Equal(Path.Combine(folder, info.FileName), info.Data.SourcePath);
        }
        finally
        {
            DiffProfile.Current = null;
            File.Delete(path);
        }
    }

    [Fact]
    public void StartPageEntryWhoseFileIsMissingOrBrokenKeepsTheErrorAndNoData()
    {
        var missing = new Settings.DiffProfileInfo { FileName = TempFile("missing.xml") };
        Assert.False(DiffProfile.Load(missing, Path.GetTempPath()));
        Assert.Null(missing.Data);
        Assert.False(string.IsNullOrEmpty(missing.Errors));

        var broken = TempFile("broken.xml");
        try
        {
            File.WriteAllText(broken, "<not a profile");
            var info = new Settings.DiffProfileInfo { FileName = broken };
            Assert.False(DiffProfile.Load(info, Path.GetTempPath()));
            Assert.Null(info.Data);
            Assert.False(string.IsNullOrEmpty(info.Errors));
        }
        finally
        {
            File.Delete(broken);
        }
    }

    [Fact]
    public void AddingAProfileMakesAnEmptyFileAndPutsItFirstOnce()
    {
        var path = TempFile("new.xml");
        var list = new List<Settings.DiffProfileInfo> { new Settings.DiffProfileInfo { FileName = "other.xml" } };
        try
        {
            var info = DiffProfile.AddToList(list, path);

            Assert.Same(info, list[0]);
            Assert.Equal(path, info.FileName);
            var created = DiffProfile.Load(path);
            Assert.Empty(created.TableMappings);
            Assert.Empty(created.Queries);
            Assert.Empty(created.DataSlices);
            Assert.Null(DiffProfile.AddToList(list, path));
            Assert.Equal(2, list.Count);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void LicenceCheckReportsAKeyAsNotValid()
    {
        new ServerConnectionInfo().TryReadLicense("ABCD-EFGH-IJKL-MNOP", out string owner, out bool isValid, out DateTime expiry, out int count);
        Assert.False(isValid);
        Assert.Null(owner);
        Assert.Equal(0, count);
    }

    [Fact]
    public void ActivationIsRefusedAndTheKeyIsNotKept()
    {
        var settings = new Settings.LicenseSettings();
        var response = LicenseActivation.Activate(new ServerConnectionInfo(), "ABCD-EFGH-IJKL-MNOP", "user@example.com", settings);
        Assert.Equal(LicenseResponse.ResponseStatus.Refused, response.Status);
        Assert.False(string.IsNullOrEmpty(response.Message));
        Assert.Null(settings.Key);
    }
}
