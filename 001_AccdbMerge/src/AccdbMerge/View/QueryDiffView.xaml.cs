/*
 * Shows the two query texts of a query diff tab in AvalonEdit editors, above a result grid. Text
 * flows both ways: a new DataContext loads the tab's texts into the editors, and typing writes
 * them back to the tab. The tab also receives actions that focus either editor. Grid headers take
 * column captions, and the index of a selected result row is passed to the tab's select command.
 */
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
using System.Windows.Controls.Primitives;

namespace AccdbMerge.View
{
	public partial class QueryDiffView : UserControl
	{
		DataGrid currentGrid;

		public QueryDiffView()
		{
			InitializeComponent();
			DataContextChanged += (sender, e) =>
			{
				if (e.OldValue is ViewModel.QueryDiffTab oldTab)
					oldTab.focusLeftAction = oldTab.focusRightAction = null;
				if (Tab != null)
				{
					Tab.focusLeftAction = () => LeftEditor.Focus();
					Tab.focusRightAction = () => RightEditor.Focus();
				}
				// Setting the editors' Text raises TextChanged, which writes the same text back to
				// the tab.
				ShowQueryTexts();
			};
			// The editors' own text goes to the tab as the user types.
			LeftEditor.TextChanged += (sender, e) =>
				{ if (Tab != null) Tab.LeftQueryText = ((ICSharpCode.AvalonEdit.TextEditor)LeftEditor).Text; };
			RightEditor.TextChanged += (sender, e) =>
				{ if (Tab != null) Tab.RightQueryText = ((ICSharpCode.AvalonEdit.TextEditor)RightEditor).Text; };
			ResultGrid.GotFocus += (sender, e) => currentGrid = ResultGrid;
			DetailGridA.GotFocus += (sender, e) => currentGrid = DetailGridA;
		}

		ViewModel.QueryDiffTab Tab => DataContext as ViewModel.QueryDiffTab;

		void ShowQueryTexts()
		{
			var tab = Tab;
			if (tab == null)
				return;
			var left = tab.LeftQueryText;
			var right = tab.RightQueryText;
			((ICSharpCode.AvalonEdit.TextEditor)LeftEditor).Text = left;
			((ICSharpCode.AvalonEdit.TextEditor)RightEditor).Text = right;
		}

		void OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			var table = Tab?.TblData;
			// Captions replace column names as headers; a column not found in TblData keeps its
			// generated header.
			if (table != null && table.Columns.Contains(e.PropertyName))
				e.Column.Header = table.Columns[e.PropertyName].Caption;
		}

		void OnResultSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var tab = Tab;
			// SelectedIndex is -1 when nothing is selected, and that case is not passed on.
			if (tab != null && tab.CmdSelectRow != null && ResultGrid.SelectedIndex >= 0)
				tab.CmdSelectRow.Execute(ResultGrid.SelectedIndex);
		}
	}
}
