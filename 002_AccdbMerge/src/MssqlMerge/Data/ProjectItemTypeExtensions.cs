/*
 * Gives an item type its plural label from ProjectItemLabels.ProjectItemLabelMap.
 */
namespace MssqlMerge.Data
{
    public static class ProjectItemTypeExtensions
    {
        public static string Pluralize(this ProjectItemType itemType) => ProjectItemLabels.ProjectItemLabelMap[itemType];
    }
}
