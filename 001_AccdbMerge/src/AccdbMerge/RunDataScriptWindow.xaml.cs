using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GarmeZo.Data;
using GarmeZo.Updates;
using GarmeZo.View;

namespace AccdbMerge
{
	public class RunDataScriptWindow : Window
	{
		internal DockPanel RootPanel;
		internal TextBlock TitleText;
		internal TextBlock CopyLabel;
		internal TextBlock MoveLabel;
		internal TextBlock RunLabel;
		internal TextBlock CloseLabel;
		internal StackPanel CopyPanel;
		internal CheckBox CopyCheck;
		internal StackPanel MovePanel;
		internal CheckBox MoveCheck;
		internal StackPanel RunPanel;
		internal CheckBox RunCheck;
		internal Hyperlink CopyLink;
		internal Hyperlink MoveLink;
		internal Hyperlink RunLink;
		internal Hyperlink CloseLink;
		internal Hyperlink BrowseLink;
		internal TextBox ScriptPathBox;
		internal GroupBox OptionsGroup;
		internal Button BrowseButton;
		internal Button ClearButton;
		internal TextBox ArgumentsBox;
		internal Button AddButton;
		internal Button RemoveButton;
		internal Hyperlink RunHyperlink;
		internal TextBlock ScriptLabel;
		internal Hyperlink ExportLink;
		internal TextBlock ExportLabel;
		internal Hyperlink ImportLink;
		internal TextBlock ImportLabel;
		internal AccdbMerge.View.BindableAvalonEditor ScriptEditor;
	}
}
