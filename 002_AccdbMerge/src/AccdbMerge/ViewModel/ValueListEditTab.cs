namespace AccdbMerge.ViewModel
{
    using global::Dratelor;

    /// <summary>
    /// Tab that edits the list of values kept for one settings item.
    /// </summary>
    public class ValueListEditTab : TabBase
    {
        public ConfigSchema.Configitems Type { get; set; }

        public override string IconPath
        {
            get
            {
                return global::AccdbMerge.Resources.IconPaths.Instance.DiffProfile;
            }
        }
    }
}
