using System.Collections.Generic;

namespace MssqlMerge.Data
{
    /// <summary>
    /// The items of one kind in a project, as the find tab walks them.
    /// </summary>
    public class ProjectTableBase<T> where T : ProjectItemBase
    {
        public ProjectTableBase(IEnumerable<T> list)
        {
            List = list;
        }

        public IEnumerable<T> List { get; }
    }
}
