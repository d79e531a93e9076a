/*
 * Tallies data diff rows by their state in one pass over the rows.
 */
using System.Collections.Generic;

namespace MssqlMerge.Data
{
    internal class DataDiffCounts
    {
        internal long LeftNew { get; private set; }
        internal long RightNew { get; private set; }
        internal long Changed { get; private set; }
        internal long Unchanged { get; private set; }

        /// <summary>
        /// The rows are enumerated once, and an empty sequence gives four zeros.
        /// </summary>
        internal static DataDiffCounts Of(IEnumerable<DataDiffRow> rows)
        {
            var counts = new DataDiffCounts();
            foreach (var row in rows)
            {
                switch (row.State)
                {
                    case DataDiffRowState.LeftNew: counts.LeftNew++; break;
                    case DataDiffRowState.RightNew: counts.RightNew++; break;
                    case DataDiffRowState.Changed: counts.Changed++; break;
                    // Any state other than the three named ones counts as unchanged, so the four
                    // counts always add up to the number of rows read.
                    default: counts.Unchanged++; break;
                }
            }
            return counts;
        }
    }
}
