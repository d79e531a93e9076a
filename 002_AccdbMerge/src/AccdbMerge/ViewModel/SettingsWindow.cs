using static AccdbMerge.Common.Settings;
using System.Windows.Input;
using MssqlMerge.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;

namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Dialog model holding one settings object per settings page.
    /// </summary>
    public class SettingsWindow : ViewModelBase, IDialogWindow
    {
        FileOpenSettings fileOpen;
        TableStructureDiffSettings tableStructureDiff;
        DataDiffSettings dataDiff;
        TextDiffSettings textDiff;
        ViewDefinitionDiffSettings viewDefinitionDiff;
        AppearanceSettings appearance;
        MiscSettings misc;

        RelayCommand cmdClose;

        public FileOpenSettings FileOpen { get; set; }
        public DataDiffSettings DataDiff { get; set; }
        public TextDiffSettings TextDiff { get; set; }
        public TableStructureDiffSettings TableStructureDiff { get; set; }
        public ViewDefinitionDiffSettings ViewDefinitionDiff { get; set; }
        public AppearanceSettings Appearance { get; set; }
        public MiscSettings Misc { get; set; }

        public ICommand CmdClose { get; }

        /// <summary>
        /// Closes the window; the view sets it.
        /// </summary>
        internal Action Close { get; set; }

        /// <summary>
        /// The pages edit copies of the settings sections, so nothing changes until Save.
        /// CmdClose with true (or "True") saves first; it stays open while an object type filter is
        /// invalid.
        /// </summary>
        public SettingsWindow()
        {
            var settings = Instance;
            FileOpen = Copy(settings.FileOpen);
            DataDiff = Copy(settings.DataDiff);
            TextDiff = Copy(settings.TextDiff);
            TableStructureDiff = Copy(settings.TableStructureDiff);
            ViewDefinitionDiff = Copy(settings.ViewDefinitionDiff);
            Appearance = Copy(settings.Appearance);
            Misc = Copy(settings.Misc);
            // Type and the backup question are not written, so the copies take them from what they copy.
            if (FileOpen?.ObjectTypes != null && settings.FileOpen?.ObjectTypes != null)
                for (int i = 0; i < FileOpen.ObjectTypes.Count && i < settings.FileOpen.ObjectTypes.Count; i++)
                    FileOpen.ObjectTypes[i].Type = settings.FileOpen.ObjectTypes[i].Type;
            if (DataDiff != null && settings.DataDiff != null)
                DataDiff.MergeNoDataBackupAskEveryTime = settings.DataDiff.MergeNoDataBackupAskEveryTime;
            CmdClose = new RelayCommand(p =>
            {
                if (Equals(p, true) || Equals(p as string, bool.TrueString))
                {
                    try
                    {
                        Save();
                    }
                    catch (FileOpenItemFilterException exc)
                    {
                        AppMessageBox.Block("Settings", exc.Message);
                        return;
                    }
                }
                Close?.Invoke();
            });
        }

        /// <summary>
        /// Puts the edited sections in place of the settings' own and writes the settings file.
        /// An object type with an invalid filter stops it.
        /// </summary>
        internal void Save()
        {
            var invalid = (FileOpen?.ObjectTypes ?? new List<FileOpenItem>()).Where(t => t.HasInvalidFilter)
                .Select(t => t.Type).ToList();
            if (invalid.Count > 0)
                throw new FileOpenItemFilterException(invalid);
            var settings = Instance;
            // The start page lists stay as they are now, not as they were when the window opened.
            if (FileOpen != null && settings.FileOpen != null)
            {
                FileOpen.RecentList = settings.FileOpen.RecentList;
                FileOpen.DiffProfilesList = settings.FileOpen.DiffProfilesList;
            }
            settings.FileOpen = FileOpen;
            settings.DataDiff = DataDiff;
            settings.TextDiff = TextDiff;
            settings.TableStructureDiff = TableStructureDiff;
            settings.ViewDefinitionDiff = ViewDefinitionDiff;
            settings.Appearance = Appearance;
            settings.Misc = Misc;
            Program.SaveSettings(true);
        }

        /// <summary>
        /// A copy made by writing the section as the settings file does and reading it back.
        /// </summary>
        static T Copy<T>(T section) where T : class
        {
            if (section == null)
                return null;
            var serializer = new DataContractJsonSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, section);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        /// <summary>
        /// Exception that carries the list of item types found invalid in the file-open item
        /// filter.
        /// </summary>
        public class FileOpenItemFilterException : Exception
        {
            List<ProjectItemType> invalidTypes;
            public List<ProjectItemType> InvalidTypes { get; private set; }

            public FileOpenItemFilterException(List<ProjectItemType> invalidTypes)
                : base("Invalid filter of " + string.Join(", ", invalidTypes.Select(t => Project.GetProjectItemDisplayName(t))))
            {
                InvalidTypes = invalidTypes;
            }
        }
    }
}
