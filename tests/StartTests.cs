using System;
using System.IO;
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
        // Later lines are appended, not written over it.
        Assert.True(Array.FindLastIndex(lines, l => l.EndsWith(" I after " + marker)) > errorLine);
    }

    [Fact]
    public void LogWritesNothingForAnUnwritableFileAndDoesNotThrow()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Log.FileName));
        using (new FileStream(Log.FileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            Log.Write.Line(Log.Level.E, "while locked");
    }

    [Fact]
    public void ZoomStepsStayWithinTheScalesAndZeroGoesBackTo100Percent()
    {
        Assert.Equal(2, ZoomScales.Step(3, -1));
        Assert.Equal(7, ZoomScales.Step(7, 1));
        Assert.Equal(0, ZoomScales.Step(5, 0));
        Assert.Equal(1.0, ZoomScales.ScaleOf(0));
        // A stored index out of range takes the nearest scale.
        Assert.Equal(ZoomScales.Scales[ZoomScales.Scales.Length - 1], ZoomScales.ScaleOf(99));
    }
}
