/*
 * Holds a sequence of project items of one type and exposes it unchanged through List.
 */
using System.Collections.Generic;

namespace MssqlMerge.Data
{
    public class ProjectTableBase<T> where T : ProjectItemBase
    {
        public ProjectTableBase(IEnumerable<T> list)
        {
            List = list;
        }

        public IEnumerable<T> List { get; }
    }
}
