namespace AccdbMerge.ViewModel
{
    using global::GarmeZo.Dal;
    using MssqlMerge.Data;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// A field as it appears on one side of a custom data comparison.
    /// </summary>
    public class CustomDataDiffField
    {
        private string name;
        private DataType type;

        public string Name { get; set; }

        public DataType Type { get; set; }

        /// <summary>
        /// No setter; worked out from Name and Type.
        /// </summary>
        public string DisplayName { [MethodImpl(MethodImplOptions.NoInlining)] get; }
    }

    /// <summary>
    /// One row of a custom data diff mapping: a left field and a right field, with flags for
    /// mapping and sorting.
    /// </summary>
    public class CustomDataDiffItem : ViewModelBase
    {
        private CustomDataDiffField leftField;
        private CustomDataDiffField rightField;
        private FieldMapItemType mapItemType;
        private CustomDataDiffSorting sortDirection;
        private bool canMap;
        private bool canSort;

        /// <summary>
        /// CanMap and CanSort decide whether the row's mapping and sort direction may be edited.
        /// </summary>
        public bool CanMap { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public bool CanSort { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public CustomDataDiffField LeftField { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public CustomDataDiffField RightField { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public FieldMapItemType MapItemType { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public CustomDataDiffSorting SortDirection { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
    }
}
