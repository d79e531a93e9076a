namespace AccdbMerge.ViewModel
{
    using MssqlMerge.Data;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Dialog model for choosing the key fields used to match rows between the left and right query
    /// results.
    /// </summary>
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
        /// Evaluated lazily on each enumeration, so it follows later selection changes; Fields must
        /// not be null when it is read.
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
                // Once saving is ticked it stays allowed, even when saving is not otherwise
                // permitted.
                return _canSaveToDiffProfile || SaveToDiffProfile;
            }
        }
    }
}
