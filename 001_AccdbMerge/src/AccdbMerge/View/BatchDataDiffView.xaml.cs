using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;

namespace AccdbMerge.View
{
	public partial class BatchDataDiffView : UserControl
	{
		public BatchDataDiffView()
		{
			InitializeComponent();
		}

		/// <summary>Checks every shown row, or clears them all when all are checked.</summary>
		void OnSelectAll(object sender, RoutedEventArgs e)
		{
			var rows = ResultGrid.ItemsSource as System.Collections.Generic.IEnumerable<ViewModel.BatchDataDiffTable>;
			if (rows == null)
				return;
			var all = System.Linq.Enumerable.All(rows, r => r.Checked);
			foreach (var row in rows)
				row.Checked = !all;
		}
	}
}
