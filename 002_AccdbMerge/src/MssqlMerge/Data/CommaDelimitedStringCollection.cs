/*
 * Splits comma-delimited text into trimmed names and joins them back with bare commas.
 * RemoveEmptyStrings returns a new collection without blank entries and leaves the given one as it
 * was.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace MssqlMerge.Data
{
    /// <summary>
    /// A list of names written and read as one comma-delimited text, e.g. "Id,Name,Price".
    /// </summary>
    public class CommaDelimitedStringCollection : Collection<string>
    {
        public void AddRange(string delimited)
        {
            if (delimited == null)
                return;
            // Empty parts are kept, so "a, ,b" adds "a", "" and "b". A null text adds nothing.
            foreach (var part in delimited.Split(','))
                Add(part.Trim());
        }

        public static CommaDelimitedStringCollection RemoveEmptyStrings(CommaDelimitedStringCollection collection)
        {
            var result = new CommaDelimitedStringCollection();
            foreach (var item in collection.Where(s => !String.IsNullOrWhiteSpace(s)))
                result.Add(item);
            return result;
        }

        public override string ToString()
        {
            return String.Join(",", this);
        }
    }
}
