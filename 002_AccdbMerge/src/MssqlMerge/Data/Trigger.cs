/*
 * A table or view trigger kept as a text item: its diff compares text, and its display name comes
 * from the shared helper. The item type follows ParentObject, and the parent name falls back to
 * ParentObjectName.
 */
using System.Collections.Generic;
using MssqlMerge.Data;

namespace MssqlMerge.Data
{
    public partial class Trigger : TextProjectItem, IDiffSource
    {
        public string ParentObjectName { get; internal set; }
        public string ParentObjectBracketName { get; internal set; }
        public bool IsUpdate { get; internal set; }
        public bool IsDelete { get; internal set; }
        public bool IsInsert { get; internal set; }
        public bool IsInsteadOf { get; internal set; }
        public bool IsDisabled { get; internal set; }

        /// <summary>
        /// Recomputed on each read, so a ParentObject that is not a View, null included, counts as
        /// a table trigger.
        /// </summary>
        public override ProjectItemType ProjectItemType =>
            ParentObject is View ? ProjectItemType.ViewTrigger : ProjectItemType.TableTrigger;

        public override string ParentName => base.ParentName ?? ParentObjectName;

        List<DiffItem> IDiffSource.GetDiffItems(IDiffSource other, out bool hasChanges) =>
            GetDiffItemsByText(other, out hasChanges);

        string IDiffSource.GetDisplayName() => GetItemDisplayName();
    }
}
