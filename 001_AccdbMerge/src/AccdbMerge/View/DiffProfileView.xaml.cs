/*
 * A user control with no logic beyond loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using AccdbMerge.Common;
using GarmeZo.Data;
using GarmeZo.Updates;

namespace AccdbMerge.View
{
	public partial class DiffProfileView : UserControl
	{
		public DiffProfileView()
		{
			InitializeComponent();
		}
	}
}
