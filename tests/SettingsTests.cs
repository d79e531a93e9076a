/*
 * Tests Settings. It covers the recent-pair captions and tooltip and the object-type filter check.
 * It also writes settings to JSON and reads them back, and reads a file with missing parts to show
 * that what it holds is kept and the rest takes defaults. Read deserializes directly with
 * DataContractJsonSerializer, so the checks see exactly what that serializer restores.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using AccdbMerge.Common;
using MssqlMerge.Data;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Builds one MSSQL side. When sa is false the side gets default(Authentication), which the
    /// captions show as Windows Authentication.
    /// </summary>
    static RecentSingle Side(string server, string db, string user, bool sa) => new RecentSingle
    {
        Type = DataSourceType.MSSQL,
        ServerName = server,
        Database = db,
        UserName = user,
        Authentication = sa ? Authentication.SqlServer : default(Authentication),
    };

    /// <summary>
    /// Assumes the stream is positioned at the start of the JSON; the round-trip test rewinds its
    /// MemoryStream before calling this.
    /// </summary>
    static Settings Read(Stream stream) => (Settings)new DataContractJsonSerializer(typeof(Settings)).ReadObject(stream);

    [Fact]
    public void RecentPairCaptionsAndTooltipShowDatabaseServerAuthenticationAndUser()
    {
        var pair = new Settings.RecentPair { Left = Side("srv1", "db1", "sa", true), Right = Side("srv2", "db2", null, false) };
        Assert.Equal("db1 (srv1, SQL Server Authentication)", pair.LeftCaption);
        Assert.Equal("db2 (srv2, Windows Authentication)", pair.RightCaption);
        // The right side has a null user name, so its tooltip shows the current Windows account,
        // written as the upper-cased domain, a backslash and the user name.
        var windowsUser = Environment.UserDomainName.ToUpper() + @"\" + Environment.UserName;
        Assert.Equal(
            "db1 (srv1, SQL Server Authentication, User:sa) vs. db2 (srv2, Windows Authentication, User:" + windowsUser + ")",
            pair.TooltipText);

        // A pair with no sides gives an empty caption and a tooltip that is only the separator.
        var empty = new Settings.RecentPair();
        Assert.Equal(string.Empty, empty.LeftCaption);
        Assert.Equal(" vs. ", empty.TooltipText);
    }

    /// <summary>
    /// Of these cases, null, "NULL" and a padded wildcard pattern pass, and only "a;b" with its
    /// semicolon is flagged as invalid.
    /// </summary>
    [Theory]
    [InlineData(null, false)]
    [InlineData("NULL", false)]
    [InlineData(" tbl_*  ", false)]
    [InlineData("a;b", true)]
    public void ObjectTypeFilterCheck(string filter, bool invalid)
    {
        Assert.Equal(invalid, new Settings.FileOpenItem { Filter = filter }.HasInvalidFilter);
    }

    [Fact]
    public void SavedSettingsReadBackWithEverySectionAndTheChangedValues()
    {
        var s = new Settings();
        s.Appearance.ZoomScaleIndex = 3;
        s.TableStructureDiff.CheckColumnOrder = false;
        s.FileOpen.RecentShow = false;
        s.DataDiffPluginSet = false;
        // A RecentPair can't be written here: its WPF-typed property makes the serializer load WPF.
        s.FileOpen.DiffProfilesList.Add(new Settings.DiffProfileInfo { FileName = "p.xml", LoadOnAppStart = true });
        var ms = new MemoryStream();
        s.Save(ms);
        ms.Position = 0;
        var back = Read(ms);

        // Every section must come back non-null, including the nested OpenProtectedWindow, even
        // when it holds only defaults.
        Assert.All(new object[] { back.License, back.DataDiff, back.TextDiff, back.TableStructureDiff,
            back.ViewDefinitionDiff, back.FileOpen, back.Appearance, back.Appearance.OpenProtectedWindow, back.Misc },
            Assert.NotNull);
        Assert.NotEmpty(back.FileOpen.ObjectTypes);
        // The object types are compared by Type in list order, so both their order and their
        // content must survive.
        Assert.Equal(s.FileOpen.ObjectTypes.ConvertAll(t => t.Type), back.FileOpen.ObjectTypes.ConvertAll(t => t.Type));
        Assert.Equal(3, back.Appearance.ZoomScaleIndex);
        // A value switched off is left out of the file and still reads back as off.
        Assert.False(back.TableStructureDiff.CheckColumnOrder);
        // CheckIndexes was never changed and keeps its default of true after the round trip.
        Assert.True(back.TableStructureDiff.CheckIndexes);
        Assert.False(back.FileOpen.RecentShow);
        Assert.False(back.DataDiffPluginSet);
        Assert.Equal(("p.xml", true),
            (back.FileOpen.DiffProfilesList[0].FileName, back.FileOpen.DiffProfilesList[0].LoadOnAppStart));
        Assert.Equal(s.Misc.HelpBaseUrl, back.Misc.HelpBaseUrl);
    }

    [Fact]
    public void SettingsFileLackingSomeValuesAndSectionsKeepsItsOwnAndDefaultsTheRest()
    {
        // The file has only Version and a "DatabaseOpen" section, and the assertions read that
        // section through FileOpen. This shows that "DatabaseOpen" is the name the serializer uses
        // for the FileOpen data.
        var back = Read(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(
            "{\"Version\":1,\"DatabaseOpen\":{\"ObjectTypes\":[{\"Type\":\"Views\",\"Load\":false}]}}")));
        // DataDiffPluginSet is absent from the file and reads back as true.
        Assert.True(back.DataDiffPluginSet);
        // The object type comes back from its name.
        Assert.Equal(ProjectItemType.Views, back.FileOpen.ObjectTypes[0].Type);
        Assert.False(back.FileOpen.ObjectTypes[0].Load);
        // The text diff section and the recent list are missing: they take their defaults.
        Assert.Equal(3, back.TextDiff.ChangedViewUnchangedLinesCount);
        Assert.Empty(back.FileOpen.RecentList);
    }
}
