/*
 * Lets the loader add an index to a table or a view alike.
 */
using System.Collections.Generic;

namespace MssqlMerge.Data
{
    public interface IIndexList
    {
        List<Index> Indexes { get; }
    }
}
