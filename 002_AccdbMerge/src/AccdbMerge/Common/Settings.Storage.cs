/*
 * Writes the settings as JSON through DataContractJsonSerializer and holds helpers for stored
 * values: stripping quotes, dropping a recent entry's password and rewriting diff-profile paths
 * under the program folder as relative ones. Saving to the settings file takes lockObj, so two
 * saves in this process do not interleave.
 */
using GarmeZo.Common;
using System;
using System.IO;
using System.Runtime.Serialization.Json;

namespace AccdbMerge.Common
{
    public partial class Settings
    {
        /// <summary>Holds the file exclusively while writing.</summary>
        public void Save()
        {
            lock (lockObj)
            {
                Log.Write.Line(Log.Level.V, nameof(Settings) + " " + nameof(Save) + " " + Quote(filename));
                // FileMode.Create truncates an existing file. A failed open throws, and
                // Program.SaveSettings turns an IOException into a log entry.
                using (var fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
                    this.Save(fs);
            }
        }

        public void Save(Stream stream)
        {
            var ser = new DataContractJsonSerializer(typeof(Settings));
            ser.WriteObject(stream, this);
        }

        private static string StripQuotes(string s) => s?.Replace("\"", string.Empty);

        private static void StripPasswordIfNeeded(RecentSingle rs)
        {
            // The password is kept only when Sa is set and SavePasswords is exactly true; a
            // missing instance, section or null setting clears it.
            if (!rs.Sa || instance?.Appearance?.OpenProtectedWindow?.SavePasswords != true)
                rs.Password = null;
        }

        private static void MakeDiffProfilePathsRelative(string executingFolder)
        {
            // The trailing separator makes the prefix test match whole folders: with C:\App,
            // C:\AppData\x.json is left alone, while C:\App\p\x.json matches and becomes p\x.json.
            var folder = executingFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (var it in instance.FileOpen.DiffProfilesList)
            {
                if (it.FileName != null && Path.IsPathRooted(it.FileName)
                    && it.FileName.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
                {
                    var relative = Path.GetRelativePath(executingFolder, it.FileName);
                    Log.Write.Line(Log.Level.I, nameof(Settings), nameof(MakeDiffProfilePathsRelative),
                        Quote(it.FileName), "->", Quote(relative));
                    it.FileName = relative;
                }
            }
        }

        private static bool FileExists(string path) => File.Exists(path);
    }
}
