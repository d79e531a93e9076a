namespace AccdbMerge.View
{
    using AccdbMerge.ViewModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public partial class ProgressPanel : UserControl
    {
        /// <summary>
        /// Marks a panel that is hosted as a child, kept apart from a top-level progress panel.
        /// </summary>
        private bool isDdChild;

        internal DockPanel rootPanel;
        internal TextBlock titleText;
        internal TextBlock messageText;
        internal TextBlock detailText;
        internal TextBlock countText;
        internal TextBlock timeText;
        internal TextBlock statusText;
        /// <summary>
        /// Lists the individual items while the title, message, count and time lines show overall
        /// progress.
        /// </summary>
        internal ListBox itemList;

        public bool IsDdChild { get; set; }
    }
}
