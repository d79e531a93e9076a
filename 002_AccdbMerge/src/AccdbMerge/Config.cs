/*
 * Reads the open projects' display names from the shared app state and checks the export column
 * options. Left gives a new Side only while a left project is open. Side finds the first
 * object-list tab of tables in the main window, or null if there is none.
 */
using System;
using System.Linq;
using AccdbMerge.ViewModel;
using MssqlMerge.Data;

namespace AccdbMerge
{
    internal static class Config
    {
        internal static string LeftProjectName => global::GarmeZo.Data.AppState.Instance.Left?.OpenInfo?.GetDisplayName();

        internal static string RightProjectName => global::GarmeZo.Data.AppState.Instance.Right?.OpenInfo?.GetDisplayName();

        internal static Side Left => global::GarmeZo.Data.AppState.Instance.Left == null ? null : new Side();

        /// <summary>
        /// True unless the export options include the Narrow flag. With no App instance the left
        /// side is null, and null != Narrow is true.
        /// </summary>
        internal static bool AlwaysAutoWidthExport() =>
            (App.AppInst?.ExportOptions & ColumnOptions.Narrow) != ColumnOptions.Narrow;

        internal class Side
        {
            internal ObjectListDiffTab ObjectListTables => ViewModel.MainWindow.Instance.Tabs.OfType<ObjectListDiffTab>()
                .FirstOrDefault(x => x.ProjectItemType == ProjectItemType.Table);
        }
    }
}
