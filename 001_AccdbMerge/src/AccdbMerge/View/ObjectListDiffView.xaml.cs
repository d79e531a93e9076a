using System.Windows;
using System.Windows.Controls;

namespace AccdbMerge.View
{
	public class ObjectListDiffView : UserControl
	{
		/// <summary>
		/// The grid that currently has the user's focus.
		/// </summary>
		DataGrid currentGrid;

		internal Grid RootGrid;
		internal TextBlock LeftTitle;
		internal TextBlock LeftCount;
		internal TextBlock RightTitle;
		internal TextBlock RightCount;
		internal TextBlock StatusText;
		internal TextBlock SummaryText;
		internal DataGrid ListGrid;
		internal QuickFilter Filter;
		internal ToolBar Toolbar;
		internal TextBlock FooterLeft;
		internal TextBlock FooterCenter;
		internal TextBlock FooterRight;
		internal TextBlock FooterDetail;
		internal TextBlock FooterHint;
		internal TextBlock FooterNote;
		internal DataGrid DiffGrid;
		internal DataGrid ChildGrid;
		internal DataGrid ChildGridTwo;
	}
}
