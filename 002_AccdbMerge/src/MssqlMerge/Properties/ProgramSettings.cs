/*
 * Exposes a lazily created shared instance. Its DataDiffPluginSet property reads and writes the
 * same flag on AccdbMerge.Common.Settings.Instance, and it holds no state of its own.
 */
namespace MssqlMerge.Properties
{
    public class ProgramSettings
    {
        private static ProgramSettings instance;

        public static ProgramSettings Instance => instance ?? (instance = new ProgramSettings());

        /// <summary>
        /// Whether the custom data diff is offered.
        /// </summary>
        public bool DataDiffPluginSet
        {
            get => AccdbMerge.Common.Settings.Instance.DataDiffPluginSet;
            set => AccdbMerge.Common.Settings.Instance.DataDiffPluginSet = value;
        }
    }
}
