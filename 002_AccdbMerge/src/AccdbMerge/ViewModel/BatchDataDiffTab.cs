using GarmeZo.Common.SettingOptions;
using GarmeZo.Dal;
using static GarmeZo.Data.DiffProfile;
using MssqlMerge.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using System;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using AccdbMerge.Common;
using AppState = global::GarmeZo.Data.AppState;

namespace AccdbMerge.ViewModel
{
    public partial class BatchDataDiffTab : TabBase, IQuickFilterConsumer, IDialogWindow
    {
        /// <summary>
        /// Rows compares the tables row by row; Totals compares only their row counts.
        /// </summary>
        BatchDataDiffLevel diffLevel;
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

        public override string IconPath { get => AccdbMerge.Resources.IconPaths.Instance.BatchDataDiffTab; }
        public BatchDataDiffLevel DiffLevel { get => diffLevel;
            set { if (Set(ref diffLevel, value)) OnPropertyChanged(nameof(HasWithPartitionStats)); } }
        internal DataSlice DataSlice { get => dataSlice; private set => dataSlice = value; }
        /// <summary>
        /// ReportRun writes a line per compared table to the log after the run; ReportUnchanged
        /// lists the tables without differences too.
        /// </summary>
        public bool ReportRun { get => reportRun; set => Set(ref reportRun, value); }
        public bool ReportUnchanged { get => reportUnchanged; set { if (Set(ref reportUnchanged, value)) ApplyFilter(); } }
        public bool IsReportRunEnabled { get => !isRunning; }
        public bool IsReportUnchangedEnabled { get => !isRunning; }
        /// <summary>
        /// With totals only, the totals may come from the partition statistics of the catalog
        /// instead of counting the rows.
        /// </summary>
        public bool WithPartitionStats { get => withPartitionStats; set => Set(ref withPartitionStats, value); }
        public bool HasWithPartitionStats { get => DiffLevel == BatchDataDiffLevel.Totals; }
        public ObservableCollection<BatchDataDiffTable> Tables { get => tables; set => Set(ref tables, value); }
        /// <summary>
        /// Private property with the same type as RunActionText; both exist side by side.
        /// </summary>
        RunActionType _runActionText { get => runActionText; set => runActionText = value; }
        public RunActionType RunActionText { get => _runActionText; set { _runActionText = value; OnPropertyChanged(); } }
        public bool ShowTables { get => showTables; set { if (Set(ref showTables, value)) ApplyFilter(); } }
        public bool ShowQueries { get => showQueries; set { if (Set(ref showQueries, value)) ApplyFilter(); } }
        public bool ShowMViews { get => showMViews; set { if (Set(ref showMViews, value)) ApplyFilter(); } }
        public bool ShowCustomMappings { get => showCustomMappings;
            set { if (Set(ref showCustomMappings, value)) ApplyFilter(); } }
        public bool ShowCustomQueries { get => showCustomQueries; set { if (Set(ref showCustomQueries, value)) ApplyFilter(); } }
        public int SelectedLineNo { get => selectedLineNo; set => Set(ref selectedLineNo, value); }

        public ICommand CmdRun { get => cmdRun; }

        /// <summary>
        /// A data slice is kept in the open diff profile, so one must be open.
        /// </summary>
        public bool HasCreateDataSlice { get => global::GarmeZo.Data.DiffProfile.Current != null; }

        public ICommand CmdCreateDataSlice => cmdCreateDataSlice;

        public System.Windows.Media.ImageBrush ScrollBackground { get; set; }

        public QuickFilter QuickFilter => quickFilter;

        /// <summary>
        /// Running or stopping a run.
        /// </summary>
        public bool IsRunning
        {
            get => isRunning;
            private set
            {
                if (Set(ref isRunning, value))
                {
                    OnPropertyChanged(nameof(IsReportRunEnabled));
                    OnPropertyChanged(nameof(IsReportUnchangedEnabled));
                }
            }
        }

        /// <summary>
        /// The batch tab of the loaded pair, or of the tables a data slice names.
        /// </summary>
        public BatchDataDiffTab(OpenArg arg)
        {
            TabKey = arg.TabKey;
            DataSlice = arg.DataSlice;
            DisplayName = DataSlice == null ? "Batch data diff" : "Batch data diff: " + DataSlice.Name;
            showTables = true;
            showQueries = true;
            showMViews = true;
            showCustomMappings = true;
            showCustomQueries = true;
            tables = new ObservableCollection<BatchDataDiffTable>();
            allTables = new List<BatchDataDiffTable>();
            quickFilter = new QuickFilter(this, ApplyFilter, null);
            cmdRun = new RelayCommand(p => { if (IsRunning) cancellation?.Cancel(); else Run(); },
                p => AppState.Instance.Left != null && AppState.Instance.Right != null);
            cmdCreateDataSlice = new RelayCommand(p => CreateDataSlice(),
                p => HasCreateDataSlice && allTables.Any(t => t.Checked));
            LoadTables();
        }

        /// <summary>
        /// The rows before a run: every table pair, then every view pair, of both projects (those
        /// of the data slice only), then the custom mappings and queries the diff profile shows in
        /// a batch.
        /// </summary>
        void LoadTables()
        {
            var sliceNames = DataSlice?.Items?.Where(i => i.CustomItemId == Guid.Empty).Select(i => i.DisplayName).ToList();
            allTables = BatchTableComparison.PairTables(AppState.Instance.Left?.Tables,
                AppState.Instance.Right?.Tables, sliceNames)
                .Concat(BatchTableComparison.PairTables(AppState.Instance.Left?.Queries,
                    AppState.Instance.Right?.Queries, sliceNames))
                .Select(c => new BatchDataDiffTable(c)).ToList();
            var profile = global::GarmeZo.Data.DiffProfile.Current;
            var sliceIds = DataSlice?.Items?.Select(i => i.CustomItemId).ToList();
            foreach (var mapping in profile?.TableMappings ?? new List<TableMapping>())
            {
                if (sliceIds == null ? mapping.ShowInBatchDD : sliceIds.Contains(mapping.Id))
                    allTables.Add(new BatchDataDiffTable(mapping));
            }
            foreach (var query in profile?.Queries ?? new List<Query>())
            {
                if (sliceIds == null ? query.ShowInBatchDD : sliceIds.Contains(query.Id))
                    allTables.Add(new BatchDataDiffTable(query));
            }
            ApplyFilter();
        }

        /// <summary>
        /// Opened again, the rows are read anew, with the mappings and queries the profile shows in a batch since.
        /// </summary>
        internal override void Reopen(TabBase tab)
        {
            if (!IsRunning)
                LoadTables();
        }

        /// <summary>
        /// Shows the rows of the checked kinds (tables, views, indexed views, custom mappings,
        /// custom queries) whose name holds the quick filter text; rows without differences only
        /// with ReportUnchanged (or before they are compared).
        /// </summary>
        void ApplyFilter()
        {
            var text = quickFilter?.FilterText;
            Tables = new ObservableCollection<BatchDataDiffTable>(allTables.Where(t =>
                (t.DiffProfileMapping != null ? ShowCustomMappings : t.DiffProfileQuery != null ? ShowCustomQueries
                    : t.Comparison.IsIndexedView ? ShowMViews : t.Comparison.IsView ? ShowQueries : ShowTables)
                && (ReportUnchanged || !t.IsUnchanged)
                && (string.IsNullOrEmpty(text)
                    || (t.TableName ?? string.Empty).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)));
        }

        /// <summary>
        /// Compares the rows one after another off the UI thread, on one connection per side,
        /// under the settings' case and whitespace options; Stop ends the run after the current
        /// row.
        /// </summary>
        async void Run()
        {
            IsRunning = true;
            IsWaiting = true;
            cancellation = new CancellationTokenSource();
            var token = cancellation.Token;
            var ignoreCase = Settings.Instance.DataDiff.StringCaseInsensitive;
            var ignoreWhitespace = Settings.Instance.DataDiff.StringWhitespaceInsensitive;
            var totalsOnly = DiffLevel == BatchDataDiffLevel.Totals;
            var partitionStats = totalsOnly && WithPartitionStats;
            var rows = Tables.ToList();
            DbConnection left = null, right = null;
            try
            {
                await Task.Run(() =>
                {
                    left = AppState.Instance.Left.OpenInfo.OpenConnection();
                    right = AppState.Instance.Right.OpenInfo.OpenConnection();
                });
                foreach (var row in rows)
                {
                    if (token.IsCancellationRequested)
                        break;
                    await Task.Run(() =>
                        row.Comparison.Run(left, right, ignoreCase, ignoreWhitespace, totalsOnly, partitionStats));
                    row.Update();
                    if (ReportRun)
                        global::GarmeZo.Common.Log.Write.Line(row.TableName + ": " + row.Comparison.Report());
                }
            }
            catch (Exception exc) when (exc is DbException || exc is SqlExceptionWithOpenInfo
                || exc is InvalidOperationException || exc is ArgumentException)
            {
                global::GarmeZo.Common.Log.Write.Line(exc);
                AppMessageBox.Block(DisplayName, exc.Message);
            }
            finally
            {
                left?.Dispose();
                right?.Dispose();
                IsWaiting = false;
                IsRunning = false;
                ApplyFilter();
            }
        }

        /// <summary>
        /// Checked rows to merge or delete (MainWindow CmdMergeToLeft/Right, CmdDeleteLeft/Right).
        /// </summary>
        internal bool CanMerge => !IsRunning && allTables.Any(t => t.Checked)
            && AppState.Instance.Left != null && AppState.Instance.Right != null;

        /// <summary>
        /// Merges the checked rows into one side or deletes the rows only that side has
        /// (toRight: the right side is written), after BatchDataMergeConfirm; a table that fails
        /// is reported through BatchObjectScriptError, which proceeds with the rest or stops.
        /// The written rows are compared again.
        /// </summary>
        internal void Merge(bool toRight, bool delete)
        {
            var chosen = allTables.Where(t => t.Checked).ToList();
            var confirm = new BatchDataMergeConfirmWindow(new BatchDataMergeConfirm(new BatchDataMergeConfirm.OpenArg
            {
                TargetIsRight = toRight,
                IsMerge = !delete,
                HasChangedColumns = chosen.Any(t => t.ChangedColumns),
                HasSelectedNonMergeable = chosen.Any(t => !t.Comparison.IsMergeable),
            })) { Owner = System.Windows.Application.Current?.MainWindow };
            confirm.ShowDialog();
            if (confirm.Result == null || !confirm.Result.IsOk)
                return;
            var options = confirm.Result;
            var ignoreCase = Settings.Instance.DataDiff.StringCaseInsensitive;
            var ignoreWhitespace = Settings.Instance.DataDiff.StringWhitespaceInsensitive;
            var rows = chosen.Where(t => t.Comparison.IsMergeable).ToList();
            DbConnection left = null, right = null;
            try
            {
                left = AppState.Instance.Left.OpenInfo.OpenConnection();
                right = AppState.Instance.Right.OpenInfo.OpenConnection();
                for (var i = 0; i < rows.Count; i++)
                {
                    try
                    {
                        rows[i].Comparison.Merge(left, right, toRight, delete, options.UpdateOnlyChanged,
                            options.DeleteOnMerge, ignoreCase, ignoreWhitespace);
                    }
                    catch (Exception exc) when (exc is DbException || exc is InvalidOperationException
                        || exc is ArgumentException)
                    {
                        global::GarmeZo.Common.Log.Write.Line(exc);
                        var error = new BatchObjectScriptErrorWindow(new BatchObjectScriptError(new BatchObjectScriptError.OpenArg
                        {
                            CanProceed = i < rows.Count - 1,
                            FailedItems = new List<string> { rows[i].TableName + ": " + exc.Message },
                        })) { Owner = System.Windows.Application.Current?.MainWindow };
                        error.ShowDialog();
                        if (!error.Result.Proceed)
                            break;
                    }
                }
                foreach (var row in rows)
                {
                    row.Comparison.Run(left, right, ignoreCase, ignoreWhitespace);
                    row.Update();
                }
            }
            catch (SqlExceptionWithOpenInfo exc)
            {
                global::GarmeZo.Common.Log.Write.Line(exc);
                AppMessageBox.Block(DisplayName, exc.Message);
            }
            finally
            {
                left?.Dispose();
                right?.Dispose();
            }
            ApplyFilter();
        }

        /// <summary>
        /// Keeps the checked rows as a new data slice of the open diff profile and saves it.
        /// </summary>
        void CreateDataSlice()
        {
            var profile = global::GarmeZo.Data.DiffProfile.Current;
            if (profile == null)
                return;
            profile.DataSlices = profile.DataSlices ?? new List<DataSlice>();
            // A number no slice has, so that each name stays its own.
            var no = profile.DataSlices.Count + 1;
            while (profile.DataSlices.Any(s => s.Name == "Data slice " + no))
                no++;
            profile.DataSlices.Add(BatchTableComparison.CreateDataSlice(
                "Data slice " + no,
                allTables.Where(t => t.Checked).Select(t => t.Comparison)));
            profile.Save();
        }

        /// <summary>
        /// Arguments for opening a batch tab; DataSlice exposes the dataSlice field.
        /// </summary>
        public class OpenArg
        {
            ProjectItemType itemType;
            DataSlice dataSlice;

            internal ProjectItemType ItemType { get => itemType; private set => itemType = value; }
            internal DataSlice DataSlice { get => dataSlice; private set => dataSlice = value; }

            public string TabKey { get => "BatchDataDiff"
                + (DataSlice == null ? string.Empty : ":" + DataSlice.Name + ":" + DataSlice.Created.Ticks); }

            public OpenArg(ProjectItemType itemType, DataSlice dataSlice = null)
            {
                ItemType = itemType;
                DataSlice = dataSlice;
            }
        }

        private partial class DataTypeComparer : IEqualityComparer<KeyValuePair<string, DataType>>
        {
            /// <summary>
            /// Single shared comparer instance for pairs of name and DataType.
            /// </summary>
            internal static DataTypeComparer Instance;

            public bool Equals(KeyValuePair<string, DataType> x, KeyValuePair<string, DataType> y) => default;

            public int GetHashCode(KeyValuePair<string, DataType> obj) => default;
        }
    }
}
