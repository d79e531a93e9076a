namespace AccdbMerge.ViewModel
{
    /// <summary>The table data diff under the name the text diff opens it by.</summary>
    public class TablesDataDiffTab : TableDiffTab
    {
    }
}
