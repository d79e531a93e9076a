using MssqlMerge.Data;

namespace MssqlMerge.Data
{
    public partial class Trigger : TextProjectItem, IDiffSource
    {
        /// <summary>
        /// The parent name is kept both plain and in brackets.
        /// </summary>
        public string ParentObjectName { get; private set; }
        public string ParentObjectBracketName { get; private set; }
        public bool IsUpdate { get; private set; }
        public bool IsDelete { get; private set; }
        public bool IsInsert { get; private set; }
        /// <summary>
        /// A flag of its own, separate from the insert, update and delete flags.
        /// </summary>
        public bool IsInsteadOf { get; private set; }
        public bool IsDisabled { get; private set; }
    }
}
