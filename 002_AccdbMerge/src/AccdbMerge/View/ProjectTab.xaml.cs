namespace AccdbMerge.View
{
    using AccdbMerge.Controls;
    using AccdbMerge.ViewModel;
    using MssqlMerge.Data;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public partial class ProjectTab : UserControl
    {
        /// <summary>
        /// Remembers which grid last had focus, so toolbar commands act on that grid.
        /// </summary>
        private DataGrid focusedGrid;

        internal GridSplitter splitter;
        internal ToolBar toolBar;
        internal ToggleButton showAllToggle;
        internal ToggleButton showSelectedToggle;
        internal ToggleButton expandToggle;
        internal ToggleButton collapseToggle;
        /// <summary>
        /// Left and right panels show the two databases being compared side by side.
        /// </summary>
        internal ProjectPanel2 leftPanel;
        internal ProjectPanel2 rightPanel;
        internal ListBox logList;
        internal DataGrid detailGrid;

        internal DataGrid MainGrid { get; set; }
    }
}
