using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using AccdbMerge.Common;
using MssqlMerge.Data;
using Xunit;

public class SettingsTests
{
    static RecentSingle Side(string server, string db, string user, bool sa) => new RecentSingle
    {
        Type = DataSourceType.MSSQL,
        ServerName = server,
        Database = db,
        UserName = user,
        Authentication = sa ? Authentication.SqlServer : default(Authentication),
    };

    static Settings.RecentPair Pair() => new Settings.RecentPair
    {
        Left = Side("srv1", "db1", "sa", true),
        Right = Side("srv2", "db2", null, false),
    };

    [Fact]
    public void RecentPairCaptionsShowDatabaseServerAndAuthentication()
    {
        var pair = Pair();
        Assert.Equal("db1 (srv1, SQL Server Authentication)", pair.LeftCaption);
        // The right caption takes its authentication from the left side when that is MSSQL.
        Assert.Equal("db2 (srv2, SQL Server Authentication)", pair.RightCaption);
    }

    [Fact]
    public void RecentPairTooltipNamesTheUserOfEachSide()
    {
        var windowsUser = Environment.UserDomainName.ToUpper() + @"\" + Environment.UserName;
        Assert.Equal(
            "db1 (srv1, SQL Server Authentication, User:sa) vs. db2 (srv2, Windows Authentication, User:" + windowsUser + ")",
            Pair().TooltipText);
    }

    [Fact]
    public void RecentPairWithoutSidesShowsEmptyCaptions()
    {
        var pair = new Settings.RecentPair();
        Assert.Equal(string.Empty, pair.LeftCaption);
        Assert.Equal(" vs. ", pair.TooltipText);
    }

    [Theory]
    [InlineData(null, false)]
    [InlineData("NULL", false)]
    [InlineData(" tbl_*  ", false)]
    [InlineData("a-b $%? c", false)]
    [InlineData("a;b", true)]
    [InlineData("[dbo].x", true)]
    public void ObjectTypeFilterCheck(string filter, bool invalid)
    {
        Assert.Equal(invalid, new Settings.FileOpenItem { Filter = filter }.HasInvalidFilter);
    }

    [Fact]
    public void FirstStartDefaultsHaveEverySection()
    {
        var s = new Settings();
        Assert.All(new object[] { s.License, s.DataDiff, s.TextDiff, s.TableStructureDiff, s.ViewDefinitionDiff, s.FileOpen, s.Appearance, s.Appearance.OpenProtectedWindow, s.Misc }, Assert.NotNull);
        Assert.NotEmpty(s.FileOpen.ObjectTypes);
        Assert.Empty(s.FileOpen.RecentList);
        Assert.Empty(s.FileOpen.DiffProfilesList);
    }

    [Fact]
    public void SavedJsonReadsBackTheSameSettings()
    {
        var s = new Settings();
        // A RecentPair can't be written here: its WPF-typed property makes the serializer load WPF.
        s.FileOpen.DiffProfilesList.Add(new Settings.DiffProfileInfo { FileName = "p.xml", LoadOnAppStart = true });
        s.TextDiff.CaseInsensitive = true;
        var ms = new MemoryStream();
        s.Save(ms);
        ms.Position = 0;
        var back = (Settings)new DataContractJsonSerializer(typeof(Settings)).ReadObject(ms);

        Assert.True(back.TextDiff.CaseInsensitive);
        Assert.Equal(s.FileOpen.ObjectTypes.Count, back.FileOpen.ObjectTypes.Count);
        Assert.Equal(s.FileOpen.ProjectReloadOption, back.FileOpen.ProjectReloadOption);
        Assert.Empty(back.FileOpen.RecentList);
        Assert.True(back.FileOpen.DiffProfilesList[0].LoadOnAppStart);
        Assert.Equal("p.xml", back.FileOpen.DiffProfilesList[0].FileName);
        Assert.Equal(s.Misc.HelpBaseUrl, back.Misc.HelpBaseUrl);
    }
}
