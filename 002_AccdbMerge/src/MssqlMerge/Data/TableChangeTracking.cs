/*
 * Change tracking settings for one table: the owning table, whether cleanup runs automatically,
 * and the retention kept as text.
 */
using GarmeZo.Data;
using MessageFormatter;
using MssqlMerge.Data;

namespace MssqlMerge.Data
{
    public class TableChangeTracking : ProjectItemBase
    {
        internal Table OwnerTable { get; set; }
        internal bool IsAutoCleanup { get; set; }
        internal string RetentionText { get; set; }

        public TableChangeTracking()
        {
            ProjectItemType = ProjectItemType.TableChangeTracking;
        }
    }
}
