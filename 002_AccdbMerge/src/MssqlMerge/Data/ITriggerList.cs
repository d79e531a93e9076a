/*
 * Lets the loader add a trigger to its table or view alike.
 */
using System.Collections.Generic;

namespace MssqlMerge.Data
{
    public interface ITriggerList
    {
        List<Trigger> Triggers { get; }
    }
}
