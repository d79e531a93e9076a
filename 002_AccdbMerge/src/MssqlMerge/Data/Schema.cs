using MessageFormatter;
using MssqlMerge.Data;

namespace MssqlMerge.Data
{
    /// <summary>
    /// Name and owner can only be set by this class.
    /// </summary>
    public class Schema : ProjectItemBase
    {
        private string script;

        internal string Name { get; private set; }
        internal string Owner { get; private set; }
    }
}
