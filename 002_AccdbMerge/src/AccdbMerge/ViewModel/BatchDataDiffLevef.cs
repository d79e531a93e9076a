namespace AccdbMerge.ViewModel
{
    public enum BatchDataDiffLevef
    {
        Rows,
        Totals,
    }
}
