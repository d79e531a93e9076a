using MssqlMerge.Data;

namespace AccdbMerge.ViewModel
{
    public partial class MainWindow
    {
        /// <summary>
        /// The commands of the object list and the text diff: show filters, quick filter, row
        /// selection per side and navigation between changes, each on the active tab.
        /// </summary>
        partial void InitObjectListCommands()
        {
            showAllCommand = new RelayCommand(p => ActiveTab.ShowAll = true, p => ActiveTab?.DiffType != null);
            showNewCommand = new RelayCommand(p => ActiveTab.ShowNew = true, p => ActiveTab?.DiffType != null);
            showChangedCommand = new RelayCommand(p => ActiveTab.ShowChanged = true, p => ActiveTab?.DiffType != null);
            showNewAndChangedCommand = new RelayCommand(p => ActiveTab.ShowNewAndChanged = true,
                p => ActiveTab?.DiffType != null);
            showUnchangedCommand = new RelayCommand(p => ActiveTab.ShowUnchanged = true, p => ActiveTab?.DiffType != null);

            quickFilterCommand = new RelayCommand(
                p => ActiveQuickFilter.CmdShowHide.Execute(null),
                p => ActiveQuickFilter?.CmdShowHide.CanExecute(null) == true);

            selectLeftAllCommand = SelectCommand(false, ObjectListDiff.SelectionChange.All);
            selectLeftNoneCommand = SelectCommand(false, ObjectListDiff.SelectionChange.None);
            selectLeftInvertCommand = SelectCommand(false, ObjectListDiff.SelectionChange.Invert);
            selectRightAllCommand = SelectCommand(true, ObjectListDiff.SelectionChange.All);
            selectRightNoneCommand = SelectCommand(true, ObjectListDiff.SelectionChange.None);
            selectRightInvertCommand = SelectCommand(true, ObjectListDiff.SelectionChange.Invert);

            navChangeFirstCommand = NavCommand(false, true);
            navChangePrevCommand = NavCommand(false, false);
            navChangeNextCommand = NavCommand(true, false);
            navChangeLastCommand = NavCommand(true, true);
        }

        QuickFilter ActiveQuickFilter => (ActiveTab as ObjectListDiffTab)?.QuickFilter
            ?? (ActiveTab as BatchDataDiffTab)?.QuickFilter;

        /// <summary>
        /// Selects the rows of one side of an object list or of a table data diff.
        /// </summary>
        RelayCommand SelectCommand(bool right, ObjectListDiff.SelectionChange change)
        {
            return new RelayCommand(
                p =>
                {
                    if (ActiveTab is ObjectListDiffTab list)
                        list.SelectSide(right, change);
                    else
                        ((TableDiffTab)ActiveTab).SelectAll(!right, change == ObjectListDiff.SelectionChange.All ? true
                            : change == ObjectListDiff.SelectionChange.None ? false : (bool?)null);
                },
                p => ActiveTab is ObjectListDiffTab || ActiveTab is TableDiffTab);
        }

        /// <summary>
        /// Moves to the first, previous, next or last change of the active tab: a new or changed
        /// row of an object list, a hunk of a text diff (also the preview of an object list).
        /// </summary>
        RelayCommand NavCommand(bool forward, bool toEnd)
        {
            return new RelayCommand(
                p =>
                {
                    if (ActiveTab is ObjectListDiffTab list)
                        list.NavigateChange(forward, toEnd);
                    else
                        (ActiveTab as TextDiffTab)?.NavigateChange(forward, toEnd);
                },
                p =>
                {
                    if (ActiveTab is ObjectListDiffTab list)
                        return list.CanNavigateChange(forward, toEnd);
                    return ActiveTab is TextDiffTab text && text.CanNavigateChange(forward, toEnd);
                });
        }
    }
}
