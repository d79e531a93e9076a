using System;
using System.Linq;
using AccdbMerge.ViewModel;
using MssqlMerge.Data;

namespace AccdbMerge
{
    /// <summary>
    /// What the tabs read of the loaded pair: each side's name, the object list of tables that is
    /// open, and how exported sheets size their columns.
    /// </summary>
    internal static class Config
    {
        internal static string LeftProjectName => global::GarmeZo.Data.AppState.Instance.Left?.OpenInfo?.GetDisplayName();

        internal static string RightProjectName => global::GarmeZo.Data.AppState.Instance.Right?.OpenInfo?.GetDisplayName();

        /// <summary>
        /// The left side's open lists; null while no project is loaded on the left.
        /// </summary>
        internal static Side Left => global::GarmeZo.Data.AppState.Instance.Left == null ? null : new Side();

        /// <summary>
        /// Narrow columns are sized by the export itself; any other option fits each column to its cells.
        /// </summary>
        internal static bool AlwaysAutoWidthExport() => (App.AppInst?.ExportOptions & ColumnOptions.Narrow) != ColumnOptions.Narrow;

        internal class Side
        {
            /// <summary>
            /// The open object list of tables, or null when none is open.
            /// </summary>
            internal ObjectListDiffTab ObjectListTables => ViewModel.MainWindow.Instance.Tabs.OfType<ObjectListDiffTab>()
                .FirstOrDefault(x => x.ProjectItemType == ProjectItemType.Table);
        }
    }
}
