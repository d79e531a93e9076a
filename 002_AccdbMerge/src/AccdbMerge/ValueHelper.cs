/*
 * Treats null and the empty string as empty; whitespace alone is not empty.
 */
namespace AccdbMerge
{
    public static class ValueHelper
    {
        public static bool IsEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
