/*
 * Collects the open tabs as an observable collection and gives bindings the app state, the
 * collection itself and the data diff page size.
 */
using System.Collections.ObjectModel;
using MssqlMerge.Data;

namespace AccdbMerge.ViewModel
{
    public class TabCollection : ObservableCollection<TabBase>
    {
        public global::GarmeZo.Data.AppState Project => global::GarmeZo.Data.AppState.Instance;

        public ObservableCollection<TabBase> Collection => this;

        public ConnectionSettings Connection { get; } = new ConnectionSettings();

        public class ConnectionSettings
        {
            /// <summary>
            /// Read from the settings on each access, so a changed default takes effect without
            /// rebuilding.
            /// </summary>
            public int PageSize => Common.Settings.Instance.DataDiff.DefaultPageSize;
        }
    }

    public static class ProjectTabs
    {
        public static TabBase CreateOrChangeProjectTab(this Project project, ObservableCollection<TabBase> collection,
            ProjectItemType objectType, string objectName, bool addToTabControl)
        {
            // Only the object type and name are passed on, to the main window's instance.
            return MainWindow.Instance.CreateOrChangeProjectTab(objectType, objectName);
        }
    }
}
