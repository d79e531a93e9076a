using System.Data;
using System.Windows.Controls;

namespace AccdbMerge.View
{
	/// <summary>
	/// The rows of a table data diff (ViewModel.TableDiffTab) with each side's selection boxes,
	/// the counts, the pages and the selected row column by column.
	/// </summary>
	public partial class TableDataDiffView : UserControl
	{
		public TableDataDiffView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The grid's columns are headed by the names of the table's columns, which the page
		/// table keeps as captions.
		/// </summary>
		void OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			var table = (DataContext as ViewModel.TableDiffTab)?.TblData;
			if (table != null && table.Columns.Contains(e.PropertyName))
				e.Column.Header = table.Columns[e.PropertyName].Caption;
			e.Column.IsReadOnly = e.PropertyType != typeof(bool);
		}

		/// <summary>
		/// Shows the selected row column by column.
		/// </summary>
		void OnRowSelected(object sender, SelectionChangedEventArgs e)
		{
			(DataContext as ViewModel.TableDiffTab)?.CmdSelectRow.Execute(null);
		}
	}
}
