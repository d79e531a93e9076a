using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AccdbMerge
{
	public class RunScriptWindow : Window, IDialogWindow
	{
		DiffSession session;
		/// <summary>
		/// Set while a script runs, so a second run cannot start.
		/// </summary>
		bool isRunning;
		Action onClosed;

		internal DockPanel RootPanel;
		internal TextBlock TitleText;
		internal TextBlock StatusText;
		internal StackPanel ModePanel;
		internal StackPanel OptionPanel;
		internal TextBlock OptionLabel;
		internal StackPanel CheckPanel;
		internal CheckBox AutoCommitCheck;
		internal Hyperlink RunLink;
		internal Hyperlink StopLink;
		internal Hyperlink BrowseLink;
		internal Hyperlink CloseLink;
		internal TextBlock ScriptLabel;
		internal TextBox ScriptBox;
		internal GroupBox ResultGroup;
		internal Hyperlink ExportLink;
		internal TextBlock ExportLabel;
		internal Hyperlink ImportLink;
		internal TextBlock ImportLabel;
		internal AccdbMerge.View.BindableAvalonEditor ScriptEditor;
	}
}
