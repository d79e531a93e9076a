/*
 * Declares the state of a paged data diff between two record sets. That state covers the record
 * sets and custom mapping name, the selected keys and counts of each side, and the counts over the
 * whole diff and over the current page. It also covers paging, warnings, text-compare toggles,
 * progress, and commands for paging, row selection, field mapping and comparing definitions.
 * Several counts are derived: new plus changed per side, and unchanged from the left side's
 * figures. PageNo counts from 0, while the label shows PageNumber from 1. The nested OpenArg
 * carries the record sets, field map and table names a tab is opened with.
 */
using GarmeZo.Data;
using GarmeZo.ViewModel.Progress;
using MssqlMerge.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media;

namespace AccdbMerge.ViewModel
{
    public partial class TableDiffTab : TabBase, IDialogWindow, IPagedView, IDiffTable, IResultsetPaged, IDiffProfileSavable, IClosable, IFieldMappable, ISelectableRows
    {
        ItemListDiffType itemDiffType;
        IRecordSet leftRecordSet;
        IRecordSet rightRecordSet;
        string customMappingName;
        /// <summary>
        /// Both dictionaries are keyed by side: true is the left side and false is the right, as
        /// LeftSelectedCount and RightSelectedCount read them.
        /// </summary>
        Dictionary<bool, HashSet<string>> selectedKeys;
        Dictionary<bool, int> selectedCounts;
        DiffCache diffCache;
        bool isWaitingForPage;
        bool isWaitingForTotal;
        CancellationTokenSource cancellation;
        static readonly DataTable emptyRowTable;
        static readonly List<DiffItem> emptyRowItems;
        Action onPageLoaded;
        DataTable tblData;
        DataTable tblDataRow;
        long leftTotalCount;
        long rightTotalCount;
        long leftNewCount;
        long rightNewCount;
        long changedCount;
        int totalPages;
        int pageLeftTotalCount;
        int pageRightTotalCount;
        int pageLeftNewCount;
        int pageRightNewCount;
        int pageChangedCount;
        List<DiffItem> diffItems;
        bool buttonStateIgnoreCase;
        bool buttonStateIgnoreWhitespace;
        int selectedLineNo;
        string resultWarning;
        ImageBrush scrollBackgroundLeft;
        ImageBrush scrollBackgroundRight;
        RelayCommand cmdPageNext;
        RelayCommand cmdPagePrev;
        bool canPageNext;
        bool canPagePrev;
        RelayCommand cmdPageFirst;
        RelayCommand cmdPageLast;
        BatchTableType? batchTableType;
        string batchTableName;
        Progress progressCenter;
        Func<CanExecuteWithReason> canCompareDefinition;
        Action compareDefinitionAction;
        RelayCommand cmdSelectRow;
        RelayCommand cmdFieldMapping;
        RelayCommand cmdCompareDefinition;
        RelayCommand cmdCompareTextDefinition;
        RelayCommand cmdTextCompareOptionsIgnoreCase;
        RelayCommand cmdTextCompareOptionsIgnoreWhitespace;
        Action<DataTable, DataTable, int> onDataLoaded;
        Action<int, Action, object> onPageRequested;
        Action onTotalLoaded;
        Action onCanceled;
        Action<double> onProgress;
        /// <summary>
        /// Counted from 0, as PageNumber adds 1 for display.
        /// </summary>
        int pageNo;
        int pageSize;
        /// <summary>
        /// Row restriction and selected key text of each side, and the table name, as the opener
        /// gives them.
        /// </summary>
        internal ConnectionInfo _connLeft;
        internal ConnectionInfo _connRight;
        internal string _selectedLeft;
        internal string _selectedRight;
        internal string _tableName;

        /// <summary>
        /// File names proposed when each side's rows are exported.
        /// </summary>
        internal string FileToExportLeft { get; set; }
        internal string FileToExportRight { get; set; }

        public override string IconPath { get; }
        public bool IsWaitingForPage { get; protected set; }
        public bool IsWaitingForTotal { get; protected set; }
        public DataTable TblData { get; set; }
        public DataTable TblDataRow { get; set; }
        public int LeftSelectedCount => selectedCounts[true];
        public int RightSelectedCount => selectedCounts[false];
        public bool HasLeftSelected => selectedCounts[true] > 0;
        public bool HasRightSelected => selectedCounts[false] > 0;
        public long LeftTotalCount { get; private set; }
        public long RightTotalCount { get; private set; }
        public long LeftNewCount { get; private set; }
        public long RightNewCount { get; private set; }
        public long ChangedCount { get; private set; }
        /// <summary>
        /// Example: 3 left-only rows and 5 changed rows give 8.
        /// </summary>
        public long LeftNewPlusChangedCount => LeftNewCount + ChangedCount;
        public long RightNewPlusChangedCount => RightNewCount + ChangedCount;
        /// <summary>
        /// Uses the left side's figures: 100 left rows, 3 left-only and 5 changed give 92
        /// unchanged. Rows present on both sides count the same on either side, so the left total
        /// suffices.
        /// </summary>
        public long UnchangedCount => LeftTotalCount - LeftNewCount - ChangedCount;
        public int TotalPages { get; private set; }
        public int PageLeftTotalCount { get; private set; }
        public int PageRightTotalCount { get; private set; }
        public int PageLeftNewCount { get; private set; }
        public int PageRightNewCount { get; private set; }
        public int PageChangedCount { get; private set; }
        public int PageLeftNewPlusChangedCount { get; }
        public int PageRightNewPlusChangedCount { get; }
        public int PageUnchangedCount { get; }
        /// <summary>
        /// The paging controls apply only with two or more pages; 0 or 1 page gives false.
        /// </summary>
        public bool CanPage => TotalPages > 1;
        public int SelectedLineNo { get; set; }
        public string ResultWarning { get; set; }
        /// <summary>
        /// True as soon as ResultWarning holds any text.
        /// </summary>
        public bool HasResultWarningPro => !string.IsNullOrEmpty(ResultWarning);
        public bool HasResultWarningFree { get; }
        public string LeftWarning { get; private set; }
        public string RightWarning { get; private set; }
        /// <summary>
        /// True when either side has a warning.
        /// </summary>
        public bool HasWarning => !string.IsNullOrEmpty(LeftWarning) || !string.IsNullOrEmpty(RightWarning);

        public ImageBrush ScrollBackgroundLeft { get; set; }
        public ImageBrush ScrollBackgroundRight { get; set; }

        public ICommand CmdCompareDefinition => cmdCompareDefinition;
        public string CmdCompareDefinitionImage { get; }

        public bool HasCompareTextDefinition { get; }
        public ICommand CmdCompareTextDefinition => cmdCompareTextDefinition;
        public string CmdCompareTextDefinitionImage { get; }

        public bool ButtonStateIgnoreCase { get; protected set; }
        public bool ButtonStateIgnoreWhitespace { get; protected set; }
        public ICommand CmdTextCompareOptionsIgnoreCase => cmdTextCompareOptionsIgnoreCase;
        public ICommand CmdTextCompareOptionsIgnoreWhitespace => cmdTextCompareOptionsIgnoreWhitespace;

        public string LeftMergeColumnsCaption { get; }
        public string RightMergeColumnsCaption { get; }

        public Progress ProgressCenter { get; set; }

        public ICommand CmdPageNext => cmdPageNext;
        public ICommand CmdPagePrev => cmdPagePrev;
        public ICommand CmdPageFirst => cmdPageFirst;
        public ICommand CmdPageLast => cmdPageLast;
        public ICommand CmdSelectRow => cmdSelectRow;
        public ICommand CmdFieldMapping => cmdFieldMapping;

        public int PageNo { get; set; }
        /// <summary>The page as the label shows it, counted from 1.</summary>
        public int PageNumber => PageNo + 1;
        public int PageSize { get; set; }

        /// <summary>
        /// Carries what a table diff tab is opened with: the two record sets, the field map, the
        /// table names of both sides and the custom mapping name. Only DiffKind can be changed
        /// after construction from within the assembly, and TabKey is read-only.
        /// </summary>
        public class OpenArg
        {
            ItemListDiffType diffKind;
            IRecordSet leftRecordSet;
            IRecordSet rightRecordSet;
            List<FieldMapItem> resultFieldMap;
            string leftTableName;
            string rightTableName;
            string customMappingName;

            internal ItemListDiffType DiffKind { get; set; }
            internal IRecordSet LeftRecordSet { get; private set; }
            internal IRecordSet RightRecordSet { get; private set; }
            internal List<FieldMapItem> ResultFieldMap { get; private set; }
            internal string LeftTableName { get; private set; }
            internal string RightTableName { get; private set; }

            public string TabKey { get; }
        }
    }
}
