namespace MssqlMerge.Data
{
    /// <summary>
    /// Builds the key that identifies a diff tab in the tab collection from the item type and the
    /// names on both sides, so that one pair of objects opens one tab.
    /// </summary>
    internal static class Diffkey
    {
        internal static string CreateDiffkey(ProjectItemType itemType, string leftName, string rightName)
        {
            return $"{itemType}-{leftName}-{rightName}";
        }

        /// <summary>
        /// The same key as CreateDiffkey, under the name the text diff tab uses.
        /// </summary>
        internal static string CreateTabkey(ProjectItemType itemType, string leftName, string rightName)
        {
            return CreateDiffkey(itemType, leftName, rightName);
        }
    }
}
