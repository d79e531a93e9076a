using AccdbMerge.Common;
using GarmeZo.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
	public class SettingsWindow : Window
	{
		internal DockPanel RootPanel;
		internal Hyperlink SaveLink;
		internal Hyperlink CancelLink;
		internal TabControl SettingsTabs;
		internal TabItem GeneralTab;
		internal DataGrid ProfileGrid;
		internal CheckBox AutoLoadCheck;
		internal TabItem DisplayTab;
		internal ComboBox ThemeCombo;
		internal CheckBox ShowHintsCheck;
		internal CheckBox ShowLineNumbersCheck;
		internal CheckBox WordWrapCheck;
		internal CheckBox HighlightCheck;
		internal CheckBox ConfirmDeleteCheck;
		internal CheckBox ConfirmMergeCheck;
		internal TabItem AdvancedTab;
		internal TabItem ScriptTab;
		internal TabItem LoggingTab;
		internal TabItem ExtensionsTab;
		internal ComboBox LogLevelCombo;
	}
}
