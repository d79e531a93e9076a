/*
 * Backs the confirmation dialog shown before a batch data merge or delete. The constructor copies
 * fixed facts about the batch from an OpenArg: merge or delete, changed columns, non-mergeable
 * rows selected, ID remapping and its errors. It also looks up the target database's display name
 * and seeds UpdateOnlyChanged from the saved settings. The user then sets the choices through
 * settable properties. GetResult returns only the options that the batch allows.
 */
namespace AccdbMerge.ViewModel
{
    using global::GarmeZo.Dal;
    using System.Runtime.CompilerServices;
    using System.Windows;

    public class BatchDataMergeConfirm : ViewModelBase, IDialogWindow
    {
        private bool isMerge;
        private bool hasChangedColumns;
        private bool hasSelectedNonMergeable;
        private string database;
        private bool hasIdRemap;
        private bool hasIdRemapErrorDifferentDLs;
        private bool hasIdRemapErrorNoDL;
        private bool enableIdRemap;
        private PageType diffType;
        private bool updateOnlyChanged;
        private bool deleteOnMerge;

        public bool IsMerge { get => isMerge; private set => isMerge = value; }

        /// <summary>
        /// IsMerge is set only in the constructor, so IsDelete is fixed for the life of the dialog.
        /// </summary>
        public bool IsDelete { get => !IsMerge; }

        public bool HasChangedColumns { get => hasChangedColumns; private set => hasChangedColumns = value; }

        public bool HasSelectedNonMergeable { get => hasSelectedNonMergeable; private set => hasSelectedNonMergeable = value; }

        public string Database { get => database; private set => database = value; }

        public bool HasIdRemap { get => hasIdRemap; private set => hasIdRemap = value; }

        public bool HasIdRemapError_DifferentDLs { get => hasIdRemapErrorDifferentDLs;
            set => hasIdRemapErrorDifferentDLs = value; }

        public bool HasIdRemapError_NoDL { get => hasIdRemapErrorNoDL; set => hasIdRemapErrorNoDL = value; }

        /// <summary>
        /// Either error blocks remapping, so CanEnableIdRemap is true only when remapping applies
        /// and neither error is set; HasIdRemap true with HasIdRemapError_NoDL true gives false.
        /// </summary>
        public bool HasIdRemapError { get => HasIdRemapError_DifferentDLs || HasIdRemapError_NoDL; }

        public bool CanEnableIdRemap { get => HasIdRemap && !HasIdRemapError; }

        public bool EnableIdRemap { get => enableIdRemap;
            [MethodImpl(MethodImplOptions.NoInlining)] set => Set(ref enableIdRemap, value); }

        public string IdRemapAutoIncTitle
            { [MethodImpl(MethodImplOptions.NoInlining)] get => "Remap the IDs of auto-increment fields"; }

        public PageType DiffType { get => diffType; [MethodImpl(MethodImplOptions.NoInlining)] set => Set(ref diffType, value); }

        /// <summary>
        /// Update-only-changed and delete-on-merge are offered only for merges, so both follow
        /// IsMerge.
        /// </summary>
        public bool HasUpdateOnlyChanged { get => IsMerge; }

        public bool UpdateOnlyChanged { get => updateOnlyChanged; set => Set(ref updateOnlyChanged, value); }

        public bool HasDeleteOnMerge { get => IsMerge; }

        public bool DeleteOnMerge { get => deleteOnMerge; set => Set(ref deleteOnMerge, value); }

        public BatchDataMergeConfirm(OpenArg arg)
        {
            IsMerge = arg.IsMerge;
            HasChangedColumns = arg.HasChangedColumns;
            HasSelectedNonMergeable = arg.HasSelectedNonMergeable;
            HasIdRemap = arg.HasIdRemap;
            HasIdRemapError_DifferentDLs = arg.HasIdRemapError_DifferentDLs;
            HasIdRemapError_NoDL = arg.HasIdRemapError_NoDL;
            // TargetIsRight picks the right or left side from AppState; if the side or its
            // OpenInfo is null, Database stays null.
            var target = arg.TargetIsRight ? global::GarmeZo.Data.AppState.Instance.Right
                : global::GarmeZo.Data.AppState.Instance.Left;
            Database = target?.OpenInfo?.GetDisplayName();
            // Only UpdateOnlyChanged is seeded from settings; DeleteOnMerge and EnableIdRemap
            // start false.
            UpdateOnlyChanged = AccdbMerge.Common.Settings.Instance.DataDiff.UpdateOnlyChanged;
        }

        /// <summary>
        /// Each option is combined with its availability flag, so an option the batch does not
        /// allow can never be returned true. For a delete, UpdateOnlyChanged from settings still
        /// comes back false, and EnableIdRemap is false whenever a remap error is set.
        /// </summary>
        public Result GetResult()
        {
            return new Result
            {
                IsOk = true,
                DiffType = DiffType,
                UpdateOnlyChanged = HasUpdateOnlyChanged && UpdateOnlyChanged,
                DeleteOnMerge = HasDeleteOnMerge && DeleteOnMerge,
                EnableIdRemap = CanEnableIdRemap && EnableIdRemap,
            };
        }

        public class OpenArg
        {
            private bool targetIsRight;
            private bool isMerge;
            private bool hasChangedColumns;
            private bool hasSelectedNonMergeable;
            private bool hasIdRemap;
            private bool hasIdRemapErrorDifferentDLs;
            private bool hasIdRemapErrorNoDL;

            public bool TargetIsRight { get; set; }
            public bool IsMerge { get; set; }
            public bool HasChangedColumns { get; set; }
            public bool HasSelectedNonMergeable { get; set; }
            public bool HasIdRemap { get; set; }
            public bool HasIdRemapError_DifferentDLs { get; set; }
            public bool HasIdRemapError_NoDL { get; set; }
        }

        public class Result
        {
            private bool isOk;
            private PageType diffType;
            private bool updateOnlyChanged;
            private bool deleteOnMerge;
            private bool enableIdRemap;

            /// <summary>
            /// Default is built with the parameterless constructor, so IsOk and every option are
            /// false.
            /// </summary>
            public static Result Default = new Result();

            public bool IsOk { get; set; }

            public PageType DiffType { get; set; }

            public bool UpdateOnlyChanged { get; set; }

            public bool DeleteOnMerge { get; set; }
            public bool EnableIdRemap { get; set; }
        }
    }
}
