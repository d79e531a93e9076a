/*
 * Tests the diff profile and its helpers. A profile is saved and loaded back, a version 1 file is
 * converted on load, and a start-page entry loads a profile and makes it the current one. The
 * tests also cover adding a profile to the list, refusing a licence key and building help page
 * addresses. Each test that touches disk takes a path from TestData.TempFile and deletes the file
 * in a finally block, so a failed assertion leaves no file behind.
 */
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
    /// <summary>
    /// Builds one table mapping with a single key column, one query that holds its own mapping, and
    /// one data slice. The slice item points back at the mapping through the same Guid, so a round
    /// trip can show that the link survives.
    /// </summary>
    static DiffProfile SampleProfile(Guid mappingId) => new DiffProfile
    {
        TableMappings = new List<DiffProfile.TableMapping>
        {
            new DiffProfile.TableMapping
            {
                Id = mappingId,
                TableName1 = new DiffProfile.TableName { Schema = "dbo", Name = "Orders" },
                ColumnMappings = new List<DiffProfile.ColumnMapping>
                {
                    new DiffProfile.ColumnMapping { Type = FieldMapItemType.Key, SortOrder = ListSortDirection.Ascending,
                        Name1 = "Id", Name2 = "OrderId" },
                },
            },
        },
        Queries = new List<DiffProfile.Query> { new DiffProfile.Query { Title = "Open orders",
            QueryDirection = QueryDirection.RightToLeft,
            TableMappings = new List<DiffProfile.TableMapping> { new DiffProfile.TableMapping { Resultset = 2 } } } },
        DataSlices = new List<DiffProfile.DataSlice>
        {
            new DiffProfile.DataSlice
            {
                Name = "Sales",
                Items = new List<DiffProfile.DataSliceItem> { new DiffProfile.DataSliceItem { Type = BatchTableType.Left,
                    DisplayName = "Orders", CustomItemId = mappingId } },
            },
        },
    };

    [Fact]
    public void ProfileFileIsWrittenAndReadBackWithMappingsQueriesAndSlicesAndSavedAgainToIt()
    {
        var path = TestData.TempFile("p.xml");
        var mappingId = Guid.NewGuid();
        try
        {
            // The profile is written with an explicit path here; the later parameterless Save
            // depends on Load having recorded where the file came from.
            SampleProfile(mappingId).Save(path);
            var read = DiffProfile.Load(path);

            // The sample never sets Version, yet the file reads back with CurrentVersion, and
            // SourcePath is the path it was loaded from.
            Assert.Equal((path, DiffProfile.CurrentVersion), (read.SourcePath, read.Version));
            var mapping = Assert.Single(read.TableMappings);
            Assert.Equal((mappingId, "dbo", "Orders"), (mapping.Id, mapping.TableName1.Schema, mapping.TableName1.Name));
            var column = Assert.Single(mapping.ColumnMappings);
            // SortOrder is nullable, so the expected value is cast to ListSortDirection? to make
            // the two tuple types match for Assert.Equal.
            Assert.Equal((FieldMapItemType.Key, (ListSortDirection?)ListSortDirection.Ascending, "Id", "OrderId"),
                (column.Type, column.SortOrder, column.Name1, column.Name2));
            var query = Assert.Single(read.Queries);
            // RunAgainst was never set on the sample query, yet it reads back as RunAgainstTarget.
            // The query's nested mapping keeps its Resultset of 2.
            Assert.Equal((QueryDirection.RightToLeft, DiffProfile.Query.RunAgainstTarget, 2),
                (query.QueryDirection, query.RunAgainst, Assert.Single(query.TableMappings).Resultset));
            var item = Assert.Single(Assert.Single(read.DataSlices).Items);
            Assert.Equal((BatchTableType.Left, "Orders", mappingId), (item.Type, item.DisplayName, item.CustomItemId));

            // Saved again, it goes to the file it was read from.
            read.DataSlices.Clear();
            // Clearing the slices before saving lets the reload show that the new content reached
            // the original path.
            read.Save();
            Assert.Empty(DiffProfile.Load(path).DataSlices);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void Version1FileIsConvertedWithTheTableNameSplitIntoSchemaAndName()
    {
        var path = TestData.TempFile("v1.xml");
        try
        {
            var v1 = new DiffProfileV1
            {
                Version = 1,
                TableMappings = new List<DiffProfileV1.TableMapping>
                    { new DiffProfileV1.TableMapping { TableName = "sales.Orders" } },
                Queries = new List<DiffProfileV1.Query>
                    { new DiffProfileV1.Query { Title = "q1", RunAgainst = DiffProfileV1.Query.RunAgainstSource } },
            };
            // Writes the old layout directly with DataContractSerializer for DiffProfileV1, so
            // Load has to recognise and convert a version 1 file.
            using (var writer = System.Xml.XmlWriter.Create(path))
                new System.Runtime.Serialization.DataContractSerializer(typeof(DiffProfileV1)).WriteObject(writer, v1);

            var read = DiffProfile.Load(path);

            Assert.Equal(DiffProfile.CurrentVersion, read.Version);
            var mapping = Assert.Single(read.TableMappings);
            // The version 1 mapping had no Id; the converted mapping must still get a non-empty
            // Guid.
            Assert.NotEqual(Guid.Empty, mapping.Id);
            // The single name "sales.Orders" is split at the dot, and the same schema and name
            // fill both TableName1 and TableName2.
            Assert.Equal(("sales", "Orders"), (mapping.TableName1.Schema, mapping.TableName1.Name));
            Assert.Equal(("sales", "Orders"), (mapping.TableName2.Schema, mapping.TableName2.Name));
            // RunAgainstSource in version 1 becomes LeftToRight.
            Assert.Equal(QueryDirection.LeftToRight, Assert.Single(read.Queries).QueryDirection);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void StartPageEntryLoadsItsRelativeFileAndBecomesCurrentOrKeepsTheErrorOfAMissingFile()
    {
        // The entry stores only the file name, so Load(info, folder) has to join it to the folder.
        // The SourcePath check below shows that the joined path equals the original.
        var folder = Path.GetTempPath();
        var path = TestData.TempFile("p.xml");
        try
        {
            SampleProfile(Guid.NewGuid()).Save(path);
            // Errors starts out as "old" so the test can show that a successful load clears a
            // stale message.
            var info = new Settings.DiffProfileInfo { FileName = Path.GetFileName(path), Errors = "old" };
            Assert.True(DiffProfile.Load(info, folder));
            Assert.Null(info.Errors);
            // A successful load also sets the static DiffProfile.Current to the loaded data; the
            // finally block resets it so the value does not reach other tests.
            Assert.Same(info.Data, DiffProfile.Current);
            Assert.Equal(path, info.Data.SourcePath);

            var missing = new Settings.DiffProfileInfo { FileName = TestData.TempFile("missing.xml") };
            // A missing file makes Load return false, leave Data null and put a message in Errors
            // instead of throwing.
            Assert.False(DiffProfile.Load(missing, folder));
            Assert.Null(missing.Data);
            Assert.False(string.IsNullOrEmpty(missing.Errors));
        }
        finally
        {
            DiffProfile.Current = null;
            File.Delete(path);
        }
    }

    [Fact]
    public void AddingAProfileMakesAnEmptyFileAndPutsItFirstOnce()
    {
        var path = TestData.TempFile("new.xml");
        // The list already holds another entry, so the test can see the new entry go to index 0
        // rather than to the end.
        var list = new List<Settings.DiffProfileInfo> { new Settings.DiffProfileInfo { FileName = "other.xml" } };
        try
        {
            // AddToList creates an empty profile file at the path and returns the new entry.
            var info = DiffProfile.AddToList(list, path);

            Assert.Same(info, list[0]);
            Assert.Equal(path, info.FileName);
            var created = DiffProfile.Load(path);
            Assert.Empty(created.TableMappings);
            Assert.Empty(created.DataSlices);
            // Adding the same path a second time returns null and does not grow the list past 2.
            Assert.Null(DiffProfile.AddToList(list, path));
            Assert.Equal(2, list.Count);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void LicenceKeyIsReportedNotValidAndItsActivationRefused()
    {
        // For this key, TryReadLicense reports it as not valid, with a null owner and a count of
        // 0; expiry is not checked.
        new ServerConnectionInfo().TryReadLicense("ABCD-EFGH-IJKL-MNOP", out string owner, out bool isValid,
            out DateTime expiry, out int count);
        Assert.Equal((false, (string)null, 0), (isValid, owner, count));

        var settings = new Settings.LicenseSettings();
        // The activation is refused with a non-empty message, and the refused key is not stored in
        // the settings.
        var response = LicenseActivation.Activate(new ServerConnectionInfo(), "ABCD-EFGH-IJKL-MNOP",
            "user@example.com", settings);
        Assert.Equal(LicenseResponse.ResponseStatus.Refused, response.Status);
        Assert.False(string.IsNullOrEmpty(response.Message));
        Assert.Null(settings.Key);
    }

    [Fact]
    public void HelpOpensTheBaseAddressOrThePageNamedUnderIt()
    {
        // With a null page the base address comes back unchanged. With a trailing slash on the
        // base and a leading slash on the page, only one slash is kept between them.
        Assert.Equal("https://help.example/docs",
            AccdbMerge.ViewModel.GlobalCommands.HelpCommand.PageUrl("https://help.example/docs", null));
        Assert.Equal("https://help.example/docs/find.html",
            AccdbMerge.ViewModel.GlobalCommands.HelpCommand.PageUrl("https://help.example/docs/", "/find.html"));
    }
}
