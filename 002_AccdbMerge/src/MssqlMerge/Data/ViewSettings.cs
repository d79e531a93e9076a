namespace MssqlMerge.Data
{
    /// <summary>
    /// Settings that belong to one view.
    /// </summary>
    public class ViewSettings
    {
    }
}
