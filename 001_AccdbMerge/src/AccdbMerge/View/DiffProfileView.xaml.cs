using System.Windows;
using System.Windows.Controls;
using AccdbMerge.Common;
using GarmeZo.Data;
using GarmeZo.Updates;

namespace AccdbMerge.View
{
	public class DiffProfileView : UserControl
	{
		internal DataGrid MappingGrid;
		internal DataGrid QueryGrid;
		internal DataGrid SliceGrid;
		internal DataGrid ExtensionGrid;
	}
}
