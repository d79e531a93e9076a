using AccdbMerge.ViewModel;

internal partial class MergeModel
{
    /// <summary>
    /// Opens the tabs in order, so the last one ends up active; an open tab takes the place of a
    /// new one with its key.
    /// </summary>
    internal static ViewModelBase[] OpenTabs(ViewModelBase[] viewModels)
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
