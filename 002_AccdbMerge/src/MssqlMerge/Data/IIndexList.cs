using System.Collections.Generic;

namespace MssqlMerge.Data
{
    /// <summary>
    /// An object that owns indexes: a table or an indexed view.
    /// </summary>
    public interface IIndexList
    {
        List<Index> Indexes { get; }
    }
}
