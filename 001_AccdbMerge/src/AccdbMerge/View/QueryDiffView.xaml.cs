using MssqlMerge.Data;
using System.Windows;
using System.Windows.Controls;
using AccdbMerge.Scripting;
using ICSharpCode.AvalonEdit.Rendering;
using DiffPlex.DiffBuilder.Model;
using AccdbMerge.Common;
using GarmeZo.Data;
using GarmeZo.View;
using GarmeZo.Updates;

namespace AccdbMerge.View
{
	public class QueryDiffView : UserControl
	{
		/// <summary>
		/// The grid that currently has the user's focus.
		/// </summary>
		DataGrid currentGrid;

		internal Grid RootGrid;
		internal BindableAvalonEditor LeftEditor;
		internal BindableAvalonEditor RightEditor;
		internal TextBlock LeftTitle;
		internal TextBlock LeftStatus;
		internal TextBlock RightTitle;
		internal TextBlock RightStatus;
		internal TextBlock StatusText;
		internal TextBlock HintText;
		internal DataGrid ResultGrid;
		internal ToolBar Toolbar;
		internal TextBlock FooterLeft;
		internal TextBlock FooterCenter;
		internal TextBlock FooterRight;
		internal TextBlock FooterDetail;
		internal TextBlock FooterHint;
		internal TextBlock FooterNote;
		internal DataGrid DetailGridA;
		internal DataGrid DetailGridB;
		internal DataGrid DetailGridC;
	}
}
