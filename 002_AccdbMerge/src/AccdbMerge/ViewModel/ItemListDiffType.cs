/*
 * Names the kinds of item a diff list can be limited to, starting with All.
 */
namespace AccdbMerge.ViewModel
{
    public enum ItemListDiffType
    {
        All,
        New,
        Changed,
        NewAndChanged,
        Unchanged,
        OK,
        NG,
    }
}
