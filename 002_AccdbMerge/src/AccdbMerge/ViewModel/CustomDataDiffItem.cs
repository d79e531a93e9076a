/*
 * Describes one row of a custom data comparison: a left field and a right field, how they are
 * mapped, and the sort direction. Setting either field sets CanMap and CanSort together, so both
 * are true only while both fields are set.
 */
namespace AccdbMerge.ViewModel
{
    using global::GarmeZo.Dal;
    using MssqlMerge.Data;
    using System.Runtime.CompilerServices;

    public class CustomDataDiffField
    {
        private string name;
        private DataType type;

        public string Name { get; set; }

        public DataType Type { get; set; }

        /// <summary>
        /// Joins the name with the type's string form in parentheses; Name "Price" gives "Price ("
        /// followed by Type and ")".
        /// </summary>
        public string DisplayName { [MethodImpl(MethodImplOptions.NoInlining)] get => Name + " (" + Type + ")"; }
    }

    public class CustomDataDiffItem : ViewModelBase
    {
        private CustomDataDiffField leftField;
        private CustomDataDiffField rightField;
        private FieldMapItemType mapItemType;
        private CustomDataDiffSorting sortDirection;
        private bool canMap;
        private bool canSort;

        public bool CanMap { get => canMap; [MethodImpl(MethodImplOptions.NoInlining)] set => Set(ref canMap, value); }

        public bool CanSort { get => canSort; [MethodImpl(MethodImplOptions.NoInlining)] set => Set(ref canSort, value); }

        public CustomDataDiffField LeftField { get => leftField; [MethodImpl(MethodImplOptions.NoInlining)]
            set { if (Set(ref leftField, value)) CanMap = CanSort = leftField != null && rightField != null; } }

        public CustomDataDiffField RightField { get => rightField; [MethodImpl(MethodImplOptions.NoInlining)]
            set { if (Set(ref rightField, value)) CanMap = CanSort = leftField != null && rightField != null; } }

        public FieldMapItemType MapItemType { get => mapItemType;
            [MethodImpl(MethodImplOptions.NoInlining)] set => Set(ref mapItemType, value); }

        public CustomDataDiffSorting SortDirection { get => sortDirection;
            [MethodImpl(MethodImplOptions.NoInlining)] set => Set(ref sortDirection, value); }
    }
}
