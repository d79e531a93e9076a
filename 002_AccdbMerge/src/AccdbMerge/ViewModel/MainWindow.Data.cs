using System.Collections.Generic;
using System.Data;
using System.Linq;
using MssqlMerge.Data;
using GarmeZo.Data;

namespace AccdbMerge.ViewModel
{
    public partial class MainWindow
    {
        /// <summary>
        /// CmdMergeToLeft/Right and CmdDeleteLeft/Right go to the active tab: a table data diff
        /// merges or deletes its rows; an object list replaces the selected objects on that side.
        /// CmdScripting opens RunScriptWindow with the script of the selected objects.
        /// </summary>
        partial void InitDataCommands()
        {
            mergeToLeftCommand = new RelayCommand(p => Merge(false, false), p => CanMerge(false, false));
            mergeToRightCommand = new RelayCommand(p => Merge(true, false), p => CanMerge(true, false));
            deleteLeftCommand = new RelayCommand(p => Merge(false, true), p => CanMerge(false, true));
            deleteRightCommand = new RelayCommand(p => Merge(true, true), p => CanMerge(true, true));
            scriptingCommand = new RelayCommand(p => OpenScripting(),
                p => AppState.Instance.Left != null || AppState.Instance.Right != null);
        }

        /// <summary>
        /// toRight: the right side is written (merge to right, delete right).
        /// </summary>
        void Merge(bool toRight, bool delete)
        {
            if (ActiveTab is TableDiffTab data)
                data.Merge(toRight, delete);
            else if (ActiveTab is BatchDataDiffTab batch)
                batch.Merge(toRight, delete);
            else if (ActiveTab is ObjectListDiffTab list && !delete)
                (toRight ? list.CmdReplaceToRight : list.CmdReplaceToLeft).Execute(null);
        }

        bool CanMerge(bool toRight, bool delete)
        {
            if (ActiveTab is TableDiffTab data)
                return data.CanMerge;
            if (ActiveTab is BatchDataDiffTab batch)
                return batch.CanMerge;
            if (ActiveTab is ObjectListDiffTab list && !delete)
                return list.CanReplaceSelected(!toRight);
            return false;
        }

        /// <summary>
        /// The definitions of the objects selected in the active object list (from the left side,
        /// else the right), one batch each, in the script window.
        /// </summary>
        void OpenScripting()
        {
            var scripts = new List<string>();
            if (ActiveTab is ObjectListDiffTab list)
                scripts.AddRange(list.SelectedRows().Select(r => (r.LeftItem ?? r.RightItem).Text)
                    .Where(t => !string.IsNullOrEmpty(t)));
            new AccdbMerge.RunScriptWindow(string.Join(System.Environment.NewLine + "GO" + System.Environment.NewLine,
                scripts)).ShowDialog();
        }
    }
}
