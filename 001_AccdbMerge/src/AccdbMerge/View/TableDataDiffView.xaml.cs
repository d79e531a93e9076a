using System.Data;
using System.Windows.Controls;

namespace AccdbMerge.View
{
	public partial class TableDataDiffView : UserControl
	{
		public TableDataDiffView()
		{
			InitializeComponent();
		}

		void OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			// Without a TableDiffTab data context or a column of that name, the header stays the
			// property name.
			var table = (DataContext as ViewModel.TableDiffTab)?.TblData;
			if (table != null && table.Columns.Contains(e.PropertyName))
				e.Column.Header = table.Columns[e.PropertyName].Caption;
			e.Column.IsReadOnly = e.PropertyType != typeof(bool);
		}

		void OnRowSelected(object sender, SelectionChangedEventArgs e)
		{
			(DataContext as ViewModel.TableDiffTab)?.CmdSelectRow.Execute(null);
		}
	}
}
