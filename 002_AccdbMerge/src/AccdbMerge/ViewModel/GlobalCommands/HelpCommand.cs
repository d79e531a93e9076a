using System;
using System.Windows.Input;

namespace AccdbMerge.ViewModel.GlobalCommands
{
    /// <summary>
    /// Shared help command
    /// </summary>
    public partial class HelpCommand : ICommand
    {
        /// <summary>
        /// One shared instance; readonly and static, so it can only be set in a static initializer.
        /// </summary>
        static readonly ICommand _instance;
        /// <summary>
        /// Kept per instance even though callers share Instance, so all subscribers are attached to
        /// the one object.
        /// </summary>
        EventHandler _canExecuteChanged;

        /// <summary>
        /// Gets the shared command instance
        /// </summary>
        public static ICommand Instance
        {
            get { return _instance; }
        }
    }
}
