namespace AccdbMerge.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Input;
    using System.Windows.Media;
    using MssqlMerge;
    using MssqlMerge.Data;
    using global::GarmeZo.Data;

    /// <summary>
    /// Tab that runs a query on each side and compares the result sets, paged one result set at a
    /// time, with per-page and total counts.
    /// </summary>
    public class QueryDiffTab : TabBase, IResultsetPaged, ISplitViewable, IDiffProfileSavable, IDialogWindow
    {
        #region inner classes

        public class OpenArg
        {
            internal global::GarmeZo.Data.DiffProfile.Query ProfileQuery { get; private set; }
            internal bool IsFromProfile { get; private set; }
            internal ItemListDiffType DiffType { get; private set; }
            internal string LeftQuery { get; private set; }
            internal string RightQuery { get; private set; }
            public string TabKey { get; private set; }
        }

        #endregion inner classes

        private int resultsetCount = 0;
        private int resultsetNo = 0;
        private DiffQueryRunner queryRunner;
        private DataSet leftResultSet;
        private DataSet rightResultSet;
        private int? leftSelectedCount;
        private int? rightSelectedCount;
        private RelayCommand _cmdResultsetNext;
        private RelayCommand _cmdResultsetPrev;
        private RelayCommand _cmdResultsetFirst;
        private RelayCommand _cmdResultsetLast;
        private RelayCommand _cmdFieldMapping;
        private CancellationTokenSource cancellationTokenSource;
        private bool _isDirty;
        private string _leftQueryText;
        private string _rightQueryText;
        private ItemListDiffType _diffType;
        private IRecordSet _leftRecordSet;
        private IRecordSet _rightRecordSet;
        private Dictionary<bool, int> colResultRowCounts;
        private DiffCache diffCache;
        private QueryDiffMappingLevel _mappingLevel;
        private List<DiffItem> _setItems;
        private bool saveToDiffProfile = false;
        private bool _canSaveToDiffProfile = false;
        private bool isSplitView;
        private bool _isSameProject;
        private bool isSameProjectLeft;
        private bool isSameProjectRight;
        private string leftResultWarning;
        private string rightResultWarning;
        private ImageBrush scrollBackgroundLeft;
        private ImageBrush scrollBackgroundRight;
        
        public bool CanChangeResultset
        {
            // Switching between result sets needs records on both sides.
            get { return HasLeftRecord && HasRightRecord; }
        }

        /// <summary>
        /// A side has records once its query result is loaded.
        /// </summary>
        public bool HasLeftRecord
        {
            get { return this._leftRecordSet != null; }
        }

        public bool HasRightRecord
        {
            get { return this._rightRecordSet != null; }
        }

        /// <summary>
        /// The connection each side's query runs on, and how long its last run took.
        /// </summary>
        internal class QueryConnection
        {
            internal long ElapsedTime { get; set; }
        }

        /// <summary>
        /// Connection state of both sides: a side's connection is good once its query has run.
        /// </summary>
        internal class QueryConnections
        {
            internal QueryConnection ConnLeft { get; set; }
            internal QueryConnection ConnRight { get; set; }
            internal bool IsLeftConnectionGood => ConnLeft != null;
            internal bool IsRightConnectionGood => ConnRight != null;
            internal bool IsLeftAccdb { get; set; }
            internal bool IsRightAccdb { get; set; }
            internal bool IsLeftMssqlServer => AppState.Instance?.Left != null;
            internal bool IsRightMssqlServer => AppState.Instance?.Right != null;
        }

        internal QueryConnections Connections { get; } = new QueryConnections();

        public int ResultsetCount
        {
            get
            {
                return this.resultsetCount;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // CanChangeResultset is raised here as well, so the result set navigation is
                // re-checked whenever the count changes.
                if (Set(ref this.resultsetCount, value))
                {
                    OnPropertyChanged(nameof(CanChangeResultset));
                }
            }
        }

        public int ResultsetNo
        {
            get
            {
                return this.resultsetNo;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Set(ref this.resultsetNo, value);
            }
        }

        public string ExecTimeLeft
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {

                if (Connections.IsLeftConnectionGood)
                {
                    // If ConnLeft is null, the null-conditional gives a null time, which prints as
                    // an empty string: "Elapsed:  ms".
                    return "Elapsed: " + ((Connections.ConnLeft?.ElapsedTime).ToString()) + " ms";
                }
                // Empty when the left side is neither an accdb nor a SQL Server source; "Not
                // connected yet" only for a known source type.
                if (!Connections.IsLeftAccdb && !Connections.IsLeftMssqlServer)
                {
                    return string.Empty;
                }
                return $"Not connected yet";
            }
        }

        public string ExecTimeRight
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (Connections.IsRightConnectionGood)
                {
                    return "Elapsed: " + ((Connections.ConnRight?.ElapsedTime).ToString()) + " ms";
                }
                if (!Connections.IsRightAccdb && !Connections.IsRightMssqlServer)
                {
                    return string.Empty;
                }
                return $"Not connected yet";
            }
        }

        public ICommand CmdResultsetNext  => this._cmdResultsetNext;
        public ICommand CmdResultsetPrev => this._cmdResultsetPrev;
        public ICommand CmdResultsetFirst => this._cmdResultsetFirst;
        public ICommand CmdResultsetLast => this._cmdResultsetLast;
        public ICommand CmdFieldMapping => this._cmdFieldMapping;

        public override string IconPath 
        {
            get
            {
                return "IconComparedataNew.png";
            }
        }

        private RunActionType _runActionText { get; set; }

        public RunActionType RunActionText
        {
            get
            {
                return this._runActionText;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (this._runActionText != value)
                {
                    this._runActionText = value;
                    // The query text getters depend on the run action, so changing it also
                    // notifies both texts.
                    this.OnPropertyChanged(nameof(RunActionText));
                    this.OnPropertyChanged(nameof(LeftQueryText));
                    this.OnPropertyChanged(nameof(RightQueryText));
                }
            }
        }

        private string ActualRightQueryText
        {
            get
            {
                // For RightToLeft the left text runs against the right side; Both and unknown
                // values use the right text. DiffProfileQuery must be set before this is read.
                switch (DiffProfileQuery.QueryDirection)
                {
                    case QueryDirection.LeftToRight:
                           return _rightQueryText;                        
                    case QueryDirection.RightToLeft:
                        return _leftQueryText;                        
                    case QueryDirection.Both:
                    default:
                        return _rightQueryText;
                }
            }
        }

        public string LeftQueryText
        {
            get
            {
                // While scripting, both query texts read as null for the view; the stored text is
                // kept and returns once the mode changes.
                if (this.RunActionText == RunActionType.Scripting)
                {
                    return null;
                }
                return this._leftQueryText;
            }
            set
            {
                _leftQueryText = value;
            }
        }

        public string RightQueryText
        {
            get
            {
                if (this.RunActionText == RunActionType.Scripting)
                {
                    return null;
                }
                return this._rightQueryText;
            }
            set
            {
                _rightQueryText = value;
            }
        }

        public QueryDiffMappingLevel MappingLevel 
        {
            get
            {
                return _mappingLevel;
            }
            set
            {
                _mappingLevel = value;
            }
        }

        public DataTable TblData { get; set; }
        public DataTable TblDataRow { get; set; }

        public int LeftSelectedCount
        {
            get
            {
                return leftSelectedCount ?? 0;
            }
        }

        public int RightSelectedCount
        {
            get
            {
                return rightSelectedCount ?? 0;
            }
        }

        public bool HasLeftSelected
        {
            get
            {
                // False when the count is null, while LeftSelectedCount reports it as 0.
                return leftSelectedCount > 0;
            }
        }

        public bool HasRightSelected
        {
            get
            {
                return rightSelectedCount > 0;
            }
        }

        public long LeftTotalCount 
        {
            get ; private set;
        }

        public long RightTotalCount
        {
            get; private set;
        }

        public long LeftNewCount
        {
            get; private set;
        }

        public long RightNewCount
        {
            get; private set;
        }

        public long ChangedCount
        {
            get; private set;
        }

        public long LeftNewPlusChangedCount 
        {
            get
            {
                return LeftNewCount + ChangedCount;
            }
        }

        public long RightNewPlusChangedCount
        {
            get
            {
                return RightNewCount + ChangedCount;
            }
        }

        public long UnchangedCount 
        {
            get
            {
                // Unchanged is taken from the left side: e.g. left total 100, left new 10 and
                // changed 5 give 85.
                return LeftTotalCount - LeftNewCount - ChangedCount;
            }
        }

        public int TotalPages
        {
            get; private set;
        }

        public int PageLeftTotalCount
        {
            get; private set;
        }

        public int PageRightTotalCount
        {
            get; private set;
        }

        public int PageLeftNewCount
        {
            get; private set;
        }

        public int PageRightNewCount
        {
            get; private set;
        }

        public int PageChangedCount
        {
            get; private set;
        }

        public int PageLeftNewPlusChangedCount
        {
            get
            {
                // Per-page version of the totals: e.g. 4 new on the left page plus 6 changed gives
                // 10.
                return PageLeftNewCount + PageChangedCount;
            }
        }

        public int PageRightNewPlusChangedCount
        {
            get
            {
                return PageRightNewCount + PageChangedCount;
            }
        }

        private int _selectedLineNo;

        public int SelectedLineNo
        {
            get
            {
                return _selectedLineNo;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _selectedLineNo = value;
            }
        }

        public bool IsSplitView
        {
            get
            {
                return isSplitView;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (Set(ref isSplitView, value))
                {
                    OnPropertyChanged(nameof(SplitViewLeftEditColSpan));
                }
            }
        }

        public bool IsSplitViewEnabled
        {
            get
            {
                // Split view is allowed only while there is no left query text; in scripting mode
                // the text reads as null, so it is allowed then too.
                return String.IsNullOrEmpty(this.LeftQueryText);
            }
        }

        public int SplitViewLeftEditColSpan
        {
            get
            {
                if(this.IsSplitView)
                {
                    // In split view the left editor spans three grid columns instead of one.
                    return 3;
                } else
                {
                    return 1;
                }
            }
        }

        public bool IsSameProject
        {
            // The backing field is a plain bool, so the comparison with true changes nothing.
            get { return _isSameProject == true; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The per-side flags read through IsSameProject, so their values and enabled
                // states are re-raised when it changes.
                if (Set(ref _isSameProject, value))
                {
                    OnPropertyChanged(nameof(IsSameProjectLeft));
                    OnPropertyChanged(nameof(IsSameProjectRight));

                    OnPropertyChanged(nameof(IsSameProjectLeftEnabled));
                    OnPropertyChanged(nameof(IsSameProjectRightEnabled));
                }
            }
        }

        public bool IsSameProjectEnabled
        {
            get { return String.IsNullOrEmpty(this.LeftQueryText); }
        }

        public bool IsSameProjectLeft
        {
            // When the shared flag is on, both sides report true whatever their own fields hold.
            get { return IsSameProject || isSameProjectLeft; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Choosing one side explicitly turns off the shared flag first, so the per-side
                // field then decides the value.
                if (value)
                {
                    IsSameProject = false;
                }
                Set(ref isSameProjectLeft, value);
            }
        }

        public bool IsSameProjectRight
        {
            get { return IsSameProject || isSameProjectRight; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value)
                {
                    IsSameProject = false;
                }
                Set(ref isSameProjectRight, value);
            }
        }

        public bool IsSameProjectLeftEnabled
        {
            get { return !IsSameProject; }
        }

        public bool IsSameProjectRightEnabled
        {
            get { return !IsSameProject; }
        }

        public string LeftResultWarning 
        {
            get { return leftResultWarning; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (Set(ref leftResultWarning, value))
                {
                    OnPropertyChanged(nameof(HasLeftResultWarning));
                }
            }
        }

        public bool HasLeftResultWarning
        {
            get { return !String.IsNullOrEmpty(leftResultWarning); }
        }

        public string RightResultWarning
        {
            get { return rightResultWarning; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (Set(ref rightResultWarning, value))
                {
                    OnPropertyChanged(nameof(HasRightResultWarning));
                }
            }
        }

        public bool HasRightResultWarning
        {
            get { return !String.IsNullOrEmpty(rightResultWarning); }
        }

        public ImageBrush ScrollBackgroundLeft 
        {
            get
            {
                return this.scrollBackgroundLeft;
            }
            set
            {
                this.scrollBackgroundLeft = value;
            }
        }

        public ImageBrush ScrollBackgroundRight
        {
            get
            {
                return this.scrollBackgroundRight;
            }
            set
            {
                this.scrollBackgroundRight = value;
            }
        }

        private bool buttonStateIgnoreCase;
        private bool buttonStateIgnoreWhitespace;
        private RelayCommand _cmdTextCompareOptionsIgnoreCase;
        private RelayCommand _cmdTextCompareOptionsIgnoreWhitespace;
        private Func<CanExecuteWithReason> runCanExecute;
        private Action runExecute;
        private RelayCommand _cmdSelectRow;
        private RelayCommand cmdRun = null;

        public bool ButtonStateIgnoreCase
        {
            get
            {
                return this.buttonStateIgnoreCase;
            }
            protected set
            {
                this.buttonStateIgnoreCase = value;
            }
        }

        public bool ButtonStateIgnoreWhitespace
        {
            get
            {
                return this.buttonStateIgnoreWhitespace;
            }
            protected set
            {
                this.buttonStateIgnoreWhitespace = value;
            }
        }

        public ICommand CmdTextCompareOptionsIgnoreCase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._cmdTextCompareOptionsIgnoreCase;
            }
        }

        public ICommand CmdTextCompareOptionsIgnoreWhitespace
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._cmdTextCompareOptionsIgnoreWhitespace;
            }
        }        

        public ICommand CmdSelectRow => this._cmdSelectRow;

        public ICommand CmdRun
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return cmdRun;
            }
        }

        global::GarmeZo.Data.DiffProfile.Query diffProfileQuery = null;

        internal global::GarmeZo.Data.DiffProfile.Query DiffProfileQuery
        {
            get
            {
                return diffProfileQuery;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                diffProfileQuery = value;
            }
        }

        public bool CanSaveToDiffProfile
        {
            get
            {
                return this._canSaveToDiffProfile;
            }
        }

        public bool SaveToDiffProfile 
        {
            get 
            {
                return this.saveToDiffProfile;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.Set(ref this.saveToDiffProfile, value);                
            }
        }

        public string DiffProfileTitle
        {
            get
            {
                if (DiffProfileQuery != null)
                {
                    return DiffProfileQuery.Title;
                }
                return null;
            }
        }

        public bool HasDiffProfileTitle
        {
            get
            {
                // True only when a profile query is set and it has a non-empty title.
                return DiffProfileQuery != null && !String.IsNullOrEmpty(DiffProfileQuery.Title);
            }
        }
    }
}
