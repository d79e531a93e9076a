/*
 * Checks the two compare layers: ObjectListDiff pairs the objects of two sides into rows by
 * schema-qualified name, gives each row a state with per-state counts, and filters, selects and
 * navigates those rows; SideBySideTextDiff lines up two texts, counts lines, groups changed rows
 * into hunks and applies the ignore options. TwoProjects builds the five-row table fixture most
 * object-list tests share, and Diff calls SideBySideTextDiff.Create with only texts and options.
 * The last test checks the tab keys Diffkey builds from a type and a pair of names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AccdbMerge.Common;
using AccdbMerge.ViewModel;
using MssqlMerge.Data;
using Xunit;
using AccdbMerge.Model;

public class ObjectListAndTextDiffTests
{
    /// <summary>
    /// A table of each state: Same (name differs in case), Edited, Cased (text differs in case), LeftOnly, RightOnly.
    /// </summary>
    static ObjectListDiff TwoProjects(Settings.TextDiffSettings options = null)
    {
        // Without explicit text a table's script names the table, so "Same" on the left and "same"
        // on the right only match because the right one is given the text "CREATE TABLE Same (a
        // int)".
        Table T(string name, string text = null) => TestData.NewTable(name, text ?? "CREATE TABLE " + name + " (a int)");
        // Per name: Same matches ignoring name case and has equal text, Edited gains a column,
        // Cased differs only in keyword case, and LeftOnly and RightOnly have no partner.
        return new ObjectListDiff(
            new[] { T("Same"), T("Edited"), T("LeftOnly"), T("Cased", "CREATE TABLE Cased (a INT)") },
            new[] { T("same", "CREATE TABLE Same (a int)"), T("Edited", "CREATE TABLE Edited (a int, b int)"),
                T("RightOnly"), T("Cased", "create table Cased (a int)") },
            options ?? new Settings.TextDiffSettings());
    }

    [Fact]
    public void ObjectListPairsObjectsByNameWithTheirStatesAndCounts()
    {
        var diff = TwoProjects();
        // Rows come sorted by their bracketed dbo-qualified name, and the Same row shows the
        // capitalised name although the right object is "same".
        Assert.Equal(new[] { "[dbo].[Cased]", "[dbo].[Edited]", "[dbo].[LeftOnly]", "[dbo].[RightOnly]", "[dbo].[Same]" },
            diff.Rows.Select(r => r.Name));
        Assert.Equal(new[] { ObjectListDiff.StateChanged, ObjectListDiff.StateChanged, ObjectListDiff.StateLeftNew,
            ObjectListDiff.StateRightNew, ObjectListDiff.StateUnchanged }, diff.Rows.Select(r => r.State));
        // Traced: four tables per side, one row only on each side, Cased and Edited changed (2),
        // Same unchanged (1); the totals count objects per side, not the five rows.
        Assert.Equal((4, 4, 1, 1, 2, 1), (diff.LeftTotalCount, diff.RightTotalCount, diff.LeftNewCount,
            diff.RightNewCount, diff.ChangedCount, diff.UnchangedCount));
        // The text compare options hide only their kind of difference.
        diff = TwoProjects(new Settings.TextDiffSettings { CaseInsensitive = true });
        // With CaseInsensitive only Cased turns unchanged; Edited's added column keeps it changed.
        Assert.Equal((ObjectListDiff.StateUnchanged, ObjectListDiff.StateChanged),
            (diff.Find("[dbo].[Cased]").State, diff.Find("[dbo].[Edited]").State));
    }

    [Fact]
    public void ObjectsOfTheSameNameOnDifferentTablesAreDifferentRows()
    {
        // Both triggers share the name trg in dbo and differ only by their parent table.
        Trigger On(string table, string text) =>
            new Trigger { Name = "trg", OwnerSchema = "dbo", ParentObject = TestData.NewTable(table), Text = text };
        var diff = new ObjectListDiff(new[] { On("A", "x"), On("B", "y") }, new[] { On("B", "y") },
            new Settings.TextDiffSettings());
        // The parent table's name leads the row name, so the trigger on A has no partner (LeftNew)
        // and the two on B pair up with equal text "y" (Unchanged).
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
        // The second argument is the quick-filter text, here none; a right-only row has no
        // LeftItem, so its name comes from RightItem.
        var shown = TwoProjects().Shown(type, null).Select(r => r.LeftItem?.Name ?? r.RightItem.Name);
        Assert.Equal(names, string.Join(",", shown));
    }

    [Fact]
    public void QuickFilterKeepsNamesHoldingTheTextIgnoringCaseWithinTheShowFilter()
    {
        var diff = TwoProjects();
        // "only" matches LeftOnly and RightOnly although their names are capitalised.
        Assert.Equal(new[] { "[dbo].[LeftOnly]", "[dbo].[RightOnly]" },
            diff.Shown(ItemListDiffType.All, "only").Select(r => r.Name));
        // The quick filter works inside the New show filter and ignores case, so "RIGHT" keeps
        // only RightOnly.
        Assert.Equal(new[] { "[dbo].[RightOnly]" }, diff.Shown(ItemListDiffType.New, "RIGHT").Select(r => r.Name));
        // Text of only blanks filters nothing: all five rows stay.
        Assert.Equal(5, diff.Shown(ItemListDiffType.All, "  ").Count());
    }

    [Fact]
    public void SelectingOneSideTouchesOnlyRowsThatSideHas()
    {
        var diff = TwoProjects();
        var rows = diff.Rows;
        var leftOnly = diff.Find("[dbo].[LeftOnly]");
        var rightOnly = diff.Find("[dbo].[RightOnly]");
        // Select returns a new selection from the current one; as traced here, false limits the
        // change to rows with a left item, so All adds Cased, Edited, LeftOnly and Same to
        // RightOnly, giving 5.
        var all = ObjectListDiff.Select(rows, new[] { rightOnly }, false, ObjectListDiff.SelectionChange.All);
        Assert.Equal(5, all.Count);
        // None on the left side clears the four rows with a left item and leaves RightOnly, which
        // has none.
        Assert.Equal(new[] { rightOnly }, ObjectListDiff.Select(rows, all, false, ObjectListDiff.SelectionChange.None));
        // Inverting on the right side flips Cased, Edited, RightOnly and Same on and leaves
        // LeftOnly, which has no right item, selected: 5 rows.
        Assert.Equal(5, ObjectListDiff.Select(rows, new[] { leftOnly }, true, ObjectListDiff.SelectionChange.Invert).Count);
        // Inverting on the left side flips LeftOnly itself off.
        Assert.DoesNotContain(leftOnly,
            ObjectListDiff.Select(rows, new[] { leftOnly }, false, ObjectListDiff.SelectionChange.Invert));
    }

    [Fact]
    public void NavigationMovesBetweenRowsThatAreNotUnchanged()
    {
        // Indices 0 Cased and 1 Edited are changed, 2 and 3 are one-sided and 4 Same is unchanged,
        // so only index 4 is skipped.
        var rows = TwoProjects().Shown(ItemListDiffType.All, null).ToList();
        // Cased, Edited, LeftOnly, RightOnly, Same
        Assert.Equal(0, ObjectListDiff.NavigateChange(rows, 2, false, true));
        // Forward to the end from 0 stops at 3 because Same is unchanged.
        Assert.Equal(3, ObjectListDiff.NavigateChange(rows, 0, true, true));
        // With false it is one step: from 2 the next row that is not unchanged is 3.
        Assert.Equal(3, ObjectListDiff.NavigateChange(rows, 2, true, false));
        // Past 3 only Same remains, so -1 means there is no next row.
        Assert.Equal(-1, ObjectListDiff.NavigateChange(rows, 3, true, false));
        // One step back from 2 lands on Edited at 1.
        Assert.Equal(1, ObjectListDiff.NavigateChange(rows, 2, false, false));
    }

    [Fact]
    public void ReplacedRowHoldsTheSameObjectOnBothSides()
    {
        var diff = TwoProjects();
        var row = diff.Find("[dbo].[RightOnly]");
        // Passing true copies the right object to the left here, so the left total grows from 4 to
        // 5 and no right-only row remains.
        diff.Replaced(row, true);
        Assert.Equal((ObjectListDiff.StateUnchanged, 0, 5), (row.State, diff.RightNewCount, diff.LeftTotalCount));
    }

    static SideBySideTextDiff Diff(string left, string right, Settings.TextDiffSettings options = null)
        => SideBySideTextDiff.Create(left, right, options);

    [Fact]
    public void TextDiffCountsLinesGroupsChangedRunsIntoHunksAndNavigatesBetweenThem()
    {
        // Left has six lines a to f; right changes b to B and adds g and h.
        var diff = Diff("a\nb\nc\nd\ne\nf", "a\nB\nc\nd\ne\nf\ng\nh");
        // Traced: one changed line (b/B), two right-only lines (g, h), none left-only, and a, c,
        // d, e, f unchanged (5).
        Assert.Equal((6, 8, 1, 2, 0, 5), (diff.LeftTotalCount, diff.RightTotalCount, diff.ChangedCount,
            diff.RightNewCount, diff.LeftNewCount, diff.UnchangedCount));
        // Two padding rows fill the left side up to the right's eight, giving eight rows.
        Assert.Equal((2, 8, 16), (diff.AdditionalLinesCount, diff.LineCount, diff.LineNoWidth));
        // Flags are per row from 0: row 1 holds b/B and rows 6 and 7 hold g and h.
        Assert.Equal(new[] { false, true, false, false, false, false, true, true }, diff.ChangedFlags);
        // Rows 6 and 7 are adjacent changes, so they form one hunk with inclusive bounds.
        Assert.Equal(new[] { (1, 1), (6, 7) }, diff.Hunks.Select(h => (h.StartLine, h.EndLine)));
        // Navigation moves between the hunks.
        Assert.Equal((1, 6), (diff.FirstChange(), diff.LastChange()));
        // From 0 the next change is 1, from 1 it is 6, and after 6 none remains (-1).
        Assert.Equal((1, 6, -1), (diff.NextChange(0), diff.NextChange(1), diff.NextChange(6)));
        Assert.Equal((1, -1), (diff.PrevChange(6), diff.PrevChange(1)));
        // A line of one side is on its own row of the side-by-side view, padding rows above counted.
        var padded = Diff("a\nc", "a\nb\nc");
        Assert.Equal((3, 3, 2, 0), (padded.RowOfLine(2, false), padded.RowOfLine(3, true), padded.RowOfLine(2, true),
            padded.RowOfLine(0, false)));
    }

    [Fact]
    public void IgnoreOptionsHideOnlyTheirKindOfChange()
    {
        var whitespace = new Settings.TextDiffSettings { WhitespaceInsensitive = true };
        // Leading, trailing and repeated blanks are ignored.
        Assert.False(Diff("select a", "  select   a ", whitespace).HasChanges);
        // A blank that splits a word still counts.
        Assert.True(Diff("selecta", "select a", whitespace).HasChanges);

        var semicolon = new Settings.TextDiffSettings { TrimTrailingSemicolon = true };
        // A semicolon at the end of the text is trimmed before comparing.
        Assert.False(Diff("select a\nfrom t", "select a\nfrom t;", semicolon).HasChanges);
        // A semicolon ending an inner line is not trimmed, so "select a;" still differs from
        // "select a".
        Assert.True(Diff("select a;\nfrom t", "select a\nfrom t", semicolon).HasChanges);

        // All whitespace and empty lines are left out of the compare, not of the shown text.
        var all = Diff("selecta,b", "select  a , b", new Settings.TextDiffSettings { AllWhitespaceInsensitive = true });
        Assert.False(all.HasChanges);
        // NewText is the right text as shown, blanks kept.
        Assert.Equal("select  a , b", all.Model.NewText.Lines[0].Text);
        // Real content changes stay visible under this option.
        Assert.True(Diff("select a,b", "select a,c",
            new Settings.TextDiffSettings { AllWhitespaceInsensitive = true }).HasChanges);
        var empty = Diff("a\nb", "a\n\n  \nb", new Settings.TextDiffSettings { EmptyLineInsensitive = true });
        Assert.False(empty.HasChanges);
        // The second compared right line is "b", which keeps its original line number 4.
        Assert.Equal(4, empty.Model.NewText.Lines[1].Position);
        // A left-out line leads to the next line shown.
        Assert.Equal((2, 2), (empty.RowOfLine(4, true), empty.RowOfLine(2, true)));
        // Dropping the empty line leaves "c" against "b", still a change.
        Assert.True(Diff("a\nb", "a\n\nc", new Settings.TextDiffSettings { EmptyLineInsensitive = true }).HasChanges);
    }

    [Fact]
    public void LayoutAndFunctionParameterOptionsLeaveOutBinaryVersionLinesAndArguments()
    {
        var options = new Settings.TextDiffSettings();
        // The three flags after the null argument are passed false, true, true: the 0x lines and
        // the Version lines are both left out, leaving a and b equal.
        Assert.False(SideBySideTextDiff.Create("a\n0x0A0B,\nVersion 1\nb", "a\n0xFFFF\nVersion 2\nb", options,
            null, false, true, true).HasChanges);
        // With the middle flag false, the differing 0x lines count again.
        Assert.True(SideBySideTextDiff.Create("a\n0x0A0B,\nb", "a\n0xFFFF\nb", options, null, false, false, true).HasChanges);
        // With the last flag false, the differing Version lines count again.
        Assert.True(SideBySideTextDiff.Create("a\nVersion 1\nb", "a\nVersion 2\nb", options, null, false, true,
            false).HasChanges);
        // The function parameter option compares calls without their arguments.
        Assert.False(SideBySideTextDiff.Create("select f(1, 2)", "select f(3)", options, null, true).HasChanges);
        // A different function name still differs with the arguments left out.
        Assert.True(SideBySideTextDiff.Create("select f(1, 2)", "select g(1, 2)", options, null, true).HasChanges);
    }

    [Fact]
    public void MissingTextOnOneSideIsAllNew()
    {
        // A null right text yields an empty right side: both left lines are left-only and they
        // form a single hunk.
        var diff = Diff("a\nb", null);
        Assert.Equal((2, 0, 1), (diff.LeftNewCount, diff.RightTotalCount, diff.Hunks.Count()));
    }

    /// <summary>
    /// A null first name passes no name pair at all, which the caption-only case below needs.
    /// </summary>
    static string TextDiffKey(ProjectItemType type, string caption, string name1, string name2)
        => Diffkey.CreateTextDiffTabkey(type, caption,
            name1 == null ? null : new CompareSelectedNames { Name1 = name1, Name2 = name2 });

    [Fact]
    public void TextDiffTabKeyJoinsTypeAndBothNamesAndSharesTheTableKey()
    {
        var view = TextDiffKey(ProjectItemType.ViewsDbo, "x", "v1", "v2");
        // The key starts with the type's "view" prefix and ends with both names joined by hyphens.
        Assert.Matches("^view-.*-v1-v2$", view);
        // The caption does not count, the names do.
        Assert.Equal(view, TextDiffKey(ProjectItemType.ViewsDbo, "other caption", "v1", "v2"));
        // Table text and table structure of one pair share a key.
        Assert.Equal(Diffkey.CreateDiffkey(ProjectItemType.TablesStructText, "a", "b"),
            TextDiffKey(ProjectItemType.TablesStructure, "u", "a", "b"));
        // A diff key given by the opener is the key.
        Assert.Equal("k", Diffkey.CreateTextDiffTabkey(ProjectItemType.View, "x",
            new CompareSelectedNames { Name1 = "a", Name2 = "b" }, "k"));
        // Without names the caption is the key.
        Assert.Equal("caption", TextDiffKey(ProjectItemType.View, "caption", null, null));
    }
}
