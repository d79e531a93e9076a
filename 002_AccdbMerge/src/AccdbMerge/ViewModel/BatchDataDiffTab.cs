using GarmeZo.Common.SettingOptions;
using GarmeZo.Dal;
using static GarmeZo.Data.DiffProfile;
using MssqlMerge.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;

namespace AccdbMerge.ViewModel
{
    public partial class BatchDataDiffTab : TabBase, ISplitViewable, IQuickFilterConsumer, IDialogWindow
    {
        /// <summary>
        /// Type name spelled as declared elsewhere; keep it as it stands.
        /// </summary>
        BatchDataDiffLevef diffLevel;
        DataSlice dataSlice;
        bool reportRun;
        bool reportUnchanged;
        bool withPartitionStats;
        ObservableCollection<BatchDataDiffTable> tables;
        RunActionType runActionText;
        bool isRunning;
        /// <summary>
        /// Token source for stopping a running batch compare.
        /// </summary>
        CancellationTokenSource cancellation;
        /// <summary>
        /// Holds the tables as a List, while Tables is the bound ObservableCollection.
        /// </summary>
        List<BatchDataDiffTable> allTables;
        bool showTables;
        bool showQueries;
        bool showMViews;
        bool showCustomMappings;
        bool showCustomQueries;
        List<DiffItem> diffItems;
        bool hasSort;
        int selectedLineNo;
        ItemListDiffType itemDiffType;
        string sortColumn;
        ListSortDirection sortDirection;
        RelayCommand cmdCreateDataSlice;
        RelayCommand cmdRun;
        QuickFilter quickFilter;
        System.Windows.Media.ImageBrush scrollBackground;

        public override string IconPath { get; }
        public BatchDataDiffLevef DiffLevel { get; set; }
        internal DataSlice DataSlice { get; private set; }
        public bool ReportRun { get; set; }
        public bool ReportUnchanged { get; set; }
        public bool IsReportRunEnabled { get; }
        public bool IsReportUnchangedEnabled { get; }
        public bool WithPartitionStats { get; set; }
        public bool HasWithPartitionStats { get; }
        public ObservableCollection<BatchDataDiffTable> Tables { get; set; }
        /// <summary>
        /// Private property with the same type as RunActionText; both exist side by side.
        /// </summary>
        RunActionType _runActionText { get; set; }
        public RunActionType RunActionText { get; set; }
        public bool ShowTables { get; set; }
        public bool ShowQueries { get; set; }
        public bool ShowMViews { get; set; }
        public bool ShowCustomMappings { get; set; }
        public bool ShowCustomQueries { get; set; }
        public int SelectedLineNo { get; set; }

        public ICommand CmdRun { get; }

        public bool HasCreateDataSlice { get; }

        public ICommand CmdCreateDataSlice => cmdCreateDataSlice;

        public System.Windows.Media.ImageBrush ScrollBackground { get; set; }

        /// <summary>
        /// Arguments for opening a batch tab; DataSlice2 exposes the dataSlice field.
        /// </summary>
        public class OpenArg
        {
            ProjectItemType itemType;
            DataSlice dataSlice;

            internal ProjectItemType ItemType { get; private set; }
            internal DataSlice DataSlice2 { get; private set; }

            public string TabKey { get; }
        }

        private partial class DataTypeComparer : IEqualityComparer<KeyValuePair<string, DataType>>
        {
            /// <summary>
            /// Single shared comparer instance for pairs of name and DataType.
            /// </summary>
            internal static DataTypeComparer Instance;

            /// <summary>
            /// Equal when the names match, ignoring case, and the data types are equal.
            /// </summary>
            public bool Equals(KeyValuePair<string, DataType> x, KeyValuePair<string, DataType> y)
            {
                return string.Equals(x.Key, y.Key, System.StringComparison.OrdinalIgnoreCase)
                    && EqualityComparer<DataType>.Default.Equals(x.Value, y.Value);
            }

            public int GetHashCode(KeyValuePair<string, DataType> obj)
            {
                return System.StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Key ?? string.Empty);
            }
        }
    }
}
