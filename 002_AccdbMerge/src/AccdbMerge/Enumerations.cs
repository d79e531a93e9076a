/*
 * Holds the two status colours, Success and Fail, nested in a static class.
 */
namespace AccdbMerge
{
    public static class Enumerations
    {
        public enum MessageColor
        {
            Success,
            Fail,
        }
    }
}
