using AccdbMerge.ViewModel;

/// <summary>
/// Opening the tabs that a command leads to.
/// </summary>
internal partial class MergeModel
{
    /// <summary>
    /// Opens the given tabs in the main window, in order, so the last one ends up active. A tab
    /// whose key is already open is not added again: the open tab takes its place. Returns the
    /// tabs as they are shown.
    /// </summary>
    internal static ViewModelBase[] Graphra(ViewModelBase[] viewModels)
    {
        ViewModelBase[] shown = new ViewModelBase[viewModels.Length];
        for (int i = 0; i < viewModels.Length; i++)
        {
            TabBase tab = viewModels[i] as TabBase;
            shown[i] = tab == null ? viewModels[i] : AccdbMerge.ViewModel.MainWindow.Instance.OpenTab(tab);
        }
        return shown;
    }
}
