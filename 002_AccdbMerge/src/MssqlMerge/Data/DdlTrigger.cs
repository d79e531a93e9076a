/*
 * A DDL trigger kept as a text item: its diff compares the other source by text, and its display
 * name comes from the shared item helper.
 */
using System.Collections.Generic;

namespace MssqlMerge.Data
{
    public partial class DdlTrigger : TextProjectItem, IDiffSource
    {
        private string script;

        public DdlTrigger()
        {
            ProjectItemType = ProjectItemType.DdlTrigger;
        }

        List<DiffItem> IDiffSource.GetDiffItems(IDiffSource other, out bool hasChanges) =>
            GetDiffItemsByText(other, out hasChanges);

        string IDiffSource.GetDisplayName() => GetItemDisplayName();
    }
}
