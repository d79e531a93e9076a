/*
 * Keeps the list grid's multi-selection and the tab's TblDataRow table in step in both directions.
 * Selecting rows copies them into a new table and runs the tab's select command. A TblDataRow
 * change coming from the tab reselects the matching rows by Name. isSyncingSelection stops each
 * direction from setting off the other.
 */
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AccdbMerge.View
{
	public partial class ObjectListDiffView : UserControl
	{
		/// <summary>
		/// Tracks which of the two grids got focus last.
		/// </summary>
		DataGrid currentGrid;

		/// <summary>Set while the grid's selection follows the tab, so that it is not handed back.</summary>
		bool isSyncingSelection;

		public ObjectListDiffView()
		{
			InitializeComponent();
			ListGrid.GotFocus += (sender, e) => currentGrid = ListGrid;
			DiffGrid.GotFocus += (sender, e) => currentGrid = DiffGrid;
			DataContextChanged += OnDataContextChanged;
		}

		ViewModel.ObjectListDiffTab Tab => DataContext as ViewModel.ObjectListDiffTab;

		void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Unsubscribing from the old tab keeps it from driving a view it no longer belongs to.
			if (e.OldValue is INotifyPropertyChanged oldTab)
				oldTab.PropertyChanged -= OnTabPropertyChanged;
			if (e.NewValue is INotifyPropertyChanged newTab)
				newTab.PropertyChanged += OnTabPropertyChanged;
			ShowSelection();
		}

		void OnTabPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Deferred through the dispatcher so the grid updates after the tab finishes its
			// change; changes made here by ListGrid_SelectionChanged are skipped.
			if (e.PropertyName == nameof(ViewModel.ObjectListDiffTab.TblDataRow) && !isSyncingSelection)
				Dispatcher.BeginInvoke(new System.Action(ShowSelection));
		}

		void ShowSelection()
		{
			var tab = Tab;
			if (tab?.TblDataRow == null || isSyncingSelection)
				return;
			// Rows match by their Name column; for example, a TblDataRow with rows named A and B
			// selects every list item named A or B.
			var names = tab.TblDataRow.Rows.Cast<DataRow>().Select(r => r["Name"] as string).ToList();
			isSyncingSelection = true;
			try
			{
				ListGrid.SelectedItems.Clear();
				foreach (var item in ListGrid.Items.OfType<DataRowView>().Where(v => names.Contains(v.Row["Name"] as string)))
					ListGrid.SelectedItems.Add(item);
				var first = ListGrid.SelectedItems.OfType<object>().FirstOrDefault();
				if (first != null)
					ListGrid.ScrollIntoView(first);
			}
			finally
			{
				isSyncingSelection = false;
			}
		}

		void ListGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var tab = Tab;
			if (tab?.TblData == null || isSyncingSelection)
				return;
			isSyncingSelection = true;
			try
			{
				// Clone copies the columns without the rows, so ImportRow adds the selected rows
				// with the same schema.
				var selection = tab.TblData.Clone();
				foreach (var view in ListGrid.SelectedItems.OfType<DataRowView>())
					selection.ImportRow(view.Row);
				tab.TblDataRow = selection;
				tab.CmdSelectRow.Execute(null);
			}
			finally
			{
				isSyncingSelection = false;
			}
		}
	}
}
