using static AccdbMerge.Common.Settings;
using System.Windows.Input;
using MssqlMerge.Data;
using System;
using System.Collections.Generic;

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
        /// Exception that carries the list of item types found invalid in the file-open item
        /// filter.
        /// </summary>
        public class FileOpenItemFilterException : Exception
        {
            List<ProjectItemType> invalidTypes;
            public List<ProjectItemType> InvalidTypes { get; private set; }
        }
    }
}
