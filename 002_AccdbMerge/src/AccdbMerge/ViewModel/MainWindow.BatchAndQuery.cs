using System.Linq;
using GarmeZo.Data;
using MssqlMerge.Data;

namespace AccdbMerge.ViewModel
{
    public partial class MainWindow
    {
        /// <summary>
        /// CmdBatchDataDiff opens the batch data diff of the loaded pair, CmdQueryDiff a new query
        /// diff, CmdCustomDataDiff the custom data diff dialog.
        /// </summary>
        partial void InitBatchAndQueryCommands()
        {
            batchDataDiffCommand = new RelayCommand(p => OpenTab(new BatchDataDiffTab(new BatchDataDiffTab.OpenArg(ProjectItemType.Table))),
                p => AppState.Instance.Left != null && AppState.Instance.Right != null);
            queryDiffCommand = new RelayCommand(p => OpenTab(new QueryDiffTab()),
                p => AppState.Instance.Left != null || AppState.Instance.Right != null);
            customDataDiffCommand = new RelayCommand(p => OpenCustomDataDiff(),
                p => AppState.Instance.Left != null || AppState.Instance.Right != null);
        }

        /// <summary>
        /// Asks for two tables and their field mapping; OK opens the table data diff of the two
        /// tables with the mapped fields in mapping order (the left table by name, the right one
        /// by its restriction).
        /// </summary>
        void OpenCustomDataDiff()
        {
            var viewModel = new CustomDataDiffWindow();
            var window = new AccdbMerge.CustomDataDiffWindow(viewModel) { Owner = System.Windows.Application.Current?.MainWindow };
            if (window.ShowDialog() != true || !(viewModel.ResultLeftTable is Table left) || !(viewModel.ResultRightTable is Table right))
                return;
            var map = viewModel.ResultFieldMap;
            OpenTab(Constructr<TableDiffTab>(t =>
            {
                t._tableName = BatchTableComparison.GetDisplayName(left);
                t._connRight = new ConnectionInfo { WhereClause = "c.[nspname] = " + SqlText(right.OwnerSchema ?? "dbo") + " AND c.[relname] = " + SqlText(right.Name) };
                t._selectedLeft = string.Join(",", map.Select(f => f.SourceName));
                t._selectedRight = string.Join(",", map.Select(f => f.TargetName));
            }));
        }

        static string SqlText(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }
    }
}
