using AccdbMerge.Common;
using GarmeZo.Data;
using MssqlMerge;
using MssqlMerge.Data;
using GarmeZo.Updates;
using System.Windows;

/// <summary>
/// Window-level actions that view models call on the shell that hosts them.
/// </summary>
interface IShellActions
{
	/// <summary>
	/// When force is false the call may be skipped if reloading is not needed.
	/// </summary>
	void ReloadProject(bool force = false);
	void Refresh();
	void OpenPath(string path, bool newTab = false);
	void SelectTab(string tabName);
	void CloseTab();
	void ShowHelp();
}

partial class DefaultShellActions : IShellActions
{
	MainShell shell;
	string leftPath;
	string rightPath;

	/// <summary>
	/// The actions are the main window's own commands.
	/// </summary>
	static AccdbMerge.ViewModel.MainWindow Main => AccdbMerge.ViewModel.MainWindow.Instance;

	static void Run(System.Windows.Input.ICommand command, object parameter)
	{
		if (command != null && command.CanExecute(parameter))
			command.Execute(parameter);
	}

	public void ReloadProject(bool force = false) => Run(Main.CmdRefresh, force);

	public void Refresh() => Run(Main.CmdRefresh, null);

	public void OpenPath(string path, bool newTab = false) => Run(Main.CmdOpenFile, path);

	public void SelectTab(string tabName)
	{
		foreach (var tab in Main.Tabs)
			if (tab.TabKey == tabName || tab.DisplayName == tabName)
			{
				Main.OpenTab(tab);
				return;
			}
	}

	public void CloseTab() => Run(Main.CmdCloseTab, null);

	public void ShowHelp() => Run(AccdbMerge.ViewModel.GlobalCommands.HelpCommand.Instance, null);
}
