using System.Collections.Generic;

namespace GarmeZo
{
    /// <summary>
    /// Helpers called on sequences.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The values joined into one text with the separator between them.
        /// </summary>
        public static string JoinToString(this IEnumerable<string> values, string separator)
        {
            return string.Join(separator, values);
        }
    }
}
