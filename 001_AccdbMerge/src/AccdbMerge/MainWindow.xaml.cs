/*
 * Runs the main window's own controls. These are a sidebar column toggled between two widths, a
 * button that opens its context menu, and zoom applied through layout transforms. It also has
 * accessors that reach the first project tab of the view model so both panels can be parsed.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AccdbMerge.Properties;
using GarmeZo.Updates;
using GarmeZo.View;
using Microsoft.Win32;
using System.Windows.Interop;
using static AccdbMerge.ExportHelper;

namespace AccdbMerge
{
	public partial class MainWindow : Window
	{
		static int instanceCount = 1;
		/// <summary>
		/// Index 0 is the collapsed width, which hides the column, and index 1 is the expanded
		/// width in device-independent units.
		/// </summary>
		static readonly double[] sidebarWidths = new double[] { 0, 162.0 };

		public MainWindow()
		{
			InitializeComponent();
			SidebarToggle.Checked += (s, e) => ContentGrid.ColumnDefinitions[0].Width = new GridLength(sidebarWidths[1]);
			SidebarToggle.Unchecked += (s, e) => ContentGrid.ColumnDefinitions[0].Width = new GridLength(sidebarWidths[0]);
		}

		void MoreButton_Click(object sender, RoutedEventArgs e)
		{
			// A context menu sits outside the window's visual tree, so it is handed the window's
			// DataContext for its bindings.
			MoreButton.ContextMenu.DataContext = DataContext;
			MoreButton.ContextMenu.PlacementTarget = MoreButton;
			MoreButton.ContextMenu.IsOpen = true;
		}

		/// <summary>Without the toolbar only the part below it is scaled.</summary>
		public void ApplyZoom(double scale, bool withoutToolbar)
		{
			var transform = new System.Windows.Media.ScaleTransform(scale, scale);
			// Exactly one of the two elements gets the scale and the other gets the identity; for
			// example, scale 1.5 without the toolbar enlarges only ContentGrid.
			RootPanel.LayoutTransform = withoutToolbar ? System.Windows.Media.Transform.Identity : transform;
			ContentGrid.LayoutTransform = withoutToolbar ? transform : System.Windows.Media.Transform.Identity;
		}

		void ExitButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Null when the DataContext is not the view model or there is no project tab; both panel
		/// properties then give null.
		/// </summary>
		ViewModel.ProjectTab StartTab => (DataContext as ViewModel.MainWindow)?.Tabs.OfType<ViewModel.ProjectTab>()
			.FirstOrDefault();

		public ViewModel.ProjectPanel LeftViewModel => StartTab?.LeftPanel;
		public ViewModel.ProjectPanel RightViewModel => StartTab?.RightPanel;

		public Task ParseProject(ViewModel.ProjectPanel left, ViewModel.ProjectPanel right)
		{
			return ((ViewModel.MainWindow)DataContext).ParseProject(left, right);
		}
	}
}
