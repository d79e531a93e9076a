using System;
using System.Collections.Generic;
using System.Linq;
using AccdbMerge.Common;
using AccdbMerge.ViewModel;
using DiffPlex.DiffBuilder.Model;
using MssqlMerge.Data;
using Xunit;
using AccdbMerge.Model;

public class ObjectListAndTextDiffTests
{
    static Table NewTable(string name, string text) => new Table { Name = name, OwnerSchema = "dbo", Text = text };

    /// <summary>
    /// Two projects with one table of each state: Same (names differ in case only), Edited (other
    /// text), Cased (text differs in case only), LeftOnly and RightOnly.
    /// </summary>
    static ObjectListDiff TwoProjects(Settings.TextDiffSettings options = null)
    {
        var left = new Project();
        left.Tables.Add(NewTable("Same", "CREATE TABLE Same (a int)"));
        left.Tables.Add(NewTable("Edited", "CREATE TABLE Edited (a int)"));
        left.Tables.Add(NewTable("LeftOnly", "CREATE TABLE LeftOnly (a int)"));
        left.Tables.Add(NewTable("Cased", "CREATE TABLE Cased (a INT)"));
        var right = new Project();
        right.Tables.Add(NewTable("same", "CREATE TABLE Same (a int)"));
        right.Tables.Add(NewTable("Edited", "CREATE TABLE Edited (a int, b int)"));
        right.Tables.Add(NewTable("RightOnly", "CREATE TABLE RightOnly (a int)"));
        right.Tables.Add(NewTable("Cased", "create table Cased (a int)"));
        return new ObjectListDiff(left.Tables, right.Tables, options ?? new Settings.TextDiffSettings());
    }

    [Fact]
    public void ObjectListPairsObjectsByNameWithTheirStatesAndCounts()
    {
        var diff = TwoProjects();
        var states = diff.Rows.ToDictionary(r => r.Name, r => r.State);
        Assert.Equal(new[] { "[dbo].[Cased]", "[dbo].[Edited]", "[dbo].[LeftOnly]", "[dbo].[RightOnly]", "[dbo].[Same]" }, diff.Rows.Select(r => r.Name));
        Assert.Equal(ObjectListDiff.StateUnchanged, states["[dbo].[Same]"]);
        Assert.Equal(ObjectListDiff.StateChanged, states["[dbo].[Edited]"]);
        Assert.Equal(ObjectListDiff.StateChanged, states["[dbo].[Cased]"]);
        Assert.Equal(ObjectListDiff.StateLeftNew, states["[dbo].[LeftOnly]"]);
        Assert.Equal(ObjectListDiff.StateRightNew, states["[dbo].[RightOnly]"]);
        Assert.Equal(4, diff.LeftTotalCount);
        Assert.Equal(4, diff.RightTotalCount);
        Assert.Equal(1, diff.LeftNewCount);
        Assert.Equal(1, diff.RightNewCount);
        Assert.Equal(2, diff.ChangedCount);
        Assert.Equal(1, diff.UnchangedCount);
    }

    [Fact]
    public void ObjectIsUnchangedWhenTheTextCompareOptionsHideItsDifference()
    {
        var diff = TwoProjects(new Settings.TextDiffSettings { CaseInsensitive = true });
        Assert.Equal(ObjectListDiff.StateUnchanged, diff.Find("[dbo].[Cased]").State);
        Assert.Equal(ObjectListDiff.StateChanged, diff.Find("[dbo].[Edited]").State);
    }

    [Fact]
    public void ObjectsOfTheSameNameOnDifferentTablesAreDifferentRows()
    {
        var left = new List<ProjectItemBase>
        {
            new Trigger { Name = "trg", OwnerSchema = "dbo", ParentObject = NewTable("A", null), Text = "x" },
            new Trigger { Name = "trg", OwnerSchema = "dbo", ParentObject = NewTable("B", null), Text = "y" },
        };
        var right = new List<ProjectItemBase>
        {
            new Trigger { Name = "trg", OwnerSchema = "dbo", ParentObject = NewTable("B", null), Text = "y" },
        };
        var diff = new ObjectListDiff(left, right, new Settings.TextDiffSettings());
        Assert.Equal(new[] { "[dbo].[A] [dbo].[trg]", "[dbo].[B] [dbo].[trg]" }, diff.Rows.Select(r => r.Name));
        Assert.Equal(new[] { ObjectListDiff.StateLeftNew, ObjectListDiff.StateUnchanged }, diff.Rows.Select(r => r.State));
    }

    [Theory]
    [InlineData(ItemListDiffType.All, "Cased,Edited,LeftOnly,RightOnly,Same")]
    [InlineData(ItemListDiffType.New, "LeftOnly,RightOnly")]
    [InlineData(ItemListDiffType.Changed, "Cased,Edited")]
    [InlineData(ItemListDiffType.NewAndChanged, "Cased,Edited,LeftOnly,RightOnly")]
    [InlineData(ItemListDiffType.Unchanged, "Same")]
    public void ShowFilterKeepsTheRowsOfItsState(ItemListDiffType type, string names)
    {
        var shown = TwoProjects().Shown(type, null).Select(r => r.LeftItem?.Name ?? r.RightItem.Name);
        Assert.Equal(names, string.Join(",", shown));
    }

    [Fact]
    public void QuickFilterKeepsNamesHoldingTheTextIgnoringCaseWithinTheShowFilter()
    {
        var diff = TwoProjects();
        Assert.Equal(new[] { "[dbo].[LeftOnly]", "[dbo].[RightOnly]" }, diff.Shown(ItemListDiffType.All, "only").Select(r => r.Name));
        Assert.Equal(new[] { "[dbo].[RightOnly]" }, diff.Shown(ItemListDiffType.New, "RIGHT").Select(r => r.Name));
        Assert.Empty(diff.Shown(ItemListDiffType.Unchanged, "only"));
        Assert.Equal(5, diff.Shown(ItemListDiffType.All, "  ").Count());
    }

    [Fact]
    public void SelectingOneSideTouchesOnlyRowsThatSideHas()
    {
        var diff = TwoProjects();
        var rows = diff.Rows;
        var leftOnly = diff.Find("[dbo].[LeftOnly]");
        var rightOnly = diff.Find("[dbo].[RightOnly]");
        var all = ObjectListDiff.Select(rows, new[] { rightOnly }, false, ObjectListDiff.SelectionChange.All);
        Assert.Equal(5, all.Count);
        var none = ObjectListDiff.Select(rows, all, false, ObjectListDiff.SelectionChange.None);
        Assert.Equal(new[] { rightOnly }, none);
        var inverted = ObjectListDiff.Select(rows, new[] { leftOnly }, true, ObjectListDiff.SelectionChange.Invert);
        Assert.Equal(new[] { "[dbo].[Cased]", "[dbo].[Edited]", "[dbo].[LeftOnly]", "[dbo].[RightOnly]", "[dbo].[Same]" }, inverted.Select(r => r.Name));
        Assert.DoesNotContain(leftOnly, ObjectListDiff.Select(rows, new[] { leftOnly }, false, ObjectListDiff.SelectionChange.Invert));
    }

    [Fact]
    public void NavigationMovesBetweenRowsThatAreNotUnchanged()
    {
        var rows = TwoProjects().Shown(ItemListDiffType.All, null).ToList();
        // Cased, Edited, LeftOnly, RightOnly, Same
        Assert.Equal(0, ObjectListDiff.NavigateChange(rows, 2, false, true));
        Assert.Equal(3, ObjectListDiff.NavigateChange(rows, 0, true, true));
        Assert.Equal(3, ObjectListDiff.NavigateChange(rows, 2, true, false));
        Assert.Equal(-1, ObjectListDiff.NavigateChange(rows, 3, true, false));
        Assert.Equal(1, ObjectListDiff.NavigateChange(rows, 2, false, false));
    }

    [Fact]
    public void ReplacedRowHoldsTheSameObjectOnBothSides()
    {
        var diff = TwoProjects();
        var row = diff.Find("[dbo].[RightOnly]");
        diff.Replaced(row, true);
        Assert.Equal(ObjectListDiff.StateUnchanged, row.State);
        Assert.Equal(0, diff.RightNewCount);
        Assert.Equal(5, diff.LeftTotalCount);
    }

    static SideBySideTextDiff Diff(string left, string right, Settings.TextDiffSettings options = null, Func<string, string> normalizer = null)
        => SideBySideTextDiff.Create(left, right, options ?? new Settings.TextDiffSettings(), normalizer == null ? null : new[] { normalizer });

    [Fact]
    public void TextDiffCountsLinesAndGroupsChangedRunsIntoHunks()
    {
        var diff = Diff("a\nb\nc\nd\ne\nf", "a\nB\nc\nd\ne\nf\ng\nh");
        Assert.Equal(6, diff.LeftTotalCount);
        Assert.Equal(8, diff.RightTotalCount);
        Assert.Equal(1, diff.ChangedCount);
        Assert.Equal(2, diff.RightNewCount);
        Assert.Equal(0, diff.LeftNewCount);
        Assert.Equal(5, diff.UnchangedCount);
        Assert.Equal(2, diff.AdditionalLinesCount);
        Assert.Equal(8, diff.LineCount);
        Assert.Equal(new[] { false, true, false, false, false, false, true, true }, diff.ChangedFlags);
        Assert.Equal(new[] { (1, 1), (6, 7) }, diff.Hunks.Select(h => (h.StartLine, h.EndLine)));
        Assert.Equal(16, diff.LineNoWidth);
    }

    [Fact]
    public void TextDiffNavigatesBetweenHunks()
    {
        var diff = Diff("a\nb\nc\nd\ne\nf", "a\nB\nc\nd\ne\nf\ng\nh");
        Assert.Equal(1, diff.FirstChange());
        Assert.Equal(6, diff.LastChange());
        Assert.Equal(1, diff.NextChange(0));
        Assert.Equal(6, diff.NextChange(1));
        Assert.Equal(-1, diff.NextChange(6));
        Assert.Equal(1, diff.PrevChange(6));
        Assert.Equal(-1, diff.PrevChange(1));
    }

    [Fact]
    public void IgnoreCaseHidesCaseButNotOtherChanges()
    {
        var options = new Settings.TextDiffSettings { CaseInsensitive = true };
        Assert.False(Diff("SELECT a", "select A", options).HasChanges);
        Assert.True(Diff("SELECT a", "select b", options).HasChanges);
        Assert.True(Diff("SELECT a", "select A").HasChanges);
    }

    [Fact]
    public void IgnoreWhitespaceHidesTheAmountOfBlanksButNotABlankThatSplitsAWord()
    {
        var options = new Settings.TextDiffSettings { WhitespaceInsensitive = true };
        Assert.False(Diff("select a", "select   a", options).HasChanges);
        Assert.False(Diff("select a", "  select a ", options).HasChanges);
        Assert.True(Diff("selecta", "select a", options).HasChanges);
        Assert.True(Diff("select a", "  select a").HasChanges);
    }

    [Fact]
    public void IgnoreAllWhitespaceHidesBlanksInsideLinesButKeepsTheShownText()
    {
        var options = new Settings.TextDiffSettings { AllWhitespaceInsensitive = true };
        var diff = Diff("selecta,b", "select  a , b", options);
        Assert.False(diff.HasChanges);
        Assert.Equal("select  a , b", diff.Model.NewText.Lines[0].Text);
        Assert.True(Diff("select a,b", "select a,c", options).HasChanges);
    }

    [Fact]
    public void IgnoreEmptyLinesLeavesThemOutAndKeepsLineNumbers()
    {
        var options = new Settings.TextDiffSettings { EmptyLineInsensitive = true };
        var diff = Diff("a\nb", "a\n\n  \nb", options);
        Assert.False(diff.HasChanges);
        Assert.Equal(4, diff.Model.NewText.Lines[1].Position);
        Assert.True(Diff("a\nb", "a\n\nc", options).HasChanges);
        Assert.True(Diff("a\nb", "a\n\nb").HasChanges);
    }

    [Fact]
    public void TrailingSemicolonIsIgnoredWhenTheSettingSaysSo()
    {
        var options = new Settings.TextDiffSettings { TrimTrailingSemicolon = true };
        Assert.False(Diff("select a\nfrom t", "select a\nfrom t;", options).HasChanges);
        Assert.True(Diff("select a;\nfrom t", "select a\nfrom t", options).HasChanges);
    }

    [Fact]
    public void CustomNormalizersRunBeforeTheCompare()
    {
        Func<string, string> dropComments = t => string.Join("\n", t.Split('\n').Where(l => !l.StartsWith("--")));
        Assert.False(Diff("-- v1\nselect 1", "-- v2\nselect 1", null, dropComments).HasChanges);
        Assert.True(Diff("-- v1\nselect 1", "-- v2\nselect 2", null, dropComments).HasChanges);
    }

    [Fact]
    public void ViewLayoutOptionsLeaveOutBinaryAndVersionLines()
    {
        var options = new Settings.TextDiffSettings();
        Assert.False(SideBySideTextDiff.Create("a\n0x0A0B,\nVersion 1\nb", "a\n0xFFFF\nVersion 2\nb", options, null, false, true, true).HasChanges);
        Assert.True(SideBySideTextDiff.Create("a\n0x0A0B,\nb", "a\n0xFFFF\nb", options, null, false, false, true).HasChanges);
        Assert.True(SideBySideTextDiff.Create("a\nVersion 1\nb", "a\nVersion 2\nb", options, null, false, true, false).HasChanges);
    }

    [Fact]
    public void FunctionParameterOptionComparesCallsWithoutTheirArguments()
    {
        var options = new Settings.TextDiffSettings();
        Assert.False(SideBySideTextDiff.Create("select f(1, 2)", "select f(3)", options, null, true).HasChanges);
        Assert.True(SideBySideTextDiff.Create("select f(1, 2)", "select g(1, 2)", options, null, true).HasChanges);
        Assert.True(SideBySideTextDiff.Create("select f(1, 2)", "select f(3)", options).HasChanges);
    }

    [Fact]
    public void MissingTextOnOneSideIsAllNew()
    {
        var diff = Diff("a\nb", null);
        Assert.Equal(2, diff.LeftNewCount);
        Assert.Equal(0, diff.RightTotalCount);
        Assert.Single(diff.Hunks);
    }

    static string TextDiffKey(ProjectItemType type, string caption, string name1, string name2)
        => Diffkey.CreateTextDiffTabkey(type, caption, name1 == null ? null : new CompareSelectedNames { Name1 = name1, Name2 = name2 });

    [Fact]
    public void TextDiffTabKeyJoinsTypeAndBothNamesAndSharesTheTableKey()
    {
        var view = TextDiffKey(ProjectItemType.ViewsDbo, "x", "v1", "v2");
        Assert.StartsWith("view-", view);
        Assert.EndsWith("-v1-v2", view);
        Assert.StartsWith("proc-", TextDiffKey(ProjectItemType.StoredProcsDbo, "x", "v1", "v2"));
        // The caption does not count, the names do.
        Assert.Equal(view, TextDiffKey(ProjectItemType.ViewsDbo, "other caption", "v1", "v2"));
        Assert.NotEqual(view, TextDiffKey(ProjectItemType.ViewsDbo, "x", "v1", "v3"));
        // Table text and table structure of one pair share a key.
        Assert.Equal(TextDiffKey(ProjectItemType.TablesStructText, "t", "a", "b"), TextDiffKey(ProjectItemType.TablesStructure, "u", "a", "b"));
        Assert.Equal(Diffkey.CreateDiffkey(ProjectItemType.TablesStructText, "a", "b"), TextDiffKey(ProjectItemType.TablesStructure, "u", "a", "b"));
        // A diff key given by the opener is the key.
        Assert.Equal("k", Diffkey.CreateTextDiffTabkey(ProjectItemType.View, "x", new CompareSelectedNames { Name1 = "a", Name2 = "b" }, "k"));
        // Without names the caption is the key.
        Assert.Equal("caption", TextDiffKey(ProjectItemType.View, "caption", null, null));
    }

    [Fact]
    public void ObjectListTabKeyIsThePluralOfItsTypeSoEachTypeHasOneList()
    {
        // ObjectListDiffTab.OpenArg.TabKey is the plural of its type, whatever its show filter.
        Assert.Equal("Tables", ProjectItemType.Table.Pluralize());
        Assert.NotEqual(ProjectItemType.View.Pluralize(), ProjectItemType.Table.Pluralize());
    }
}
