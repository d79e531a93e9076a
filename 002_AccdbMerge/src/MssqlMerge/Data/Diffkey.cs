namespace MssqlMerge.Data
{
    /// <summary>
    /// Builds the key that identifies a diff tab in the tab collection from the item type and the
    /// names on both sides, so that one pair of objects opens one tab.
    /// </summary>
    public static class Diffkey
    {
        /// <summary>
        /// Key for the Diffkey that uniquely identifies a text diff tab in the tab collection.
        /// Different versions of the diff and use cases may require opening several tables
        /// for the same Table name. A diff key given by the opener (the objects' full names) is
        /// the key itself.
        /// </summary>
        public static string CreateTextDiffTabkey(ProjectItemType ProjectItemType, string Name, AccdbMerge.ViewModel.CompareSelectedNames SelectedNames, string diffkey = null)
        {
            if (diffkey != null)
            {
                return diffkey;
            }

            if (SelectedNames == null)
            {
                return Name;
            }

            // The key combines item type, mode, and both names. For example, type 3 with
            // SQL Server and names A and B gives "3-is-A-B", which becomes "view-3-is-A-B"
            // for view types.
            string lkeymode = Dratelor.ModelDiff.Coreflow == Dratelor.RdbmsType.SQLSERVER ? "is" : "pg";
            string lkeyleft = SelectedNames.Name1;
            string lkeyright = SelectedNames.Name2;

            int itemType = (int)ProjectItemType;

            string key = $"{itemType}-{lkeymode}-{lkeyleft}-{lkeyright}";

            string output = key;
            switch (ProjectItemType)
            {
                case MssqlMerge.Data.ProjectItemType.ViewSql:
                case MssqlMerge.Data.ProjectItemType.ViewsDbo:
                case MssqlMerge.Data.ProjectItemType.ViewsDefn:
                    {
                        return $"view-{output}";
                    }
                case MssqlMerge.Data.ProjectItemType.Triggers:
                    {
                        return $"trigger-{output}";
                    }
                case MssqlMerge.Data.ProjectItemType.StoredProcsDbo:
                case MssqlMerge.Data.ProjectItemType.StoredProcsSql:
                case MssqlMerge.Data.ProjectItemType.StoredProcsDefn:
                case MssqlMerge.Data.ProjectItemType.StoredProcText:
                    {
                        return $"proc-{output}";
                    }
                case MssqlMerge.Data.ProjectItemType.TablesStructText:
                case MssqlMerge.Data.ProjectItemType.TablesStructure:
                    {
                        // Both table types share a key built from TablesStructText, so
                        // structure and text tabs for the same pair map to one key.
                        return MssqlMerge.Data.Diffkey.CreateTabkey(ProjectItemType.TablesStructText,
                            SelectedNames.Name1, SelectedNames.Name2);
                    }
                case MssqlMerge.Data.ProjectItemType.TableData:
                // TableData and any item type not listed fall back to the "table-" prefix.
                default:
                    {
                        return $"table-{output}";
                    }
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
