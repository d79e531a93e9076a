/*
 * Shared command that opens a help page through the shell, enabled only while settings hold a
 * non-blank help base address; a string parameter picks a page under that address.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using AccdbMerge.Common;

namespace AccdbMerge.ViewModel.GlobalCommands
{
    /// <summary>
    /// Shared help command
    /// </summary>
    public partial class HelpCommand : ICommand
    {
        static readonly ICommand _instance;
        EventHandler _canExecuteChanged;

        /// <summary>
        /// Gets the shared command instance
        /// </summary>
        public static ICommand Instance
        {
            get { return _instance; }
        }

        static HelpCommand()
        {
            _instance = new HelpCommand();
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers also join CommandManager.RequerySuggested, so WPF re-evaluates CanExecute
            // on its routine requery without this command raising anything.
            add { _canExecuteChanged += value; CommandManager.RequerySuggested += value; }
            remove { _canExecuteChanged -= value; CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return !String.IsNullOrWhiteSpace(Settings.Instance.Misc?.HelpBaseUrl);
        }

        public void Execute(object parameter)
        {
            Process.Start(new ProcessStartInfo(PageUrl(Settings.Instance.Misc.HelpBaseUrl, parameter))
                { UseShellExecute = true });
        }

        /// <summary>
        /// The help page: a page name given as the parameter goes after the base address.
        /// </summary>
        internal static string PageUrl(string baseUrl, object parameter)
        {
            // Slashes are trimmed on both sides of the join, so base docs/ with page /start gives
            // docs/start; a non-string or blank parameter returns the base unchanged.
            if (parameter is string page && !String.IsNullOrWhiteSpace(page))
                return baseUrl.TrimEnd('/') + "/" + page.TrimStart('/');
            return baseUrl;
        }
    }
}
