namespace AccdbMerge.View
{
    using AccdbMerge.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    public partial class TableStructureDiffView : UserControl
    {
        /// <summary>
        /// Nullable, so "no position recorded" differs from index 0 of a list.
        /// </summary>
        private TableStructureDiffView.ListPosition? leftPosition;
        private TableStructureDiffView.ListPosition? rightPosition;
        /// <summary>
        /// Saved copies let the left and right positions be restored after they change.
        /// </summary>
        private TableStructureDiffView.ListPosition? savedLeftPosition;
        private TableStructureDiffView.ListPosition? savedRightPosition;
        /// <summary>
        /// Maps each grid to the structure list it shows, so an event raised by a grid can be
        /// traced to its list type.
        /// </summary>
        private Dictionary<DataGrid, TableStructureDiffTab.ListType> gridListTypes;
        private DataGrid activeGrid;
        private UIElement[] visibleElements;
        private Dictionary<TableStructureDiffTab.ListType, UIElement[]> listTypeElements;
        /// <summary>
        /// Groups grids into pairs, presumably one for the left database and one for the right, so
        /// that the two sides move together.
        /// </summary>
        private DataGrid[][] gridPairs;
        private static readonly Type ownerType;

        internal DataGrid structureGridLeft;
        internal DataGrid structureGridRight;
        internal DataGrid columnGridLeft;
        internal DataGrid columnGridRight;
        internal DataGrid indexGridLeft;
        internal DataGrid indexGridRight;
        internal ContentControl contentHost;
        internal ScrollViewer contentScroller;
        internal DataGrid detailGrid;
        internal ToolBar toolBar;
        internal DataGrid triggerGridLeft;
        internal DataGrid triggerGridRight;
        internal DataGrid keyGridLeft;
        internal DataGrid keyGridRight;
        internal DataGrid foreignKeyGridLeft;
        internal DataGrid foreignKeyGridRight;
        internal DataGrid constraintGridLeft;
        internal DataGrid constraintGridRight;
        internal DataGrid summaryGrid;

        /// <summary>
        /// A place in one of the structure lists: which list it is, plus the row index inside it.
        /// </summary>
        internal struct ListPosition
        {
            private TableStructureDiffTab.ListType kind;
            private int index;

            internal TableStructureDiffTab.ListType Kind { get; private set; }

            internal int Index { get; private set; }
        }
    }
}
