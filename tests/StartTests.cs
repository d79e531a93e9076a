using System;
using System.IO;
using System.Runtime.CompilerServices;
using GarmeZo.Common;
using Xunit;

public class StartTests
{
    /// <summary>The error log of the tests' process goes to a temporary folder, not the user's: Log's
    /// LocalApplicationData folder follows XDG_DATA_HOME on Linux.</summary>
    [ModuleInitializer]
    internal static void UseTemporaryAppData()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(folder, true);
    }

    [Fact]
    public void LogAppendsAnErrorLineWithTheExceptionAndSkipsALockedFileWithoutThrowing()
    {
        var marker = "unhandled-" + Guid.NewGuid().ToString("N");
        Log.Write.Line(new InvalidOperationException(marker));
        using (new FileStream(Log.FileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            Log.Write.Line(Log.Level.E, "while locked", marker);
        Log.Write.Line(Log.Level.I, "after", marker);

        Assert.EndsWith("MssqlMergeErrorLog.txt", Log.FileName);
        var lines = File.ReadAllLines(Log.FileName);
        var errorLine = Array.FindIndex(lines, l => l.Contains(marker));
        Assert.Contains(" E System.InvalidOperationException: " + marker, lines[errorLine]);
        // Later lines are appended, not written over it; a line met by a locked file is left out.
        Assert.True(Array.FindLastIndex(lines, l => l.EndsWith(" I after " + marker)) > errorLine);
        Assert.DoesNotContain(lines, l => l.Contains("while locked " + marker));
    }
}
