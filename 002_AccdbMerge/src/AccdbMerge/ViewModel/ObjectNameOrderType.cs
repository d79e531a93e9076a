namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Order of the object names in an object list.
    /// </summary>
    public enum ObjectNameOrderType
    {
    }
}
