namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Which rows of a diff list are shown (All ... Unchanged), and whether a row can be compared (OK, NG).
    /// </summary>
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
