/*
 * Actions the shell offers, such as reloading the project, refreshing, opening a path, selecting
 * or closing tabs and showing help, with DefaultShellActions holding a shell and left and right
 * paths.
 */
using AccdbMerge.Common;
using GarmeZo.Data;
using MssqlMerge;
using MssqlMerge.Data;
using GarmeZo.Updates;
using System.Windows;

interface IShellActions
{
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

	public void ReloadProject(bool force = false) { }
	public void Refresh() { }
	public void OpenPath(string path, bool newTab = false) { }
	public void SelectTab(string tabName) { }
	public void CloseTab() { }
	public void ShowHelp() { }
}
