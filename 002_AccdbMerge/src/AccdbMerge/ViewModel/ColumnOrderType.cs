/*
 * Two column orders, both ascending: by ordinal position or by name.
 */
namespace AccdbMerge.ViewModel
{
    public enum ColumnOrderType
    {
        AscendingOrdinalPosition,
        AscendingName,
    }
}
