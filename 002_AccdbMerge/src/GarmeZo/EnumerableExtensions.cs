/*
 * JoinToString lets a sequence of strings be joined inline with a separator by calling
 * string.Join.
 */
using System.Collections.Generic;

namespace GarmeZo
{
    public static class EnumerableExtensions
    {
        public static string JoinToString(this IEnumerable<string> values, string separator)
        {
            return string.Join(separator, values);
        }
    }
}
