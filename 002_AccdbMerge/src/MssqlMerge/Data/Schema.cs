/*
 * A database schema item with an owner; its internal Name still stores in the base Name.
 */
using MessageFormatter;
using MssqlMerge.Data;

namespace MssqlMerge.Data
{
    public class Schema : ProjectItemBase
    {
        private string script;

        internal new string Name { get => base.Name; set => base.Name = value; }
        internal string Owner { get; set; }

        public Schema()
        {
            ProjectItemType = ProjectItemType.Schema;
        }
    }
}
