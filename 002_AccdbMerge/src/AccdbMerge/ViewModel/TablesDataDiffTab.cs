namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// The table data diff under the name the text diff opens it by; it is the TableDiffTab.
    /// </summary>
    public class TablesDataDiffTab : TableDiffTab
    {
    }
}
