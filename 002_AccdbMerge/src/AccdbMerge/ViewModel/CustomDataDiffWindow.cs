using GarmeZo.Common.SettingOptions;
using MssqlMerge.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Dialog for mapping one table to another, field by field, with commands to reorder the
    /// mappings.
    /// </summary>
    public class CustomDataDiffWindow : ViewModelBase, IDialogWindow
    {
        string leftTable;
        string rightTable;
        List<string> leftTables;
        List<string> rightTables;
        List<CustomDataDiffField> leftFields;
        List<CustomDataDiffField> rightFields;
        bool tablesFromBothProjects;
        bool tablesFromBothProjectsEnabled;
        /// <summary>
        /// Record sets keyed by table name, one dictionary per side.
        /// </summary>
        Dictionary<string, IRecordSet> leftRecordSets;
        Dictionary<string, IRecordSet> rightRecordSets;
        ObservableCollection<CustomDataDiffItem> items;
        bool canChooseTables;
        string customMappingName;
        CustomDataDiffAutofill autoFill;

        /// <summary>
        /// Public fields, not properties, so they raise no change notification when set.
        /// </summary>
        public bool _canSaveToDiffProfile = true;
        public bool _mustSaveToDiffProfile = false;
        bool saveToDiffProfile;

        RelayCommand cmdAutoFill;
        RelayCommand cmdMappingTop;
        RelayCommand cmdMappingUp;
        RelayCommand cmdMappingDown;
        RelayCommand cmdMappingBottom;

        public ObservableCollection<CustomDataDiffItem> Items { get; set; }
        public bool CanChooseTables { get; set; }
        internal string CustomMappingName { get; private set; }
        public string LeftTable { get; set; }
        public string RightTable { get; set; }
        public IEnumerable<string> LeftTables { get; }
        public IEnumerable<string> RightTables { get; }
        public IEnumerable<CustomDataDiffField> LeftFields { get; }
        public IEnumerable<CustomDataDiffField> RightFields { get; }
        public bool TablesFromBothProjects { get; set; }
        public bool TablesFromBothProjectsEnabled { get; }
        public CustomDataDiffAutofill AutoFill { get; set; }
        public bool SaveToDiffProfile { get; set; }
        public bool CanSaveToDiffProfile { get; }
        public string SaveToDiffProfileTitle { get; }

        public ICommand CmdAutoFill => cmdAutoFill;
        public ICommand CmdMappingTop => cmdMappingTop;
        public ICommand CmdMappingUp => cmdMappingUp;
        public ICommand CmdMappingDown => cmdMappingDown;
        public ICommand CmdMappingBottom => cmdMappingBottom;

        /// <summary>
        /// Results read by the caller after the dialog closes; internal to the assembly.
        /// </summary>
        internal IRecordSet ResultLeftTable { get; }
        internal IRecordSet ResultRightTable { get; }
        internal List<FieldMapItem> ResultFieldMap { get; }
    }
}
