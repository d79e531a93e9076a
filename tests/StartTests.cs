using System;
using System.IO;
using System.Runtime.Serialization.Json;
using AccdbMerge.Common;
using GarmeZo.Common;
using Xunit;

public class StartTests
{
    [Fact]
    public void LogAppendsAnErrorLineWithTheExceptionToTheErrorLog()
    {
        var marker = "unhandled-" + Guid.NewGuid().ToString("N");
        Log.Write.Line(new InvalidOperationException(marker));
        Log.Write.Line(Log.Level.I, "after", marker);

        Assert.EndsWith("MssqlMergeErrorLog.txt", Log.FileName);
        var lines = File.ReadAllLines(Log.FileName);
        var errorLine = Array.FindIndex(lines, l => l.Contains(marker));
        Assert.Contains(" E System.InvalidOperationException: " + marker, lines[errorLine]);
        // Later lines are appended after it, not written over it.
        Assert.True(Array.FindLastIndex(lines, l => l.EndsWith(" I after " + marker)) > errorLine);
    }

    [Fact]
    public void LogWritesNothingForAnUnwritableFileAndDoesNotThrow()
    {
        // The log is best effort: a locked file must not stop the caller.
        Directory.CreateDirectory(Path.GetDirectoryName(Log.FileName));
        using (new FileStream(Log.FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
        {
            Log.Write.Line(Log.Level.E, "while locked");
        }
    }

    [Theory]
    [InlineData(0, 1, 1)]
    [InlineData(3, -1, 2)]
    [InlineData(0, -1, 0)]
    [InlineData(7, 1, 7)]
    [InlineData(5, 0, 0)]
    public void ZoomStepsStayWithinTheScalesAndZeroGoesBackTo100Percent(int index, int step, int expected)
    {
        Assert.Equal(expected, ZoomScales.Step(index, step));
    }

    [Fact]
    public void ZoomIndexZeroIs100PercentAndAStoredIndexOutOfRangeTakesTheNearestScale()
    {
        Assert.Equal(1.0, ZoomScales.ScaleOf(0));
        Assert.Equal(ZoomScales.Scales[ZoomScales.Scales.Length - 1], ZoomScales.ScaleOf(99));
        Assert.Equal(1.0, ZoomScales.ScaleOf(-3));
    }

    [Fact]
    public void SettingsFileWrittenBySaveIsReadBackWithEverySectionAndTheChangedValues()
    {
        var s = new Settings();
        s.Appearance.ZoomScaleIndex = 3;
        s.Appearance.OpenProtectedWindow.SavePasswords = true;
        s.DataDiff.DefaultPageSize = 250;
        s.TableStructureDiff.CheckColumnOrder = false;
        s.FileOpen.RecentShow = false;
        s.DataDiffPluginSet = false;
        var file = Path.Combine(Path.GetTempPath(), "Settings-" + Guid.NewGuid().ToString("N") + ".xml");
        try
        {
            using (var fs = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None))
                s.Save(fs);
            Settings back;
            // Read the way Settings.Instance reads its file.
            using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.None))
                back = (Settings)new DataContractJsonSerializer(typeof(Settings)).ReadObject(fs);

            Assert.All(new object[] { back.License, back.DataDiff, back.TextDiff, back.TableStructureDiff, back.ViewDefinitionDiff, back.FileOpen, back.Appearance, back.Appearance.OpenProtectedWindow, back.Misc }, Assert.NotNull);
            Assert.Equal(3, back.Appearance.ZoomScaleIndex);
            Assert.True(back.Appearance.OpenProtectedWindow.SavePasswords);
            Assert.Equal(250, back.DataDiff.DefaultPageSize);
            // A value switched off is left out of the file and still reads back as off.
            Assert.False(back.TableStructureDiff.CheckColumnOrder);
            Assert.True(back.TableStructureDiff.CheckIndexes);
            Assert.False(back.FileOpen.RecentShow);
            Assert.False(back.DataDiffPluginSet);
            Assert.Equal(s.FileOpen.ObjectTypes.ConvertAll(t => t.Type), back.FileOpen.ObjectTypes.ConvertAll(t => t.Type));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void SettingsFileWithoutTheCustomDataDiffSwitchKeepsItOn()
    {
        var json = "{\"Version\":1,\"DatabaseOpen\":{\"ObjectTypes\":[{\"Type\":\"Views\",\"Load\":false}]}}";
        var back = (Settings)new DataContractJsonSerializer(typeof(Settings)).ReadObject(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(json)));

        Assert.True(back.DataDiffPluginSet);
        // The object type comes back from its name.
        Assert.Equal(MssqlMerge.Data.ProjectItemType.Views, back.FileOpen.ObjectTypes[0].Type);
        Assert.False(back.FileOpen.ObjectTypes[0].Load);
    }
}
