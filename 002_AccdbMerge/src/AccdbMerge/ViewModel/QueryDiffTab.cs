/*
 * Backs a tab that runs SQL queries against a left and a right database, compares their result
 * sets row by row using key fields, and shows one result set at a time. The query texts and key
 * mappings come from a diff profile query through LoadProfileQuery and can be saved back to the
 * current profile. Run executes both sides in parallel on the thread pool and records timings and
 * warnings. Recompare then pairs the result sets by position, compares each pair by its key
 * columns and sums the counts, and ShowResultset builds the side-by-side table for the chosen set.
 * Key fields live in leftKeys and rightKeys, where key 0 applies to every set; ChooseKeyFields
 * edits them and recompares.
 */
namespace AccdbMerge.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Data.Common;
    using System.Linq;
    using System.Threading.Tasks;
    using AccdbMerge.Common;
    using MssqlMerge;
    using MssqlMerge.Data;
    using global::GarmeZo.Data;
    using Profile = global::GarmeZo.Data.DiffProfile;

    public class QueryDiffTab : TabBase, IResultsetPaged, ISplitViewable, IDiffProfileSavable, IDialogWindow
    {
        #region inner classes

        public class OpenArg
        {
            internal Profile.Query ProfileQuery { get; private set; }
            internal bool IsFromProfile { get; private set; }
            internal ItemListDiffType DiffType { get; private set; }
            internal string LeftQuery { get; private set; }
            internal string RightQuery { get; private set; }
            public string TabKey { get; private set; }
        }

        #endregion inner classes

        /// <summary>Set by the view: focus the left or right query editor (F6).</summary>
        internal Action focusLeftAction;
        internal Action focusRightAction;
        /// <summary>
        /// The count of compared result sets, and the 1-based number of the one shown; 0 means
        /// nothing is shown.
        /// </summary>
        private int resultsetCount = 0;
        private int resultsetNo = 0;
        /// <summary>
        /// Holds the left side's runner from the last run.
        /// </summary>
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
        /// <summary>
        /// One source per run, shared by both sides, so a single cancel stops both queries.
        /// </summary>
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
            // Both record sets exist only after ShowResultset has found compared rows for a set
            // number.
            get { return HasLeftRecord && HasRightRecord; }
        }

        public bool HasLeftRecord
        {
            get { return this._leftRecordSet != null; }
        }

        public bool HasRightRecord
        {
            get { return this._rightRecordSet != null; }
        }

        internal class QueryConnection
        {
            /// <summary>
            /// Elapsed time of the side's last run, in milliseconds as the display text labels it.
            /// </summary>
            internal long ElapsedTime { get; set; }
        }

        /// <summary>A side's connection is good once its query has run.</summary>
        internal class QueryConnections
        {
            internal QueryConnection ConnLeft { get; set; }
            internal QueryConnection ConnRight { get; set; }
            /// <summary>
            /// A side counts as connected as soon as a run has recorded its timing, even if its
            /// query failed.
            /// </summary>
            internal bool IsLeftConnectionGood => ConnLeft != null;
            internal bool IsRightConnectionGood => ConnRight != null;
            internal bool IsLeftAccdb { get; set; }
            internal bool IsRightAccdb { get; set; }
            /// <summary>
            /// True whenever the app state has a project on that side, whatever kind it is.
            /// </summary>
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
                if (Set(ref this.resultsetCount, value))
                {
                    // Navigation and key mapping read CanChangeResultset, so it is re-announced
                    // with the count.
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

                // After a run the elapsed time shows, for example "Elapsed: 120 ms". Before any
                // run the text is empty when the side is neither marked as Access nor has a
                // project, and "Not connected yet" otherwise.
                if (Connections.IsLeftConnectionGood)
                {
                    return "Elapsed: " + ((Connections.ConnLeft?.ElapsedTime).ToString()) + " ms";
                }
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
                // Scripting mode hides both query texts, so they are re-announced along with the
                // mode.
                if (this._runActionText != value)
                {
                    this._runActionText = value;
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
                // RightToLeft runs the left text on the right side as well; LeftToRight, Both and
                // any other direction use the right text.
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
                // In Scripting mode the view gets null, but the backing field keeps its text, and
                // Run reads the fields directly.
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
                // An unset selection count reads as 0.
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
                // A null count compares as false.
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
                // Unchanged rows are measured on the left side. Example: LeftTotalCount 100,
                // LeftNewCount 4 and ChangedCount 6 give 90.
                return LeftTotalCount - LeftNewCount - ChangedCount;
            }
        }

        public int TotalPages
        {
            // A page here is one result set; Recompare sets this to the compared result set count.
            get; private set;
        }

        /// <summary>
        /// The Page counts describe only the result set shown and are set by ShowResultset.
        /// </summary>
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
                // No notification is raised here; SelectRow announces only TblDataRow.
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
                    // In split view the left editor spans 3 grid columns instead of 1.
                    OnPropertyChanged(nameof(SplitViewLeftEditColSpan));
                }
            }
        }

        public bool IsSplitViewEnabled
        {
            get
            {
                // Split view can be toggled only while the left query text is empty, and in
                // Scripting mode, where LeftQueryText reads null.
                return String.IsNullOrEmpty(this.LeftQueryText);
            }
        }

        public int SplitViewLeftEditColSpan
        {
            get
            {
                if(this.IsSplitView)
                {
                    return 3;
                } else
                {
                    return 1;
                }
            }
        }

        public bool IsSameProject
        {
            get { return _isSameProject == true; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The shared choice changes what both per-side flags read and whether they can be
                // edited, so all four are re-announced.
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
            // Reads true while the shared choice is on, even if the left-specific field is false.
            get { return IsSameProject || isSameProjectLeft; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Choosing one side's project turns the shared choice off first, so SideProject
                // then sees the side-specific flag.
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

        Profile.Query diffProfileQuery = null;

        internal Profile.Query DiffProfileQuery
        {
            get
            {
                return diffProfileQuery;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                diffProfileQuery = value;
                LoadProfileQuery();
            }
        }

        public bool CanSaveToDiffProfile
        {
            get
            {
                // Saving needs both permission for this tab and a current profile.
                return this._canSaveToDiffProfile && Profile.Current != null;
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
                return DiffProfileQuery != null && !String.IsNullOrEmpty(DiffProfileQuery.Title);
            }
        }

        /// <summary>
        /// Compared rows and key fields per result set (from 1); keys under 0 hold for all
        /// (MappingLevel Query).
        /// </summary>
        private readonly Dictionary<int, List<DataDiffRow>> resultsetRows = new Dictionary<int, List<DataDiffRow>>();
        /// <summary>
        /// Key column names in order; on saving, position i on the left pairs with position i on
        /// the right.
        /// </summary>
        private readonly Dictionary<int, List<string>> leftKeys = new Dictionary<int, List<string>>();
        private readonly Dictionary<int, List<string>> rightKeys = new Dictionary<int, List<string>>();

        public QueryDiffTab()
        {
            DisplayName = "Query diff";
            // A fresh Id and creation time make this a new profile query. It is written to the
            // backing field, so LoadProfileQuery does not run and the texts stay empty.
            diffProfileQuery = new Profile.Query { Id = Guid.NewGuid(), Created = DateTime.Now };
            _canSaveToDiffProfile = true;
            // With one database open, both queries run on it.
            _isSameProject = AppState.Instance.Left == null || AppState.Instance.Right == null;
            buttonStateIgnoreCase = Settings.Instance.DataDiff.StringCaseInsensitive;
            buttonStateIgnoreWhitespace = Settings.Instance.DataDiff.StringWhitespaceInsensitive;
            // Enabled while waiting, so the same command serves as cancel; otherwise it needs left
            // query text and a project for each side. With the shared choice on and only one
            // project open, SideProject returns that project for both sides, so Run can start.
            runCanExecute = () => new CanExecuteWithReason
            {
                CanExecute = IsWaiting || (!String.IsNullOrWhiteSpace(_leftQueryText)
                    && SideProject(true) != null && SideProject(false) != null),
                DenyReason = "Open both databases and write a query.",
            };
            // The one command either cancels the running queries or starts a new run.
            runExecute = () => { if (IsWaiting) cancellationTokenSource?.Cancel(); else Run(); };
            cmdRun = new RelayCommand(p => runExecute(), p => runCanExecute().CanExecute);
            // Navigation stays inside 1 to ResultsetCount and needs both record sets.
            _cmdResultsetFirst = new RelayCommand(p => ShowResultset(1), p => CanChangeResultset && ResultsetNo > 1);
            _cmdResultsetPrev = new RelayCommand(p => ShowResultset(ResultsetNo - 1), p => CanChangeResultset && ResultsetNo > 1);
            _cmdResultsetNext = new RelayCommand(p => ShowResultset(ResultsetNo + 1),
                p => CanChangeResultset && ResultsetNo < ResultsetCount);
            _cmdResultsetLast = new RelayCommand(p => ShowResultset(ResultsetCount),
                p => CanChangeResultset && ResultsetNo < ResultsetCount);
            // Key mapping needs a shown result set and no run in progress.
            _cmdFieldMapping = new RelayCommand(p => ChooseKeyFields(), p => CanChangeResultset && !IsWaiting);
            // Toggling case or whitespace handling recompares the result sets already in memory
            // without running the queries again.
            _cmdTextCompareOptionsIgnoreCase = new RelayCommand(
                p => { ButtonStateIgnoreCase = !ButtonStateIgnoreCase; Recompare(); });
            _cmdTextCompareOptionsIgnoreWhitespace = new RelayCommand(
                p => { ButtonStateIgnoreWhitespace = !ButtonStateIgnoreWhitespace; Recompare(); });
            // The parameter, when it is an int, is the line to select; otherwise the current
            // SelectedLineNo is used again.
            _cmdSelectRow = new RelayCommand(p => SelectRow(p as int? ?? SelectedLineNo));
        }

        /// <summary>Each mapping's key fields hold for its result set, or for every one (0).</summary>
        private void LoadProfileQuery()
        {
            var query = diffProfileQuery;
            if (query == null)
                return;
            // The tab key is tied to the query's Id, so each profile query maps to one key.
            TabKey = "QueryDiff:" + query.Id;
            DisplayName = String.IsNullOrEmpty(query.Title) ? "Query diff" : query.Title;
            // Text1 and Text2 override the shared Text per side; with neither set, both sides use
            // Text and split view is on.
            _leftQueryText = query.Text1 ?? query.Text;
            _rightQueryText = query.Text2 ?? query.Text;
            IsSplitView = query.Text1 == null && query.Text2 == null;
            leftKeys.Clear();
            rightKeys.Clear();
            var mappings = query.TableMappings ?? new List<Profile.TableMapping>();
            // None without mappings; Resultset if any mapping names a set above 0; otherwise
            // Query. Example: mappings for sets 0 and 2 give Resultset.
            MappingLevel = mappings.Count == 0 ? QueryDiffMappingLevel.None
                : mappings.Any(m => m.Resultset > 0) ? QueryDiffMappingLevel.Resultset : QueryDiffMappingLevel.Query;
            foreach (var mapping in mappings)
            {
                // Only key-type columns count; Name1 and Name2 fall back to Name, and a later
                // mapping for the same set number replaces an earlier one.
                var keys = (mapping.ColumnMappings ?? new List<Profile.ColumnMapping>())
                    .Where(c => c.Type == global::GarmeZo.Dal.FieldMapItemType.Key).ToList();
                var no = mapping.Resultset;
                leftKeys[no] = keys.Select(c => c.Name1 ?? c.Name).ToList();
                rightKeys[no] = keys.Select(c => c.Name2 ?? c.Name).ToList();
            }
            // A freshly loaded query has no unsaved key changes.
            _isDirty = false;
        }

        private Project SideProject(bool isLeft)
        {
            var left = AppState.Instance.Left;
            var right = AppState.Instance.Right;
            // With the shared choice, the left project is preferred, then the right one, for both
            // sides.
            if (IsSameProject)
                return left ?? right;
            if (isSameProjectLeft)
                return left;
            if (isSameProjectRight)
                return right;
            // Otherwise each side uses its own project, which is null when that side has none
            // open; CmdRun stays disabled in that case.
            return isLeft ? left : right;
        }

        private string RightSql()
        {
            // In split view, or with no right text, the left text runs on the right side as well;
            // otherwise the profile's direction picks the text.
            if (IsSplitView || String.IsNullOrWhiteSpace(_rightQueryText))
                return _leftQueryText;
            return ActualRightQueryText;
        }

        private async void Run()
        {
            // Waiting is switched on first, so CmdRun acts as cancel for the whole run.
            IsWaiting = true;
            cancellationTokenSource = new CancellationTokenSource();
            // Both projects are non-null here because CmdRun's CanExecute checked them; the infos
            // and texts are captured so the worker threads do not read tab state.
            var leftInfo = SideProject(true).OpenInfo;
            var rightInfo = SideProject(false).OpenInfo;
            var leftSql = _leftQueryText;
            var rightSql = RightSql();
            var leftRunner = new DiffQueryRunner();
            var rightRunner = new DiffQueryRunner();
            LeftResultWarning = null;
            RightResultWarning = null;
            try
            {
                // Each side runs on its own thread-pool task with the shared token, and Time
                // records that runner's elapsed time.
                var leftTask = Task.Run(() => leftRunner.Time(
                    () => leftInfo.StartOperation(leftSql, cancellationTokenSource, null).Data));
                var rightTask = Task.Run(() => rightRunner.Time(
                    () => rightInfo.StartOperation(rightSql, cancellationTokenSource, null).Data));
                // Continuations that ignore the outcome keep WhenAll from throwing, so one side
                // failing does not hide the other side's result; each task's own status is checked
                // below.
                await Task.WhenAll(leftTask.ContinueWith(t => { }), rightTask.ContinueWith(t => { }));
                // Timings are recorded for both sides even when a query failed, so ExecTime shows
                // an elapsed value.
                Connections.ConnLeft = new QueryConnection { ElapsedTime = leftRunner.ElapsedTime };
                Connections.ConnRight = new QueryConnection { ElapsedTime = rightRunner.ElapsedTime };
                // A faulted side shows its innermost exception message; a cancelled side is
                // neither faulted nor completed, so it gets a null result without a warning.
                if (leftTask.IsFaulted)
                    LeftResultWarning = leftTask.Exception.GetBaseException().Message;
                if (rightTask.IsFaulted)
                    RightResultWarning = rightTask.Exception.GetBaseException().Message;
                leftResultSet = leftTask.Status == TaskStatus.RanToCompletion ? leftTask.Result : null;
                rightResultSet = rightTask.Status == TaskStatus.RanToCompletion ? rightTask.Result : null;
                queryRunner = leftRunner;
                // With different result set counts each side shows its own count, for example "3
                // result sets" and "2 result sets", and only the first 2 are compared; the
                // empty-result checks below can replace these texts.
                if (leftResultSet != null && rightResultSet != null && leftResultSet.Tables.Count != rightResultSet.Tables.Count)
                {
                    LeftResultWarning = leftResultSet.Tables.Count + " result sets";
                    RightResultWarning = rightResultSet.Tables.Count + " result sets";
                }
                if (leftResultSet != null && leftResultSet.Tables.Count == 0)
                    LeftResultWarning = "The query gives no result set.";
                if (rightResultSet != null && rightResultSet.Tables.Count == 0)
                    RightResultWarning = "The query gives no result set.";
                // Recompare runs even when a side has no result; it then clears the counts and the
                // shown set.
                Recompare();
                // The profile is saved only after a run whose compare has finished.
                if (SaveToDiffProfile)
                    SaveQueryToDiffProfile();
            }
            catch (Exception exc) when (exc is System.IO.IOException || exc is UnauthorizedAccessException)
            {
                // The diff profile could not be written; the compare stands.
                LeftResultWarning = exc.Message;
            }
            finally
            {
                // Waiting is switched off on every path, and the empty name refreshes every
                // binding, including the elapsed times.
                IsWaiting = false;
                OnPropertyChanged(string.Empty);
            }
        }

        private void Recompare()
        {
            // Earlier rows are dropped first, so set numbers that no longer exist cannot be shown.
            resultsetRows.Clear();
            // Only sets present on both sides are compared, and none when either side has no
            // result. Example: 3 left sets and 2 right sets give 2.
            var count = leftResultSet == null || rightResultSet == null ? 0
                : Math.Min(leftResultSet.Tables.Count, rightResultSet.Tables.Count);
            long leftTotal = 0, rightTotal = 0, leftNew = 0, rightNew = 0, changed = 0;
            // Set numbers start at 1, matching the key dictionaries and ResultsetNo.
            for (var no = 1; no <= count; no++)
            {
                var left = leftResultSet.Tables[no - 1];
                var right = rightResultSet.Tables[no - 1];
                try
                {
                    // Each side's keys come from KeysOf, together with the current case and
                    // whitespace choices.
                    var rows = DiffQueryRunner.CompareResultset(left, right, KeysOf(no, true, left),
                        KeysOf(no, false, right), ButtonStateIgnoreCase, ButtonStateIgnoreWhitespace);
                    resultsetRows[no] = rows;
                    var counts = DataDiffCounts.Of(rows);
                    leftNew += counts.LeftNew;
                    rightNew += counts.RightNew;
                    changed += counts.Changed;
                }
                catch (InvalidOperationException exc)
                {
                    // A set that cannot be compared gets an empty row list so it can still be
                    // shown; its rows are still counted in the totals below.
                    resultsetRows[no] = new List<DataDiffRow>();
                    LeftResultWarning = exc.Message;
                }
                leftTotal += left.Rows.Count;
                rightTotal += right.Rows.Count;
            }
            LeftTotalCount = leftTotal;
            RightTotalCount = rightTotal;
            LeftNewCount = leftNew;
            RightNewCount = rightNew;
            ChangedCount = changed;
            TotalPages = count;
            // TotalPages and ResultsetCount both equal the compared count.
            ResultsetCount = count;
            // The current set is kept when it still exists, otherwise clamped: ResultsetNo 5 with
            // 2 sets shows 2, and ResultsetNo 0 shows 1. With 0 sets this asks for set 1, which is
            // missing, so ShowResultset clears the view.
            ShowResultset(Math.Max(1, Math.Min(ResultsetNo, count)));
        }

        private List<string> KeysOf(int no, bool isLeft, DataTable table)
        {
            var keys = isLeft ? leftKeys : rightKeys;
            // The set's own keys win, then the keys for all sets under 0, then the table's first
            // column; a table with no columns gives an empty list. Example: leftKeys holding only
            // 0 → [Id] gives [Id] for set 2.
            if (keys.TryGetValue(no, out var found) || keys.TryGetValue(0, out found))
                return found;
            return table.Columns.Count == 0 ? new List<string>() : new List<string> { table.Columns[0].ColumnName };
        }

        private void ShowResultset(int no)
        {
            // A missing set clears both record sets and tables and sets ResultsetNo to 0, which
            // disables navigation and key mapping.
            if (!resultsetRows.TryGetValue(no, out var rows))
            {
                _leftRecordSet = null;
                _rightRecordSet = null;
                TblData = null;
                TblDataRow = null;
                ResultsetNo = 0;
                OnPropertyChanged(string.Empty);
                return;
            }
            var left = leftResultSet.Tables[no - 1];
            var right = rightResultSet.Tables[no - 1];
            ResultsetNo = no;
            // The record sets use the same keys the comparison used.
            _leftRecordSet = new DataTableRecordSet(left.TableName, left, KeysOf(no, true, left));
            _rightRecordSet = new DataTableRecordSet(right.TableName, right, KeysOf(no, false, right));
            var counts = DataDiffCounts.Of(rows);
            PageLeftTotalCount = left.Rows.Count;
            PageRightTotalCount = right.Rows.Count;
            // Per-set counts are narrowed to int for the page properties.
            PageLeftNewCount = (int)counts.LeftNew;
            PageRightNewCount = (int)counts.RightNew;
            PageChangedCount = (int)counts.Changed;
            // The side-by-side table is rebuilt, and the row detail is cleared because old line
            // numbers do not apply to a new set.
            TblData = DiffQueryRunner.BuildSideBySide(rows, left, right);
            TblDataRow = null;
            OnPropertyChanged(string.Empty);
        }

        private void SelectRow(int lineNo)
        {
            SelectedLineNo = lineNo;
            // Detail is built only for a line inside the shown set's rows; any other line, or no
            // shown set, clears it.
            if (resultsetRows.TryGetValue(ResultsetNo, out var rows) && lineNo >= 0 && lineNo < rows.Count)
                TblDataRow = DiffQueryRunner.BuildRowDetail(rows[lineNo], leftResultSet.Tables[ResultsetNo - 1],
                    rightResultSet.Tables[ResultsetNo - 1]);
            else
                TblDataRow = null;
            OnPropertyChanged(nameof(TblDataRow));
        }

        private void ChooseKeyFields()
        {
            // The casts need the record sets that ShowResultset created; the command's CanExecute
            // ensures both exist.
            var dialog = new QueryKeyFieldsWindow((ISetCompareKeyInfoRecordSet)_leftRecordSet,
                (ISetCompareKeyInfoRecordSet)_rightRecordSet, ((DataTableRecordSet)_leftRecordSet).KeyColumns)
            {
                _canSaveToDiffProfile = CanSaveToDiffProfile,
                SaveToDiffProfile = SaveToDiffProfile,
            };
            if (!dialog.ShowDialog())
                return;
            var chosen = dialog.SelectedFields.ToList();
            // An empty choice keeps the previous keys and only shows a warning.
            if (chosen.Count == 0)
            {
                LeftResultWarning = "The rows can't be matched without key fields.";
                return;
            }
            // With one result set the keys go under 0 for all sets; with several they apply to the
            // shown set only.
            MappingLevel = ResultsetCount > 1 ? QueryDiffMappingLevel.Resultset : QueryDiffMappingLevel.Query;
            var no = MappingLevel == QueryDiffMappingLevel.Query ? 0 : ResultsetNo;
            // keys for all sets (0) replace every set's own entry, which KeysOf would read first
            if (no == 0)
            {
                leftKeys.Clear();
                rightKeys.Clear();
            }
            // Name1 goes to the left keys and Name2 to the right keys, in the same order so
            // positions stay paired.
            leftKeys[no] = chosen.Select(f => f.Name1).ToList();
            rightKeys[no] = chosen.Select(f => f.Name2).ToList();
            // The keys now differ from the profile until they are saved.
            _isDirty = true;
            Recompare();
            // Saving follows the dialog's checkbox, not the tab's own SaveToDiffProfile.
            if (dialog.SaveToDiffProfile)
                SaveQueryToDiffProfile();
        }

        private void SaveQueryToDiffProfile()
        {
            var profile = Profile.Current;
            // Without a current profile nothing is saved and the tab stays dirty.
            if (profile == null)
                return;
            var query = DiffProfileQuery;
            profile.Queries = profile.Queries ?? new List<Profile.Query>();
            // A missing title is numbered by the next position: a profile holding 2 queries gives
            // "Query 3".
            if (String.IsNullOrEmpty(query.Title))
                query.Title = "Query " + (profile.Queries.Count + 1);
            // Split view stores the single shared Text; otherwise Text1 and Text2 are stored, with
            // the right text resolved by RightSql.
            query.Text = IsSplitView ? _leftQueryText : null;
            query.Text1 = IsSplitView ? null : _leftQueryText;
            query.Text2 = IsSplitView ? null : RightSql();
            // One mapping per key set number, in ascending order, with new Ids on each save. Each
            // left key pairs with the right key at the same index, or with its own name when the
            // right list is shorter: left [Id, Code] with right [Id] maps Code to Code.
            query.TableMappings = leftKeys.Keys.OrderBy(k => k).Select(no => new Profile.TableMapping
            {
                Id = Guid.NewGuid(),
                Created = DateTime.Now,
                Resultset = no,
                ColumnMappings = leftKeys[no].Select((name, i) => new Profile.ColumnMapping
                {
                    Type = global::GarmeZo.Dal.FieldMapItemType.Key,
                    Name1 = name,
                    Name2 = i < rightKeys[no].Count ? rightKeys[no][i] : name,
                }).ToList(),
            }).ToList();
            // The same query object is added only once, so later saves update it in place.
            if (!profile.Queries.Contains(query))
                profile.Queries.Add(query);
            profile.Save();
            _isDirty = false;
            // The tab takes the saved title as its name.
            DisplayName = query.Title;
            OnPropertyChanged(nameof(DiffProfileTitle));
            OnPropertyChanged(nameof(HasDiffProfileTitle));
        }
    }
}
