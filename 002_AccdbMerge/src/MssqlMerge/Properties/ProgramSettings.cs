namespace MssqlMerge.Properties
{
    /// <summary>
    /// Settings of the running program, read from the settings file.
    /// </summary>
    public class ProgramSettings
    {
        private static ProgramSettings instance;

        public static ProgramSettings Instance => instance ?? (instance = new ProgramSettings());

        /// <summary>
        /// Whether the custom data diff is offered; kept in the settings file, on from the first
        /// start.
        /// </summary>
        public bool DataDiffPluginSet
        {
            get => AccdbMerge.Common.Settings.Instance.DataDiffPluginSet;
            set => AccdbMerge.Common.Settings.Instance.DataDiffPluginSet = value;
        }
    }
}
