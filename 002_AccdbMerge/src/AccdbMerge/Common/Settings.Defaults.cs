/*
 * Supplies the default settings and fills gaps after a settings file is read. The constructor
 * builds every section with its defaults. Reading skips that constructor, so OnDeserializing sets
 * the one flag that must default to on before members are read. OnDeserialized then borrows any
 * section, object-type list or recent list the file lacked from a fresh default instance, and maps
 * each stored type name back to its enum value.
 */
using GarmeZo.Common;
using GarmeZo.Common.SettingOptions;
using MssqlMerge.Data;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace AccdbMerge.Common
{
    public partial class Settings
    {
        /// <summary>
        /// Set to true both in the constructor and before reading, so it is false only when a file
        /// holds false.
        /// </summary>
        [DataMember(Name = "DataDiffPluginSet")]
        public bool DataDiffPluginSet { get; set; }

        public Settings()
        {
            // Starts at 1; the licence section carries its own Version, taken from
            // LicenseSettings.LicenseFormatVersion.
            this.Version = 1;
            this.DataDiffPluginSet = true;
            this.License = new LicenseSettings { Version = LicenseSettings.LicenseFormatVersion };
            // Page size comes from CacheStateBase.PageSize, and each merge or export option that
            // has an AskEveryTime partner starts with that partner set as well.
            this.DataDiff = new DataDiffSettings
            {
                DefaultPageSize = CacheStateBase.PageSize,
                DefaultCustomDataDiffAutofill = CustomDataDiffAutofill.ByName,
                MergeNoDataBackupAskEveryTime = true,
                MergeAllPages = true,
                MergeAllPagesAskEveryTime = true,
                UpdateOnlyChanged = true,
                UpdateOnlyChangedAskEveryTime = true,
                ExportAllPages = true,
                ExportAllPagesAskEveryTime = true,
            };
            this.TextDiff = new TextDiffSettings
            {
                ChangedViewUnchangedLinesCount = 3,
                ShowLineNumbers = true,
            };
            // Every structure check starts enabled; the view-definition section below enables its
            // index and trigger checks too.
            this.TableStructureDiff = new TableStructureDiffSettings
            {
                CheckColumnOrder = true,
                CheckDefaultConstraints = true,
                CheckCheckConstraints = true,
                CheckUniqueConstraints = true,
                CheckFkConstraints = true,
                CheckIndexes = true,
                CheckTriggers = true,
                CheckChangeTracking = true,
            };
            this.ViewDefinitionDiff = new ViewDefinitionDiffSettings
            {
                CheckIndexes = true,
                CheckTriggers = true,
            };
            // Adds one load entry per ObjectChangeSummary.Categories value, with the enum name
            // copied into TypeString; OnDeserialized reads the type back from that name.
            this.FileOpen = new FileOpenSettings
            {
                ObjectTypes = ObjectChangeSummary.Categories
                    .Select(t => new FileOpenItem { Type = t, TypeString = t.ToString(), Load = true }).ToList(),
                ProjectReloadOption = ProjectReloadOption.Reload,
                ProjectReloadAskEveryTime = true,
                RecentShow = true,
                RecentList = new List<RecentPair>(),
                DiffProfilesShow = true,
                DiffProfilesList = new List<DiffProfileInfo>(),
                ShowTableConstraints = true,
                ShowTableIndexes = true,
                ShowTriggers = true,
                ShowTableChangeTracking = true,
            };
            // Preview heights start at AppearanceSettings.DefaultViewPreviewHeight and tab headers
            // at DefaultTabHeaderWidth; options not named here keep their type's defaults.
            this.Appearance = new AppearanceSettings
            {
                OpenProtectedWindow = new AppearanceSettings.OpenProtectedWindowSettings
                {
                    UseTheSameForBoth = true,
                    ShowSaveLoad = true,
                },
                ObjectListShowTextPreview = true,
                ObjectListShowTextPreviewTotals = true,
                ObjectListShowTextPreviewSelectedLine = true,
                ObjectListShowTextPreviewHeight = AppearanceSettings.DefaultViewPreviewHeight,
                ViewDefinitionDiffShowTextPreviewHeight = AppearanceSettings.DefaultViewPreviewHeight,
                MaxTabHeaderWidth = AppearanceSettings.DefaultTabHeaderWidth,
            };
            // Ambiguous CI names are taken from the left side; reports go to the default folder as
            // Xlsx and are opened afterwards.
            this.Misc = new MiscSettings
            {
                HelpBaseUrl = "https://product.example/help/",
                TakeAmbiguousCiNameFrom = DiffSideOption.Left,
                CheckForUpdates = true,
                ReportsSaveTo = ReportSaveOption.DefaultFolder,
                ReportsOpen = true,
                ReportsFormat = ReportFormatOption.Xlsx,
            };
        }

        /// <summary>Reading does not run the constructor: a file without DataDiffPluginSet keeps it on.</summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Runs before members are read, so a value stored in the file still overwrites this.
            this.DataDiffPluginSet = true;
        }

        /// <summary>
        /// A section the file lacks takes its defaults, so the sections it holds are kept; the licence
        /// section stays as read.
        /// The file holds an object type by its name (TypeString); a name that is no object type leaves Type as read.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Building this instance runs the constructor, not these callbacks, so it holds every
            // default section.
            var defaults = new Settings();
            // ??= replaces only a section that is null after reading; a section present in the
            // file is kept whole, as read.
            this.DataDiff ??= defaults.DataDiff;
            this.TextDiff ??= defaults.TextDiff;
            this.TableStructureDiff ??= defaults.TableStructureDiff;
            this.ViewDefinitionDiff ??= defaults.ViewDefinitionDiff;
            this.FileOpen ??= defaults.FileOpen;
            this.FileOpen.ObjectTypes ??= defaults.FileOpen.ObjectTypes;
            this.FileOpen.RecentList ??= defaults.FileOpen.RecentList;
            this.Appearance ??= defaults.Appearance;
            this.Misc ??= defaults.Misc;
            // Runs after the gaps are filled, so it also covers a borrowed default list. An entry
            // whose TypeString is null or not a name keeps the Type it was read with. TryParse
            // also accepts a number such as "3" and gives that value even if no member has it.
            foreach (var item in this.FileOpen.ObjectTypes)
            {
                if (System.Enum.TryParse(item.TypeString, out ProjectItemType type))
                    item.Type = type;
            }
        }
    }
}
