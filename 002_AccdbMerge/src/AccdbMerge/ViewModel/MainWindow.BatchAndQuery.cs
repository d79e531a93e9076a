/*
 * Sets up the main window's batch data diff, query diff and custom data diff commands, and opens a
 * table data diff from a custom field map. The batch diff can run only when both sides are loaded,
 * the other two when either side is. The custom diff shows a modal dialog.
 */
using GarmeZo.Dal;
using System.Linq;
using GarmeZo.Data;
using MssqlMerge.Data;

namespace AccdbMerge.ViewModel
{
    public partial class MainWindow
    {
        partial void InitBatchAndQueryCommands()
        {
            batchDataDiffCommand = new RelayCommand(
                p => OpenTab(new BatchDataDiffTab(new BatchDataDiffTab.OpenArg(ProjectItemType.Table))),
                p => AppState.Instance.Left != null && AppState.Instance.Right != null);
            queryDiffCommand = new RelayCommand(p => OpenTab(new QueryDiffTab()),
                p => AppState.Instance.Left != null || AppState.Instance.Right != null);
            customDataDiffCommand = new RelayCommand(p => OpenCustomDataDiff(),
                p => AppState.Instance.Left != null || AppState.Instance.Right != null);
        }

        void OpenCustomDataDiff()
        {
            var viewModel = new CustomDataDiffWindow();
            var window = new AccdbMerge.CustomDataDiffWindow(viewModel)
                { Owner = System.Windows.Application.Current?.MainWindow };
            // A tab opens only on OK, and only when both result tables are Table instances;
            // otherwise nothing happens.
            if (window.ShowDialog() != true || !(viewModel.ResultLeftTable is Table left)
                || !(viewModel.ResultRightTable is Table right))
                return;
            var map = viewModel.ResultFieldMap;
            OpenTab(Construct<TableDiffTab>(t =>
            {
                t._tableName = BatchTableComparison.GetDisplayName(left);
                t.RightTableName = BatchTableComparison.GetDisplayName(right);
                // Source and target names are joined in map order, so the nth left column pairs
                // with the nth right column. The key lists keep the same pairing.
                t._selectedLeft = string.Join(",", map.Select(f => f.SourceName));
                t._selectedRight = string.Join(",", map.Select(f => f.TargetName));
                t.LeftProject = viewModel.LeftProject;
                t.RightProject = viewModel.RightProject;
                var keys = map.Where(f => f.ItemType == FieldMapItemType.Key).ToList();
                if (keys.Count > 0)
                {
                    t.leftKeys = keys.Select(f => f.SourceName).ToList();
                    t.rightKeys = keys.Select(f => f.TargetName).ToList();
                }
            }));
        }

    }
}
