using System.Collections.ObjectModel;
using MssqlMerge.Data;

namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// The main window's tabs, together with what the tabs open from: the loaded pair of
    /// projects and the connection settings that bound how many rows are read.
    /// </summary>
    public class TabCollection : ObservableCollection<TabBase>
    {
        /// <summary>
        /// The loaded projects, Left and Right.
        /// </summary>
        public global::GarmeZo.Data.AppState Project => global::GarmeZo.Data.AppState.Instance;

        /// <summary>
        /// The tabs themselves, where opened tabs go.
        /// </summary>
        public ObservableCollection<TabBase> Collection => this;

        public ConnectionSettings Connection { get; } = new ConnectionSettings();

        /// <summary>
        /// Row limits of the connections: a page holds the data diff's default page size.
        /// </summary>
        public class ConnectionSettings
        {
            public int PageSize => Common.Settings.Instance.DataDiff.DefaultPageSize;
        }
    }

    /// <summary>
    /// Tabs opened from a loaded project.
    /// </summary>
    public static class ProjectTabs
    {
        /// <summary>
        /// The object list of an object type over both projects, positioned on the named object
        /// (MainWindow.CreateOrChangeProjectTab).
        /// </summary>
        public static TabBase CreateOrChangeProjectTab(this Project project, ObservableCollection<TabBase> collection, ProjectItemType objectType, string objectName, bool addToTabControl)
        {
            return MainWindow.Instance.CreateOrChangeProjectTab(collection, objectType, objectName, addToTabControl);
        }
    }
}
