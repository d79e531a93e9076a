/*
 * Two levels for batch data comparison: Rows or Totals.
 */
namespace AccdbMerge.ViewModel
{
    public enum BatchDataDiffLevel
    {
        Rows,
        Totals,
    }
}
