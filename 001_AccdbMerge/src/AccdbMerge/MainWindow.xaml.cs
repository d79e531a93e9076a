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
	public class MainWindow : Window
	{
		/// <summary>
		/// Starts at 1, so the first window counts itself.
		/// </summary>
		static int instanceCount = 1;
		/// <summary>
		/// Sidebar widths: index 0 hides the sidebar and index 1 shows it at 162 units.
		/// </summary>
		static readonly double[] sidebarWidths = new double[] { 0, 162.0 };

		internal DockPanel RootPanel;
		internal ToolBar MainToolBar;
		internal Button OpenButton;
		internal Button SaveButton;
		internal Button CompareButton;
		internal Button RefreshButton;
		internal Button SettingsButton;
		internal Button HelpButton;
		internal Button ExitButton;
		internal Button ScriptButton;
		internal Button ProfileButton;
		internal Button LicenseButton;
		internal Button MoreButton;
		internal ToggleButton SidebarToggle;
		internal Grid ContentGrid;
		internal TabControl MainTabs;
		internal Border LeftBorder;
		internal TextBlock LeftTitle;
		internal TextBlock LeftSubtitle;
		internal ListBox LeftList;
		internal Border CenterBorder;
		internal TextBlock CenterTitle;
		internal TextBlock CenterStatus;
		internal TextBlock CenterCount;
		internal TextBlock CenterDetail1;
		internal TextBlock CenterDetail2;
		internal TextBlock CenterDetail3;
		internal ListBox CenterList;
		internal Border RightBorder;
		internal TextBlock RightTitle;
		internal TextBlock RightStatus;
		internal TextBlock RightCount;
		internal TextBlock RightDetail1;
		internal TextBlock RightDetail2;
		internal TextBlock RightDetail3;
		internal ListBox RightList;

		/// <summary>
		/// The start page of the main view model.
		/// </summary>
		ViewModel.ProjectTab StartTab => (DataContext as ViewModel.MainWindow)?.Tabs.OfType<ViewModel.ProjectTab>().FirstOrDefault();

		/// <summary>
		/// The side panels of the start page.
		/// </summary>
		public ViewModel.ProjectPanel LeftViewModel => StartTab?.LeftPanel;
		public ViewModel.ProjectPanel RightViewModel => StartTab?.RightPanel;

		/// <summary>
		/// Opens both sides from the connections of the given panels.
		/// </summary>
		public Task ParseProject(ViewModel.ProjectPanel left, ViewModel.ProjectPanel right)
		{
			return ((ViewModel.MainWindow)DataContext).ParseProject(left, right);
		}
	}
}
