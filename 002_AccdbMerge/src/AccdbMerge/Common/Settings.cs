/*
 * Holds the application's persisted options as a tree of data contracts and loads them once,
 * lazily, through Instance. On first access Instance first adjusts up to three registry values. It
 * then opens a settings file beside the executable with exclusive access, retrying while another
 * handle holds it, and parses it as JSON. Finally it normalizes the result: it clamps a count,
 * strips quotes, caps both recent lists at 20 entries and replaces invalid or blank values. An
 * I/O, serialization, XML or null-reference failure anywhere in that sequence discards the file
 * and leaves a default-constructed instance with Version 1. RecentPair builds the captions,
 * tooltips and open and delete commands for one recent comparison, and its delete path removes the
 * matching entry from Instance and saves.
 */
using AccdbMerge.ViewModel;
using GarmeZo.Common;
using GarmeZo.Common.SettingOptions;
using GarmeZo.Data;
using GarmeZo.Data.Other;
using MssqlMerge.Data;
using MssqlMerge.Pages.DiffProfile;
using MssqlMerge.Utils;
using ProjectList = AccdbMerge.ViewModel.ProjectPanel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using System.Xml;

namespace AccdbMerge.Common
{
    [DataContract(Name = "Settings", Namespace = Settings.SettingsNamespace)]
    public partial class Settings
    {
        /// <summary>
        /// Taken around setting filename and around reading and normalizing the file, so two loads
        /// cannot interleave on the shared static fields.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// Upper bound used by Correct123013: a stored integer at or below 10, negative values
        /// included, is overwritten, and larger values are left as they are.
        /// </summary>
        private const int MaxPermissionIssues = 10;
        private static Random random = null;
        /// <summary>
        /// Cached result, null until the first Instance access completes; after that every access
        /// returns this same object, whether it was loaded from disk or built from defaults.
        /// </summary>
        private static Settings instance = null;
        /// <summary>
        /// Full path of the settings file, set during the first load from the executable's folder
        /// and read by the stream opener inside Instance.
        /// </summary>
        private static string filename = null;
        /// <summary>
        /// Contract namespace shared by Settings and every nested contract in this file, so
        /// changing it changes the contract identity of all of them at once.
        /// </summary>
        internal const string SettingsNamespace = "http://product.example/mssql/settings/v1";
        private const string TempRelativePath = "temp";

        /// <summary>
        /// Builds the settings on first read, in a fixed order: registry adjustment, path
        /// resolution, exclusive open, JSON parse, then normalization of the parsed object. The
        /// catch covers all of these steps, so a failure after instance was already assigned
        /// replaces the half-normalized object with a fresh default one. An example is a recent
        /// pair with a null side reached during quote stripping.
        /// </summary>
        public static Settings Instance
        {
            // Prevents the JIT from inlining the getter, so it keeps its own stack frame; the log
            // line below records that this path was taken.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (instance == null)
                {
                    // Indicate the execution path
                    Log.Write.Line(Log.Level.V, nameof(Settings) + " " + nameof(Instance) + " " + nameof(MethodImplOptions.NoInlining));

                    try
                    {
                        // Runs on every access that still finds instance null, before any file
                        // work and regardless of whether the load later succeeds or falls back to
                        // defaults.
                        Correct123013();

                        // Location of the application's resource assembly, reduced to its folder
                        // just after, so the settings file lives next to the program rather than
                        // in a per-user folder.
                        string executingFolder = Application.ResourceAssembly.Location;
                        Log.Write.Line("executingFolder=\"" + executingFolder + "\"");
                        executingFolder = Path.GetDirectoryName(executingFolder);
                        Log.Write.Line("executingFolder=\"" + executingFolder + "\"");
                        // Although the name ends in .xml, the content is parsed with
                        // DataContractJsonSerializer, so the file must hold JSON; for example
                        // C:\Tools\App.exe gives C:\Tools\Settings.xml.
                        var settingsFile = Path.Combine(executingFolder, nameof(Settings) + ".xml");
                        Log.Write.Line("settingsFile=\"" + settingsFile + "\"");

                        lock (lockObj)
                        {
                            // Set the file name used for the persistence of the settings
                            filename = settingsFile;
                            Log.Write.Line(Log.Level.V, nameof(Settings) + " " + nameof(Instance) + " " + nameof(filename) + " =" + Quote(filename));

                            // Make sure the settings file is read exclusively
                            Func<Stream> getStream = () =>
                            {
                                // Limit the reading to maximum of 10 seconds
                                var startTime = DateTime.UtcNow;
                                // Polls for up to 10 seconds of wall-clock time; with a 50 ms
                                // pause after each sharing failure this is at most about 200
                                // attempts before the timeout exception is thrown.
                                while ((DateTime.UtcNow - startTime).TotalSeconds < 10)
                                {
                                    // FileShare.None makes the open fail while any other handle is
                                    // open on the file, so a concurrent writer and this reader
                                    // never hold it at the same time.
                                    try
                                    {
                                        // Open the settings file in exclusive mode
                                        return new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.None);
                                    }
                                    catch (FileNotFoundException)
                                    {
                                        // This catch is not a problem - it just indicates
                                        // the execution path - it is the first startup
                                        // of the tool with this settings file
                                        Log.Write.Line(Log.Level.V, nameof(Settings) + " " + nameof(Instance) + " " + Log.XmlEscape(Quote(filename) + " not found"));
                                        // Rethrown from inside a catch clause, so the later
                                        // IOException clause never sees it. It leaves getStream
                                        // and reaches the outer catch, which builds default
                                        // settings; that is the normal first-run path.
                                        throw;
                                    }
                                    catch (DirectoryNotFoundException)
                                    {
                                        // This catch is not a problem - it just indicates
                                        // the execution path - it is the first startup
                                        // of the tool with this settings file
                                        Log.Write.Line(Log.Level.V, nameof(Settings) + " " + nameof(Instance) + " " + Log.XmlEscape(Quote(filename) + " directory " + Quote(Path.GetDirectoryName(filename)) + " not found"));
                                        // A missing folder takes the same route as a missing file
                                        // and also ends in default settings.
                                        throw;
                                    }
                                    catch (IOException exc)
                                    {
                                        Log.Write.Line(exc);
                                        // The low 16 bits of the HRESULT carry the Win32 error
                                        // code; for example 0x80070020 masked with 0xFFFF gives
                                        // 0x20, a sharing violation, which is retried.
                                        int errorCode = Marshal.GetHRForException(exc) & 0xFFFF;
                                        bool isLockViolation =
                                            errorCode == 0x20 ||    // ERROR_SHARING_VIOLATION
                                            errorCode == 0x21;      // ERROR_LOCK_VIOLATION
                                        // Only these two locking errors are retried; every other
                                        // I/O error propagates at once to the outer catch and
                                        // yields defaults.
                                        if (isLockViolation)
                                        {
                                            // Wait 50 ms and try again
                                            System.Threading.Thread.Sleep(50);
                                            continue;
                                        }
                                        else
                                        {
                                            // Some other error - bail out immediately
                                            throw;
                                        }
                                    }
                                }

                                // A timeout occurred
                                throw new IOException("Timeout opening " + Quote(filename) + " for reading");
                            };


                            Log.Write.Line(Log.Level.V, nameof(Settings) + " " + nameof(Instance) + " load '" + filename + "'");
                            // The stream is disposed right after parsing, which releases the
                            // exclusive handle before normalization starts.
                            using (var fs = getStream())
                            {
                                var ser = new DataContractJsonSerializer(typeof(Settings));
                                // Malformed content typically raises SerializationException, which
                                // the outer catch handles. After a successful parse, Version is
                                // overwritten with 1 and a negative unchanged-lines count is
                                // clamped, so for example -5 becomes 0.
                                instance = (Settings)ser.ReadObject(fs);
                            }

                            // Reading gives TextDiff, FileOpen, ObjectTypes and RecentList their
                            // defaults where the file lacks them, so the checks below find them
                            // and the rest of the file is kept.
                            if (instance != null)
                            {
                                // Set new version
                                instance.Version = 1;

                                // Make sure the unchanged lines count is not negative
                                instance.TextDiff.ChangedViewUnchangedLinesCount = Math.Max(instance.TextDiff.ChangedViewUnchangedLinesCount, 0);

                                // Strip double quotes from File Open filter properties
                                foreach (var item in instance.FileOpen.ObjectTypes)
                                    item.Filter = StripQuotes(item.Filter);

                                // Valid values for database open DatabaseOpenProjectReloadOption
                                var validProjectReloadOptions = new HashSet<ProjectReloadOption>(new ProjectReloadOption[]
                                {
                                    ProjectReloadOption.Ask,
                                    ProjectReloadOption.Reload,
                                    ProjectReloadOption.LeaveClosed,
                                });
                                // Any value outside the three listed options, such as an
                                // out-of-range number stored in the file, falls back to Reload
                                // rather than Ask.
                                if (!validProjectReloadOptions.Contains(instance.FileOpen.ProjectReloadOption))
                                    instance.FileOpen.ProjectReloadOption = ProjectReloadOption.Reload;

                                // Maximum length of data diff recent history
                                const int MaxRecentPairs = 20;
                                // Keeps the first 20 entries in stored order and drops the rest,
                                // so a list of 25 becomes its first 20; the same limit is reused
                                // for the diff profile list.
                                if (instance.FileOpen.RecentList.Count() > MaxRecentPairs)
                                    instance.FileOpen.RecentList = instance.FileOpen.RecentList.Take(MaxRecentPairs).ToList();

                                // Strip double quotes in data diff recent history
                                foreach (var it in instance.FileOpen.RecentList)
                                {
                                    // Both Left and Right must be present here; a null side raises
                                    // NullReferenceException, which the outer catch turns into
                                    // default settings for the whole file.
                                    it.Left.Server = StripQuotes(it.Left.Server);
                                    it.Left.Database = StripQuotes(it.Left.Database);
                                    it.Left.Username = StripQuotes(it.Left.Username);
                                    StripPasswordIfNeeded(it.Left);
                                    it.Right.Server = StripQuotes(it.Right.Server);
                                    it.Right.Database = StripQuotes(it.Right.Database);
                                    it.Right.Username = StripQuotes(it.Right.Username);
                                    StripPasswordIfNeeded(it.Right);
                                }

                                // A file without the profile list gets an empty one, so the trim
                                // and the loop that follow can work on a non-null list.
                                if (instance.FileOpen.DiffProfilesList == null)
                                    instance.FileOpen.DiffProfilesList = new List<DiffProfileInfo>();

                                // Maximum length of diff profiles recent history
                                if (instance.FileOpen.DiffProfilesList.Count() > MaxRecentPairs)
                                    instance.FileOpen.DiffProfilesList = instance.FileOpen.DiffProfilesList.Take(MaxRecentPairs).ToList();

                                // Clear empty diff profile file names
                                foreach (var it in instance.FileOpen.DiffProfilesList)
                                {
                                    // Empty or whitespace-only names become null, so a blank entry
                                    // is stored like one with no file; because EmitDefaultValue is
                                    // true, the null is still written under FileName.
                                    if (string.IsNullOrWhiteSpace(it.FileName))
                                        it.FileName = null;
                                }

                                // Runs last, after the profile list has been trimmed and its blank
                                // names cleared, and receives the folder that holds the settings
                                // file.
                                MakeDiffProfilePathsRelative(executingFolder);
                            }
                        }
                    }
                    catch (Exception exc) when (
                        exc is IOException ||
                        exc is NullReferenceException ||
                        exc is SerializationException ||
                        exc is XmlException)
                    {
                        // Log the error
                        Log.Write.Line(exc);

                        // When there was a startup error just initialize with defaults
                        instance = new Settings();
                        // The fallback also gets Version 1, so both paths leave the same version;
                        // its other members come from the parameterless constructor.
                        instance.Version = 1;
                    }
                }

                // Later calls return the cached object without touching the registry or the file
                // again.
                return instance;
            }
        }

        /// <summary>
        /// Wraps the text in double quotes without escaping; C:\a becomes "C:\a" and null becomes
        /// two quotes with nothing between them.
        /// </summary>
        private static string Quote(string s) => "\"" + s + "\"";

        private static void Correct123013()
        {
            // Assigned before each read, so the log line in a catch names the key whose access
            // failed.
            var key = string.Empty;
            try
            {
                key = @"HKEY_CURRENT_USER\Software\MssqlMerge\MssqlMerge\SlotsCiTop";
                // GetValue with a null value name reads the key's default value and returns null
                // when the key is missing, so the pattern test fails and nothing is written.
                var val = Microsoft.Win32.Registry.GetValue(key, null, null);
                // Only an int passes the test, and string or binary values are left alone. For
                // example 7 becomes 2, -1 also becomes 2, and 11 stays 11.
                if (val is int intVal && intVal <= MaxPermissionIssues)
                    Microsoft.Win32.Registry.SetValue(key, null, 2, Util.GetRegistryValueKind(2));
            }
            catch (Exception exc)
            {
                Log.Write.Line(Log.Level.I, key + " Exception=" + Environment.NewLine + exc);
            }

            try
            {
                key = @"HKEY_CURRENT_USER\Software\MssqlMerge\MssqlMerge\SlotsTTop";
                var val = Microsoft.Win32.Registry.GetValue(key, null, null);
                // Same test as for the first key, but the replacement written here is 3.
                if (val is int intVal && intVal <= MaxPermissionIssues)
                    Microsoft.Win32.Registry.SetValue(key, null, 3, Util.GetRegistryValueKind(3));
            }
            catch (Exception exc)
            {
                Log.Write.Line(Log.Level.I, key + " Exception=" + Environment.NewLine + exc);
            }

            try
            {
                key = @"HKEY_CURRENT_USER\Software\MssqlMerge\MssqlMerge\SlotsBottom";
                var val = Microsoft.Win32.Registry.GetValue(key, null, null);
                if (val is int intVal && intVal <= MaxPermissionIssues)
                    Microsoft.Win32.Registry.SetValue(key, null, 2, Util.GetRegistryValueKind(2));
            }
            catch (Exception exc)
            {
                Log.Write.Line(Log.Level.I, key + " Exception=" + Environment.NewLine + exc);
            }
        }

        /// <summary>
        /// Written only when non-zero because EmitDefaultValue is false; both load paths in
        /// Instance set it to 1.
        /// </summary>
        [DataMember(Name = "Version", EmitDefaultValue = false)]
        public int Version { get; set; }

        [DataMember(Name = "License", EmitDefaultValue = false)]
        public LicenseSettings License { get; set; }

        [DataMember(Name = "DataDiff", EmitDefaultValue = false)]
        public DataDiffSettings DataDiff { get; set; }

        [DataMember(Name = "TextDiff", EmitDefaultValue = false)]
        public TextDiffSettings TextDiff { get; set; }

        [DataMember(Name = "TableStructureDiff", EmitDefaultValue = false)]
        public TableStructureDiffSettings TableStructureDiff { get; set; }

        [DataMember(Name = "ViewDefinitionDiff", EmitDefaultValue = false)]
        public ViewDefinitionDiffSettings ViewDefinitionDiff { get; set; }

        /// <summary>
        /// The JSON member is named DatabaseOpen while the property is FileOpen; stored files
        /// follow the DataMember name, so renaming the property does not change the file format.
        /// </summary>
        [DataMember(Name = "DatabaseOpen", EmitDefaultValue = false)]
        public FileOpenSettings FileOpen { get; set; }

        [DataMember(Name = "Appearance", EmitDefaultValue = false)]
        public AppearanceSettings Appearance { get; set; }

        [DataMember(Name = "Misc", EmitDefaultValue = false)]
        public MiscSettings Misc { get; set; }

        #region ProductSettings

        [DataContract(Namespace = Settings.SettingsNamespace)]
        public class LicenseSettings
        {
            internal const int LicenseFormatVersion = 1;

            [DataMember(Name = "Version", EmitDefaultValue = false)]
            public int Version { get; set; }

            [DataMember(Name = "Key", EmitDefaultValue = false)]
            public string Key { get; set; }
        }

        [DataContract(Namespace = Settings.SettingsNamespace)]
        public class DataDiffSettings
        {
            /// <summary>
            /// As with most members in these contracts, a zero or false value is left out of the
            /// file on write.
            /// </summary>
            [DataMember(Name = "DefaultPageSize", EmitDefaultValue = false)]
            public int DefaultPageSize { get; set; }

            [DataMember(Name = "DefaultCustomDataDiffAutofill", EmitDefaultValue = false)]
            public CustomDataDiffAutofill DefaultCustomDataDiffAutofill { get; set; }

            [DataMember(Name = "DefaultCustomDataDiffTablesFromBothProjects", EmitDefaultValue = false)]
            public bool DefaultCustomDataDiffTablesFromBothProjects { get; set; }

            /// <summary>
            /// Has no DataMember, so it is neither written to nor read from the settings file.
            /// </summary>
            public bool MergeNoDataBackupAskEveryTime { get; set; }

            [DataMember(Name = "MergeAllPages", EmitDefaultValue = false)]
            public bool MergeAllPages { get; set; }

            [DataMember(Name = "MergeAllPagesAskEveryTime", EmitDefaultValue = false)]
            public bool MergeAllPagesAskEveryTime { get; set; }

            [DataMember(Name = "UpdateOnlyChanged", EmitDefaultValue = false)]
            public bool UpdateOnlyChanged { get; set; }

            [DataMember(Name = "UpdateOnlyChangedAskEveryTime", EmitDefaultValue = false)]
            public bool UpdateOnlyChangedAskEveryTime { get; set; }

            [DataMember(Name = "StringCaseInsensitive", EmitDefaultValue = false)]
            public bool StringCaseInsensitive { get; set; }

            [DataMember(Name = "StringWhitespaceInsensitive", EmitDefaultValue = false)]
            public bool StringWhitespaceInsensitive { get; set; }

            [DataMember(Name = "ExportAllPages", EmitDefaultValue = false)]
            public bool ExportAllPages { get; set; }

            [DataMember(Name = "ExportAllPagesAskEveryTime", EmitDefaultValue = false)]
            public bool ExportAllPagesAskEveryTime { get; set; }
        }

        /// <summary>
        /// ChangedViewUnchangedLinesCount is stored under the JSON name ShowUnchangedLinesCount and
        /// is clamped to at least 0 when Instance loads the file.
        /// </summary>
        [DataContract(Namespace = Settings.SettingsNamespace)]
        public class TextDiffSettings
        {
            // Diff engine options

            [DataMember(Name = "CaseInsensitive", EmitDefaultValue = false)]
            public bool CaseInsensitive { get; set; }

            [DataMember(Name = "WhitespaceInsensitive", EmitDefaultValue = false)]
            public bool WhitespaceInsensitive { get; set; }

            [DataMember(Name = "AllWhitespaceInsensitive", EmitDefaultValue = false)]
            public bool AllWhitespaceInsensitive { get; set; }

            [DataMember(Name = "EmptyLineInsensitive", EmitDefaultValue = false)]
            public bool EmptyLineInsensitive { get; set; }

            // Option "Allow Semi-colon at the end of definitions"
            [DataMember(Name = "TrimTrailingSemicolon", EmitDefaultValue = false)]
            public bool TrimTrailingSemicolon { get; set; }

            // Display options

            [DataMember(Name = "ShowUnchangedLinesCount", EmitDefaultValue = false)]
            public int ChangedViewUnchangedLinesCount { get; set; }

            [DataMember(Name = "ShowTabsAndWhitespaces", EmitDefaultValue = false)]
            public bool ShowTabsAndWhitespaces { get; set; }

            [DataMember(Name = "ShowLineNumbers", EmitDefaultValue = false)]
            public bool ShowLineNumbers { get; set; }
        }

        /// <summary>
        /// One object-type row of the open options, serialized under the contract name Item. Type
        /// is the runtime enum and is not persisted, while TypeString carries the type under the
        /// JSON name Type. Nothing in this class derives one value from the other.
        /// </summary>
        [DataContract(Namespace = Settings.SettingsNamespace, Name = "Item")]
        public class FileOpenItem : System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// Raised only by the Filter setter, and with the name HasInvalidFilter rather than
            /// Filter, so bindings to the validity flag refresh whenever the filter text changes.
            /// </summary>
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public ProjectItemType Type { get; set; }

            [DataMember(Name = "Type", EmitDefaultValue = false)]
            public string TypeString { get; set; }

            /// <summary>
            /// EmitDefaultValue is true, so an unchecked row is written with an explicit false
            /// instead of being omitted.
            /// </summary>
            [DataMember(Name = "Load", EmitDefaultValue = true)]
            public bool Load { get; set; }

            [DataMember(Name = "Filter", EmitDefaultValue = false)]
            public string Filter { get => filter; set { filter = value; PropertyChanged?.Invoke(this,
                new System.ComponentModel.PropertyChangedEventArgs(nameof(HasInvalidFilter))); } }
            string filter;

            /// <summary>
            /// DisplayName and AllowsFilter are computed from Type through Project helpers on every
            /// read and are not persisted.
            /// </summary>
            public string DisplayName => Project.GetProjectItemDisplayName(Type);
            public bool AllowsFilter => Project.AllowsFilter(Type);
            /// <summary>
            /// Anchored at both ends, so the whole string may hold only letters, digits,
            /// underscore, dollar, percent, space, hyphen, asterisk and question mark; an empty
            /// string also matches.
            /// </summary>
            private static readonly Regex Valid = new Regex(@"^[a-zA-Z0-9_\$\% \-\*\?]*$");

            /// <summary>
            /// After trimming, empty text and the exact upper-case words NULL and NO count as
            /// valid. For example "tbl*" and "Tbl?x" are valid, while "a.b" is invalid because of
            /// the dot and "[x]" is invalid because of the brackets.
            /// </summary>
            public bool HasInvalidFilter
            {
                get
                {
                    var filter = (this.Filter ?? string.Empty).Trim();
                    return filter.Length > 0 && filter != "NULL" && filter != "NO" && !Valid.IsMatch(filter);
                }
            }
        }

        /// <summary>
        /// One entry of the recent comparison history. Only the date, both sides and the
        /// shared-credentials flag are stored; captions, tooltips, visibility and commands are
        /// computed on demand.
        /// </summary>
        [DataContract(Namespace = Settings.SettingsNamespace, Name = "RecentPair")]
        public class RecentPair
        {
            /// <summary>
            /// Each command field is created on first access of its property and reused afterwards.
            /// </summary>
            private RelayCommand cmdOpenRecent;
            private RelayCommand cmdDeleteRecent;

            [DataMember(Name = "DateTime", EmitDefaultValue = true)]
            public System.DateTime DateTime { get; set; }

            [DataMember(Name = "Left", EmitDefaultValue = false)]
            public RecentSingle Left { get; set; }

            [DataMember(Name = "Right", EmitDefaultValue = false)]
            public RecentSingle Right { get; set; }

            [DataMember(Name = "UseSameServerAndCreds", EmitDefaultValue = false)]
            public bool UseSameServerAndCreds { get; set; }

            public bool HasLeft => this.Left != null;

            public bool HasRight => this.Right != null;

            /// <summary>
            /// Shows the left database, then the server and authentication taken from whichever
            /// side is MSSQL, preferring the left. For example, a left Access file a.accdb with a
            /// right MSSQL server SRV, Sa false and UseSameServerAndCreds false gives "a.accdb
            /// (SRV, Windows Authentication)". When neither side is MSSQL only the database is
            /// shown.
            /// </summary>
            public string LeftCaption
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    if (!this.HasLeft)
                        return string.Empty;

                    Log.Write.Line(Log.Level.V, "RecentPair " + nameof(LeftCaption) + " " + nameof(MethodImplOptions.NoInlining));

                    var sb = new StringBuilder();
                    sb.Append(this.Left.Database);
                    RecentSingle rs;
                    // The left side is tested by Type equality, while the right side is tested
                    // through HasType.
                    if (this.Left.Type == DataSourceType.MSSQL)
                    {
                        sb.Append(" (").Append(this.Left.Server);
                        rs = this.Left;
                    }
                    else if (this.Right.HasType(DataSourceType.MSSQL))
                    {
                        sb.Append(" (").Append(this.Right.Server);
                        rs = this.Right;
                    }
                    else
                    {
                        rs = null;
                    }

                    if (rs != null)
                    {
                        // UseSameServerAndCreds forces SQL Server Authentication regardless of the
                        // chosen side's Sa flag.
                        if (this.UseSameServerAndCreds || rs.Sa)
                        {
                            sb.Append(", SQL Server Authentication");
                        }
                        else
                        {
                            sb.Append(", Windows Authentication");
                        }

                        sb.Append(")");
                    }

                    return sb.ToString();
                }
            }

            /// <summary>
            /// Unlike LeftCaption, never borrows the server from the other side; an absent right
            /// side gives an empty string, and UseSameServerAndCreds again forces SQL Server
            /// Authentication.
            /// </summary>
            public string RightCaption
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    if (!this.HasRight)
                        return string.Empty;

                    Log.Write.Line(Log.Level.V, "RecentPair " + nameof(RightCaption) + " " + nameof(MethodImplOptions.NoInlining));

                    var sb = new StringBuilder();
                    sb.Append(this.Right.Database);

                    // The server and authentication are shown only when the right side is MSSQL.
                    if (this.Right.HasType(DataSourceType.MSSQL))
                    {
                        sb.Append(" (").Append(this.Right.Server);
                        if (this.UseSameServerAndCreds || this.Right.Sa)
                        {
                            sb.Append(", SQL Server Authentication");
                        }
                        else
                        {
                            sb.Append(", Windows Authentication");
                        }
                        sb.Append(")");
                    }

                    return sb.ToString();
                }
            }

            public string LeftTooltipCaption
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    if (!this.HasLeft)
                        return string.Empty;

                    Log.Write.Line(Log.Level.V, "RecentPair " + nameof(LeftTooltipCaption) + " " + nameof(MethodImplOptions.NoInlining));

                    var sb = new StringBuilder();
                    if (this.Left.IsType(DataSourceType.MSACCESS))
                    {
                        sb.Append(this.Left.Database);
                    }
                    else if (this.Left.IsType(DataSourceType.MSSQL))
                    {
                        sb.Append(this.Left.Database).Append(" (").Append(this.Left.Server);

                        if (this.UseSameServerAndCreds || this.Left.Sa)
                        {
                            sb.Append(", SQL Server Authentication, User:").Append(this.Left.Username);
                        }
                        else
                        {
                            sb.Append(", Windows Authentication, User:").Append(Environment.UserDomainName.ToUpper()).Append(@"\").Append(Environment.UserName);
                        }

                        sb.Append(")");
                    }

                    return sb.ToString();
                }
            }

            /// <summary>
            /// Applies the same rules as LeftTooltipCaption to the right side, including the
            /// current-account user under Windows authentication.
            /// </summary>
            public string RightTooltipCaption
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    if (!this.HasRight)
                        return string.Empty;

                    Log.Write.Line(Log.Level.V, "RecentPair " + nameof(RightTooltipCaption) + " " + nameof(MethodImplOptions.NoInlining));

                    var sb = new StringBuilder();

                    if (this.Right.IsType(DataSourceType.MSACCESS))
                    {
                        sb.Append(this.Right.Database);
                    }
                    else if (this.Right.IsType(DataSourceType.MSSQL))
                    {
                        sb.Append(this.Right.Database).Append(" (").Append(this.Right.Server);
                        if (this.UseSameServerAndCreds || this.Right.Sa)
                        {
                            sb.Append(", SQL Server Authentication, User:").Append(this.Right.Username);
                        }
                        else
                        {
                            sb.Append(", Windows Authentication, User:").Append(Environment.UserDomainName.ToUpper()).Append(@"\").Append(Environment.UserName);
                        }
                        sb.Append(")");
                    }

                    return sb.ToString();
                }
            }

            /// <summary>
            /// Formats through the IFormatProvider overload with the current culture's date and
            /// time patterns, so the text follows the user's regional settings while the stored
            /// value stays unchanged.
            /// </summary>
            public string DateTimeString
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    Log.Write.Line(Log.Level.V, "RecentPair " + nameof(DateTimeString) + " " + nameof(MethodImplOptions.NoInlining));
                    return this.DateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat);
                }
            }

            /// <summary>
            /// Joins both tooltip captions with " vs. "; a missing side contributes an empty
            /// string, giving for example "a.accdb vs. ".
            /// </summary>
            public string TooltipText
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    Log.Write.Line(Log.Level.V, "RecentPair " + nameof(TooltipText) + " " + nameof(MethodImplOptions.NoInlining));
                    return this.LeftTooltipCaption + " vs. " + this.RightTooltipCaption;
                }
            }

            /// <summary>
            /// Visible when at least one side is an Access source whose database path FileExists
            /// accepts, checking the left side first; MSSQL sides never make it visible.
            /// </summary>
            public Visibility ShowInFolderVisibility
            {
                get
                {
                    if (HasLeft && this.Left.IsType(DataSourceType.MSACCESS) && FileExists(this.Left.Database))
                        return Visibility.Visible;

                    if (HasRight && this.Right.IsType(DataSourceType.MSACCESS) && FileExists(this.Right.Database))
                        return Visibility.Visible;

                    return Visibility.Collapsed;
                }
            }

            /// <summary>
            /// First stores the pair's position in RecentList in App.RecentIndex; IndexOf gives -1
            /// if the pair is no longer in the list. If either side RequiresPassword, both sides go
            /// to the open dialog pre-filled. Otherwise, when the main window holds a ProjectPanel
            /// on each side, their connection strings are set and ParseProject is started. If the
            /// window does not match, nothing else happens.
            /// </summary>
            public ICommand CmdOpenRecent
            {
                get
                {
                    if (this.cmdOpenRecent == null)
                    {
                        this.cmdOpenRecent = new RelayCommand(
                            p =>
                            {
                                // Record a new display order
                                App.RecentIndex = Settings.Instance.FileOpen.RecentList.IndexOf(this);

                                var wnd = App.Current.MainWindow;
                                // A side whose password was not saved is opened through the open dialog, filled from the pair.
                                if (this.Left.RequiresPassword || this.Right.RequiresPassword)
                                    AccdbMerge.ViewModel.MainWindow.Instance.OpenWithDialog(true, true,
                                        this.Left.ToOpenInfo(), this.Right.ToOpenInfo());
                                else if (wnd is MainWindow win && win.LeftViewModel is ProjectList lp
                                    && win.RightViewModel is ProjectList rp)
                                {
                                    lp.TableDataDiffModel.ConnectionString = this.Left.GetConnectionString();
                                    rp.TableDataDiffModel.ConnectionString = this.Right.GetConnectionString();

                                    // The returned task is discarded, so the command returns at
                                    // once and errors from the parse are not observed here.
                                    _ = win.ParseProject(lp, rp);
                                }
                            });
                    }

                    return this.cmdOpenRecent;
                }
            }

            /// <summary>
            /// Queues two dispatcher operations at the same priority, so they run in order. First
            /// DeleteRecent removes the pair from the stored settings and saves. Then the pair is
            /// removed from the first ProjectTab's RecentPairs, if that tab and its list exist.
            /// </summary>
            public ICommand CmdDeleteRecent
            {
                get
                {
                    if (this.cmdDeleteRecent == null)
                    {
                        this.cmdDeleteRecent = new RelayCommand(
                            p =>
                            {
                                Application.Current.Dispatcher.BeginInvoke((Action<RecentPair>)DeleteRecent, this);
                                // The start page stops showing the pair too.
                                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                                    AccdbMerge.ViewModel.MainWindow.Instance.Tabs.OfType<ProjectTab>().FirstOrDefault()
                                    ?.RecentPairs?.Remove(this)));
                            });
                    }

                    return this.cmdDeleteRecent;
                }
            }

            /// <summary>
            /// Finds a stored entry naming the same sources, not necessarily the same object. Each
            /// side is reduced to an upper-cased, trimmed server (MSSQL only, otherwise null) and
            /// database, compared ignoring case. For example, a left MSSQL side " srv " / "Db1"
            /// matches a stored "SRV" / "db1", and non-MSSQL sides compare null servers as equal.
            /// Only the first match is removed and saved; with no match nothing changes.
            /// </summary>
            private static void DeleteRecent(RecentPair pair)
            {
                // Iterates a copy, so removing from the real RecentList inside the loop does not
                // invalidate the enumeration.
                var list = Settings.Instance.FileOpen.RecentList.ToList();
                var lw = (pair.Left?.Type == DataSourceType.MSSQL) ? pair.Left.Server.ToUpper().Trim() : null;
                var li = pair.Left?.Database.ToUpper().Trim();
                var rw = (pair.Right?.Type == DataSourceType.MSSQL) ? pair.Right.Server.ToUpper().Trim() : null;
                var ri = pair.Right?.Database.ToUpper().Trim();
                foreach (var it in list)
                {
                    var lw2 = (it.Left?.Type == DataSourceType.MSSQL) ? it.Left.Server.ToUpper().Trim() : null;
                    var li2 = it.Left?.Database.ToUpper().Trim();
                    var rw2 = (it.Right?.Type == DataSourceType.MSSQL) ? it.Right.Server.ToUpper().Trim() : null;
                    var ri2 = it.Right?.Database.ToUpper().Trim();
                    var match =
                        string.Equals(lw, lw2, StringComparison.CurrentCultureIgnoreCase) &&
                        string.Equals(li, li2, StringComparison.CurrentCultureIgnoreCase) &&
                        string.Equals(rw, rw2, StringComparison.CurrentCultureIgnoreCase) &&
                        string.Equals(ri, ri2, StringComparison.CurrentCultureIgnoreCase);

                    if (match)
                    {
                        Log.Write.Line(
                            Log.Level.I,
                            "Removing the",
                            Quote(pair.Left?.Database + (pair.Left?.Type == DataSourceType.MSSQL ? " (" + pair.Left.Server + ")" : string.Empty)),
                            "<->",
                            Quote(pair.Right?.Database + (pair.Right?.Type == DataSourceType.MSSQL ? " (" + pair.Right.Server + ")" : string.Empty)),
                            "data diff project from the recent history");
                        _ = Settings.Instance.FileOpen.RecentList.Remove(it);
                        // Persists right after the removal, before the loop is left, so each
                        // deletion causes exactly one save.
                        Program.SaveSettings(false);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Stored reference to a diff profile file. Data and Errors have no DataMember and exist
        /// only at runtime, while FileName is written even when null because EmitDefaultValue is
        /// true.
        /// </summary>
        [DataContract(Namespace = Settings.SettingsNamespace, Name = "DiffProfileInfo")]
        public class DiffProfileInfo
        {
            [DataMember(Name = "FileName", EmitDefaultValue = true)]
            public string FileName { get; set; }  // relative to Application.Current.Resource.Location

            [DataMember(Name = "LoadOnAppStart", EmitDefaultValue = false)]
            public bool LoadOnAppStart { get; set; }

            public DiffProfile Data { get; set; }

            public string Errors { get; set; }
        }

        /// <summary>
        /// When Instance loads the file, both lists are capped at 20 entries, ProjectReloadOption
        /// is reset to Reload if invalid, and a missing DiffProfilesList becomes an empty list.
        /// </summary>
        [DataContract(Namespace = Settings.SettingsNamespace)]
        public class FileOpenSettings
        {
            [DataMember(Name = "ObjectTypes", EmitDefaultValue = false)]
            public List<FileOpenItem> ObjectTypes { get; set; }

            [DataMember(Name = "ProjectReloadOption", EmitDefaultValue = false)]
            public ProjectReloadOption ProjectReloadOption { get; set; }

            [DataMember(Name = "ProjectReloadAskEveryTime", EmitDefaultValue = false)]
            public bool ProjectReloadAskEveryTime { get; set; }

            [DataMember(Name = "RecentShow", EmitDefaultValue = false)]
            public bool RecentShow { get; set; }

            [DataMember(Name = "RecentList", EmitDefaultValue = false)]
            public List<RecentPair> RecentList { get; set; }

            [DataMember(Name = "DiffProfilesShow", EmitDefaultValue = false)]
            public bool DiffProfilesShow { get; set; }

            [DataMember(Name = "DiffProfilesList", EmitDefaultValue = false)]
            public List<DiffProfileInfo> DiffProfilesList { get; set; }

            [DataMember(Name = "ShowTableConstraints", EmitDefaultValue = false)]
            public bool ShowTableConstraints { get; set; }

            [DataMember(Name = "ShowTableIndexes", EmitDefaultValue = false)]
            public bool ShowTableIndexes { get; set; }

            [DataMember(Name = "ShowTriggers", EmitDefaultValue = false)]
            public bool ShowTriggers { get; set; }

            [DataMember(Name = "ShowTableChangeTracking", EmitDefaultValue = false)]
            public bool ShowTableChangeTracking { get; set; }
        }

        [DataContract(Namespace = Settings.SettingsNamespace)]
        public class TableStructureDiffSettings
        {
            [DataMember(Name = "CheckColumnOrder", EmitDefaultValue = false)]
            public bool CheckColumnOrder { get; set; }

            [DataMember(Name = "CheckDefaultConstraints", EmitDefaultValue = false)]
            public bool CheckDefaultConstraints { get; set; }

            [DataMember(Name = "CheckCheckConstraints", EmitDefaultValue = false)]
            public bool CheckCheckConstraints { get; set; }

            [DataMember(Name = "CheckUniqueConstraints", EmitDefaultValue = false)]
            public bool CheckUniqueConstraints { get; set; }

            [DataMember(Name = "CheckFkConstraints", EmitDefaultValue = false)]
            public bool CheckFkConstraints { get; set; }

            [DataMember(Name = "CheckIndexes", EmitDefaultValue = false)]
            public bool CheckIndexes { get; set; }

            [DataMember(Name = "CheckTriggers", EmitDefaultValue = false)]
            public bool CheckTriggers { get; set; }

            [DataMember(Name = "CheckChangeTracking", EmitDefaultValue = false)]
            public bool CheckChangeTracking { get; set; }
        }

        [DataContract(Namespace = Settings.SettingsNamespace)]
        public class ViewDefinitionDiffSettings
        {
            [DataMember(Name = "CheckIndexes", EmitDefaultValue = false)]
            public bool CheckIndexes { get; set; }

            [DataMember(Name = "CheckTriggers", EmitDefaultValue = false)]
            public bool CheckTriggers { get; set; }
        }

        [DataContract(Namespace = Settings.SettingsNamespace)]
        public class AppearanceSettings
        {
            [DataMember(Name = "ZoomScaleIndex", EmitDefaultValue = false)]
            public int ZoomScaleIndex { get; set; }

            [DataMember(Name = "ZoomWithoutToolbar", EmitDefaultValue = false)]
            public bool ZoomWithoutToolbar { get; set; }

            /// <summary>
            /// Nested contract for the protected-open window options, reached through the
            /// OpenProtectedWindow member and stored as a nested JSON object inside Appearance.
            /// </summary>
            [DataContract(Namespace = Settings.SettingsNamespace)]
            public class OpenProtectedWindowSettings
            {
                [DataMember(Name = "ServerLeft", EmitDefaultValue = false)]
                public string ServerLeft { get; set; }

                [DataMember(Name = "ServerRight", EmitDefaultValue = false)]
                public string ServerRight { get; set; }

                [DataMember(Name = "UseTheSameForBoth", EmitDefaultValue = false)]
                public bool UseTheSameForBoth { get; set; }

                [DataMember(Name = "DisplayPasswords", EmitDefaultValue = false)]
                public bool DisplayPasswords { get; set; }

                [DataMember(Name = "SavePasswords", EmitDefaultValue = false)]
                public bool SavePasswords { get; set; }

                // Save and load
                [DataMember(Name = "ShowSaveLoad", EmitDefaultValue = false)]
                public bool ShowSaveLoad { get; set; }

                [DataMember(Name = "SaveLoadEncryptPasswords", EmitDefaultValue = false)]
                public bool SaveLoadEncryptPasswords { get; set; }
            }

            [DataMember(Name = "OpenProtectedWindow", EmitDefaultValue = false)]
            public OpenProtectedWindowSettings OpenProtectedWindow { get; set; }

            // Display SQL preview columns and tables
            [DataMember(Name = "ObjectListShowTextPreview", EmitDefaultValue = false)]
            public bool ObjectListShowTextPreview { get; set; }
            [DataMember(Name = "ObjectListShowTextPreviewTotals", EmitDefaultValue = false)]
            public bool ObjectListShowTextPreviewTotals { get; set; }
            [DataMember(Name = "ObjectListShowTextPreviewSelectedLine", EmitDefaultValue = false)]
            public bool ObjectListShowTextPreviewSelectedLine { get; set; }
            [DataMember(Name = "ObjectListShowTextPreviewHeight", EmitDefaultValue = false)]
            public int ObjectListShowTextPreviewHeight { get; set; }  // in 1/96" units
            internal const int DefaultViewPreviewHeight = 300;

            // Display MS DataLinker status
            [DataMember(Name = "ObjectListShowTableDL", EmitDefaultValue = false)]
            public bool ObjectListShowTableDL { get; set; }

            // Diff details window
            [DataMember(Name = "ViewDefinitionDiffShowTextPreviewHeight", EmitDefaultValue = false)]
            public int ViewDefinitionDiffShowTextPreviewHeight { get; set; }  // in 1/96" units
            internal const int DefaultTabHeaderWidth = 300;

            // Limit the width of tab headers
            [DataMember(Name = "MaxTabHeaderWidth", EmitDefaultValue = false)]
            public int MaxTabHeaderWidth { get; set; }  // in 1/96" units
            internal const int MinTabHeaderWidth = 200;
        }

        [DataContract(Namespace = Settings.SettingsNamespace)]
        public class MiscSettings
        {
            [DataMember(Name = "HelpBaseUrl", EmitDefaultValue = false)]
            public string HelpBaseUrl { get; set; }

            [DataMember(Name = "Email", EmitDefaultValue = false)]
            public string Email { get; set; }

            [DataMember(Name = "LocalCacheFolder", EmitDefaultValue = false)]
            public string LocalCacheFolder { get; set; }

            [DataMember(Name = "TakeAmbiguousCiNameFrom", EmitDefaultValue = false)]
            public DiffSideOption TakeAmbiguousCiNameFrom { get; set; }

            /// <summary>
            /// EmitDefaultValue is true, so a disabled update check is written as an explicit false
            /// rather than omitted.
            /// </summary>
            [DataMember(Name = "CheckForUpdates", EmitDefaultValue = true)]
            public bool CheckForUpdates { get; set; }

            [DataMember(Name = "CheckForUpdatesVerifiedVersion", EmitDefaultValue = false)]
            public string CheckForUpdatesVerifiedVersion { get; set; }

            [DataMember(Name = "LastDbmsUsed", EmitDefaultValue = false)]
            public string LastDbmsUsed { get; set; }

            [DataMember(Name = "ReportsSaveTo", EmitDefaultValue = false)]
            public ReportSaveOption ReportsSaveTo { get; set; }

            [DataMember(Name = "ReportsFolder", EmitDefaultValue = false)]
            public string ReportsFolder { get; set; }

            [DataMember(Name = "ReportsOpen", EmitDefaultValue = false)]
            public bool ReportsOpen { get; set; }

            [DataMember(Name = "ReportsFormat", EmitDefaultValue = false)]
            public ReportFormatOption ReportsFormat { get; set; }

            /// <summary>
            /// Combines the current user's roaming application data folder with a fixed subfolder
            /// name and creates the folder on every read; CreateDirectory does nothing when it
            /// already exists.
            /// </summary>
            internal string LocalCacheRoot { [MethodImpl(MethodImplOptions.NoInlining)] get {

                var path = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "MssqlMerge");
                Directory.CreateDirectory(path);
                Log.Write.Line(Log.Level.V, nameof(MiscSettings), nameof(LocalCacheRoot), nameof(MethodImplOptions.NoInlining), path);
                return path;
            } }

            /// <summary>
            /// Keeps the application folder only when it is a UNC path (starting with two
            /// backslashes) shorter than 260 characters; every other folder is replaced by
            /// LocalCacheRoot. For example \\srv\share\app is kept, while C:\Tools becomes the
            /// roaming cache folder.
            /// </summary>
            internal string ReportsRoot { [MethodImpl(MethodImplOptions.NoInlining)] get {

                var appFolder = Path.GetDirectoryName(Application.ResourceAssembly.Location);

                // Run DRATELOR from network share, Path.GetDirectoryName(Application.ResourceAssembly.Location) fails

                const int MAX_PATH = 260;
                // 260 is the classic Windows path limit; a UNC folder of 260 characters or more
                // also falls back to the cache root.
                if (!(appFolder.Length < MAX_PATH && appFolder.StartsWith(@"\\")))
                {
                    appFolder = LocalCacheRoot;
                }

                Log.Write.Line(Log.Level.V, nameof(MiscSettings), nameof(ReportsRoot), nameof(MethodImplOptions.NoInlining), appFolder);
                return appFolder;
            } }
        }

        #endregion // ProductSettings
    }
}
