namespace AccdbMerge.ViewModel
{
    using global::GarmeZo.Dal;
    using System.Runtime.CompilerServices;
    using System.Windows;

    /// <summary>
    /// View model for the dialog that confirms a batch data merge or delete before it runs.
    /// </summary>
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

        public bool IsMerge { get; private set; }

        /// <summary>
        /// No setter, so this is worked out from other state; it relates to IsMerge.
        /// </summary>
        public bool IsDelete { get; }

        public bool HasChangedColumns { get; private set; }

        public bool HasSelectedNonMergeable { get; private set; }

        public string Database { get; private set; }

        public bool HasIdRemap { get; private set; }

        public bool HasIdRemapError_DifferenDLs { get; set; }

        public bool HasIdRemapError_NoDL { get; set; }

        /// <summary>
        /// No setter; it is worked out from the two separate remap error flags.
        /// </summary>
        public bool HasIdRemapError { get; }

        /// <summary>
        /// No setter; whether ID remap can be switched on is worked out from remap availability and
        /// errors.
        /// </summary>
        public bool CanEnableIdRemap { get; }

        public bool EnableIdRemap { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public string IdRemapAutoIncTitle { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        public PageType DiffType { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// These Has* properties have no setter; they decide whether the matching option is shown
        /// for the current state.
        /// </summary>
        public bool HasUpdateOnlyChanged { get; }

        public bool UpdateOnlyChanged { get; set; }

        public bool HasDeleteOnMerge { get; }

        public bool DeleteOnMerge { get; set; }

        /// <summary>
        /// Input supplied by the caller; TargetIsRight gives which database is written to and is
        /// not kept on the view model.
        /// </summary>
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
            public bool HasIdRemapError_DifferenDLs { get; set; }
            public bool HasIdRemapError_NoDL { get; set; }
        }

        /// <summary>
        /// Settings returned after confirmation; IsOk tells a confirmed dialog from a cancelled
        /// one.
        /// </summary>
        public class Result
        {
            private bool isOk;
            private PageType diffType;
            private bool updateOnlyChanged;
            private bool deleteOnMerge;
            private bool enableIdRemap;

            /// <summary>
            /// Shared default result for when no choice is made.
            /// </summary>
            public static Result Default;

            public bool IsOk { get; set; }

            public PageType DiffType { get; set; }

            public bool UpdateOnlyChanged { get; set; }

            public bool DeleteOnMerge { get; set; }
            public bool EnableIdRemap { get; set; }
        }
    }
}
