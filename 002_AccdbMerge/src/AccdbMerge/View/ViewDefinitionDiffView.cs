using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AccdbMerge.View
{
    public class ViewDefinitionDiffView : UserControl
    {
        /// <summary>
        /// Remembered selection for each grid; null means nothing is selected.
        /// </summary>
        private ListSelection? leftSelection;
        private ListSelection? rightSelection;
        private ListSelection? sourceSelection;
        private ListSelection? targetSelection;
        /// <summary>
        /// Looks up which list type each grid displays.
        /// </summary>
        private Dictionary<DataGrid, ViewModel.ViewDefinitionDiffTab.ListType> gridListTypes;
        private DataGrid activeGrid;
        private UIElement[] visibleElements;
        private Dictionary<ViewModel.ViewDefinitionDiffTab.ListType, UIElement[]> listElements;
        /// <summary>
        /// Grids grouped so that related grids can be handled together.
        /// </summary>
        private DataGrid[][] gridGroups;
        private static readonly Type ownerType;

        internal Grid root;
        internal DataGrid leftGrid;
        internal DataGrid rightGrid;
        internal DataGrid sourceGrid;
        internal DataGrid targetGrid;
        internal ContentControl contentHost;
        internal ScrollViewer scrollHost;
        internal DataGrid tableGrid;
        internal ToolBar firstToolBar;
        internal DataGrid triggerGrid;
        internal DataGrid indexGrid;
        internal DataGrid columnGrid;
        internal DataGrid procedureGrid;
        internal DataGrid relationGrid;
        internal DataGrid viewGrid;
        internal ToolBar secondToolBar;
        internal DataGrid scriptGrid;

        /// <summary>
        /// A selection is a list type plus a row index within that list.
        /// </summary>
        internal struct ListSelection
        {
            internal ViewModel.ViewDefinitionDiffTab.ListType ListType { get; private set; }

            internal int Index { get; private set; }
        }
    }
}
