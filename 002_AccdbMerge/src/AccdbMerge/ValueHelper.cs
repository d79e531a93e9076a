namespace AccdbMerge
{
    /// <summary>
    /// Checks on values shown to the user.
    /// </summary>
    public static class ValueHelper
    {
        /// <summary>
        /// Null and the empty text count as empty.
        /// </summary>
        public static bool IsEmpty(string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}
