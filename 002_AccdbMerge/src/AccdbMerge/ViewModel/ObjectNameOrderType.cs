/*
 * Declares an enumeration with no named values.
 */
namespace AccdbMerge.ViewModel
{
    public enum ObjectNameOrderType
    {
    }
}
