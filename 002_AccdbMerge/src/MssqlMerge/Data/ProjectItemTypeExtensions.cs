namespace MssqlMerge.Data
{
    /// <summary>
    /// Helpers called on a ProjectItemType value.
    /// </summary>
    public static class ProjectItemTypeExtensions
    {
        /// <summary>
        /// The plural label of the item type, for example "Stored Procedures" for Procedure or
        /// "Tables" for Tables.
        /// </summary>
        public static string Pluralize(this ProjectItemType itemType) => ProjectItemLabels.ProjectItemLabelMap[itemType];
    }
}
