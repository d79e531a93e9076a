namespace MssqlMerge.Properties
{
    /// <summary>
    /// Settings of the running program that are not stored in the settings file.
    /// </summary>
    public class ProgramSettings
    {
        private static ProgramSettings instance;

        public static ProgramSettings Instance => instance ?? (instance = new ProgramSettings());

        /// <summary>
        /// Whether the custom data diff is offered; it is part of the program, so it starts on.
        /// </summary>
        public bool DataDiffPluginSet { get; set; } = true;
    }
}
