namespace MssqlMerge.Data
{
    /// <summary>
    /// The key that identifies a diff tab, so that one pair of objects opens one tab.
    /// </summary>
    public static class Diffkey
    {
        /// <summary>
        /// A diff key given by the opener (the objects' full names) is the key itself.
        /// </summary>
        public static string CreateTextDiffTabkey(ProjectItemType itemType, string name,
            AccdbMerge.ViewModel.CompareSelectedNames selectedNames, string diffkey = null)
        {
            if (diffkey != null)
                return diffkey;
            if (selectedNames == null)
                return name;

            // For example, type 3 with SQL Server and names A and B gives "3-is-A-B", which
            // becomes "view-3-is-A-B" for view types.
            string rdbmsCode = Dratelor.ModelDiff.Rdbms == Dratelor.RdbmsType.SQLSERVER ? "is" : "pg";
            string output = $"{(int)itemType}-{rdbmsCode}-{selectedNames.Name1}-{selectedNames.Name2}";
            switch (itemType)
            {
                case ProjectItemType.ViewSql:
                case ProjectItemType.ViewsDbo:
                case ProjectItemType.ViewsDefn:
                    return $"view-{output}";
                case ProjectItemType.Triggers:
                    return $"trigger-{output}";
                case ProjectItemType.StoredProcsDbo:
                case ProjectItemType.StoredProcsSql:
                case ProjectItemType.StoredProcsDefn:
                case ProjectItemType.StoredProcText:
                    return $"proc-{output}";
                case ProjectItemType.TablesStructText:
                case ProjectItemType.TablesStructure:
                    // Structure and text tabs for the same pair map to one key.
                    return CreateTabkey(ProjectItemType.TablesStructText, selectedNames.Name1, selectedNames.Name2);
                default:
                    return $"table-{output}";
            }
        }

        public static string CreateDiffkey(ProjectItemType itemType, string leftName, string rightName)
        {
            return $"{itemType}-{leftName}-{rightName}";
        }

        /// <summary>
        /// The same key as CreateDiffkey, under the name the text diff tab uses.
        /// </summary>
        public static string CreateTabkey(ProjectItemType itemType, string leftName, string rightName)
        {
            return CreateDiffkey(itemType, leftName, rightName);
        }
    }
}
