/*
 * Model for the dialog that picks key fields for a query compare. It pairs left and right column
 * names by position into selectable items, ticks those already among the left keys, and reports
 * the ticked items after OK. It can be built from two record sets or from plain name lists. Ask
 * offers one list against itself and returns the chosen names, or null when the dialog is
 * cancelled.
 */
namespace AccdbMerge.ViewModel
{
    using MssqlMerge.Data;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class QueryKeyFieldsWindow : IDialogWindow
    {
        private ObservableCollection<SelectableItem> _fields;
        private readonly ISetCompareKeyInfoRecordSet _parentLeft;
        private readonly ISetCompareKeyInfoRecordSet _parentRight;
        public bool _canSaveToDiffProfile = false;
        public bool _mustSaveToDiffProfile = false;
        private bool _saveToDiffProfile;

        public ObservableCollection<SelectableItem> Fields
        {
            get => this._fields;
            set => this._fields = value;
        }

        /// <summary>
        /// Evaluated on each enumeration, so it reflects the ticks at the time it is read.
        /// </summary>
        public IEnumerable<SelectableItem> SelectedFields => _fields.Where(f => f.IsSelected);

        public bool SaveToDiffProfile
        {
            get
            {
                return _saveToDiffProfile;
            }
            set
            {
                this._saveToDiffProfile = value;
            }
        }

        public bool CanSaveToDiffProfile
        {
            get
            {
                // Also true while saving is already switched on, so an existing choice can still
                // be shown and changed.
                return _canSaveToDiffProfile || SaveToDiffProfile;
            }
        }

        public QueryKeyFieldsWindow(ISetCompareKeyInfoRecordSet parentLeft, ISetCompareKeyInfoRecordSet parentRight,
            IEnumerable<string> leftKeys)
            : this(((DataTableRecordSet)parentLeft).ColumnNames, ((DataTableRecordSet)parentRight).ColumnNames, leftKeys)
        {
            _parentLeft = parentLeft;
            _parentRight = parentRight;
        }

        public QueryKeyFieldsWindow(IList<string> left, IList<string> right, IEnumerable<string> leftKeys)
        {
            // Existing keys match column names ignoring case; null keys tick nothing.
            var keys = new HashSet<string>(leftKeys ?? Enumerable.Empty<string>(), System.StringComparer.OrdinalIgnoreCase);
            // Only the first min(left, right) positions are offered: 5 left and 4 right columns
            // give 4 items. Names equal apart from case show once; otherwise the item reads "left
            // = right".
            Fields = new ObservableCollection<SelectableItem>(
                Enumerable.Range(0, System.Math.Min(left.Count, right.Count)).Select(i => new SelectableItem
            {
                Name1 = left[i],
                Name2 = right[i],
                Name = string.Equals(left[i], right[i], System.StringComparison.OrdinalIgnoreCase)
                    ? left[i] : left[i] + " = " + right[i],
                IsSelected = keys.Contains(left[i]),
            }));
        }

        internal bool ShowDialog()
        {
            // The window is owned by the application's main window when there is one.
            var window = new AccdbMerge.QueryKeyFieldsWindow(this) { Owner = System.Windows.Application.Current?.MainWindow };
            return window.ShowDialog() == true;
        }

        internal static List<string> Ask(IList<string> columns, IEnumerable<string> keys)
        {
            var dialog = new QueryKeyFieldsWindow(columns, columns, keys);
            // On OK the left names of the ticked items are returned; on cancel, null.
            return dialog.ShowDialog() ? dialog.SelectedFields.Select(f => f.Name1).ToList() : null;
        }
    }
}
