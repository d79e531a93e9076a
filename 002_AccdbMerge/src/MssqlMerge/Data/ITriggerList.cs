using System.Collections.Generic;

namespace MssqlMerge.Data
{
    /// <summary>
    /// An object that owns triggers: a table or a view.
    /// </summary>
    public interface ITriggerList
    {
        List<Trigger> Triggers { get; }
    }
}
