/*
 * Command plumbing for view models: CanExecuteWithReason carries a yes-or-no answer with optional
 * deny and allow texts, and RelayCommand runs a supplied action when a WPF command source invokes
 * it. A RelayCommand built without a predicate is always executable. One built with a bool
 * predicate wraps each answer in a new CanExecuteWithReason that sets only CanExecute.
 * CanExecuteChanged is forwarded to CommandManager.RequerySuggested, so enabled state is refreshed
 * whenever WPF requeries and not by the command raising events.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace AccdbMerge.ViewModel
{
    /// <summary>
    /// Contains command execution result with denial explanation
    /// </summary>
    public class CanExecuteWithReason
    {
        /// <summary>
        /// Seventy-one shared instances declared without initializers, so each is null until
        /// assigned; RelayCommand.CanExecute treats a null result as denied.
        /// </summary>
        internal static CanExecuteWithReason Reason01;
        internal static CanExecuteWithReason Reason02;
        internal static CanExecuteWithReason Reason03;
        internal static CanExecuteWithReason Reason04;
        internal static CanExecuteWithReason Reason05;
        internal static CanExecuteWithReason Reason06;
        internal static CanExecuteWithReason Reason07;
        internal static CanExecuteWithReason Reason08;
        internal static CanExecuteWithReason Reason09;
        internal static CanExecuteWithReason Reason10;
        internal static CanExecuteWithReason Reason11;
        internal static CanExecuteWithReason Reason12;
        internal static CanExecuteWithReason Reason13;
        internal static CanExecuteWithReason Reason14;
        internal static CanExecuteWithReason Reason15;
        internal static CanExecuteWithReason Reason16;
        internal static CanExecuteWithReason Reason17;
        internal static CanExecuteWithReason Reason18;
        internal static CanExecuteWithReason Reason19;
        internal static CanExecuteWithReason Reason20;
        internal static CanExecuteWithReason Reason21;
        internal static CanExecuteWithReason Reason22;
        internal static CanExecuteWithReason Reason23;
        internal static CanExecuteWithReason Reason24;
        internal static CanExecuteWithReason Reason25;
        internal static CanExecuteWithReason Reason26;
        internal static CanExecuteWithReason Reason27;
        internal static CanExecuteWithReason Reason28;
        internal static CanExecuteWithReason Reason29;
        internal static CanExecuteWithReason Reason30;
        internal static CanExecuteWithReason Reason31;
        internal static CanExecuteWithReason Reason32;
        internal static CanExecuteWithReason Reason33;
        internal static CanExecuteWithReason Reason34;
        internal static CanExecuteWithReason Reason35;
        internal static CanExecuteWithReason Reason36;
        internal static CanExecuteWithReason Reason37;
        internal static CanExecuteWithReason Reason38;
        internal static CanExecuteWithReason Reason39;
        internal static CanExecuteWithReason Reason40;
        internal static CanExecuteWithReason Reason41;
        internal static CanExecuteWithReason Reason42;
        internal static CanExecuteWithReason Reason43;
        internal static CanExecuteWithReason Reason44;
        internal static CanExecuteWithReason Reason45;
        internal static CanExecuteWithReason Reason46;
        internal static CanExecuteWithReason Reason47;
        internal static CanExecuteWithReason Reason48;
        internal static CanExecuteWithReason Reason49;
        internal static CanExecuteWithReason Reason50;
        internal static CanExecuteWithReason Reason51;
        internal static CanExecuteWithReason Reason52;
        internal static CanExecuteWithReason Reason53;
        internal static CanExecuteWithReason Reason54;
        internal static CanExecuteWithReason Reason55;
        internal static CanExecuteWithReason Reason56;
        internal static CanExecuteWithReason Reason57;
        internal static CanExecuteWithReason Reason58;
        internal static CanExecuteWithReason Reason59;
        internal static CanExecuteWithReason Reason60;
        internal static CanExecuteWithReason Reason61;
        internal static CanExecuteWithReason Reason62;
        internal static CanExecuteWithReason Reason63;
        internal static CanExecuteWithReason Reason64;
        internal static CanExecuteWithReason Reason65;
        internal static CanExecuteWithReason Reason66;
        internal static CanExecuteWithReason Reason67;
        internal static CanExecuteWithReason Reason68;
        internal static CanExecuteWithReason Reason69;
        internal static CanExecuteWithReason Reason70;
        internal static CanExecuteWithReason Reason71;

        /// <summary>
        /// Gets permission to execute
        /// </summary>
        public bool CanExecute { get; set; }
        /// <summary>
        /// Gets reason for unsatisfied permission
        /// </summary>
        public string DenyReason { get; set; }
        /// <summary>
        /// Gets command performing restriction - in allowed case. 
        /// Used when command has certain conditions.
        /// </summary>
        public string AllowComment { get; set; }
    }

    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other objects by invoking delegates.
    /// </summary>
    public partial class RelayCommand : ICommand, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// _execute runs the action; _canExecute decides whether it may run and
        /// gives the reason text.
        /// </summary>
        readonly Action<object> _execute;
        /// <summary>
        /// Null when the one-argument constructor is used; CanExecute then always answers true.
        /// </summary>
        readonly Func<object, CanExecuteWithReason> _canExecute;
        readonly string _name;
        string _tooltip;

        /// <summary>
        /// Gets or sets command tooltip
        /// </summary>
        public string Tooltip
        {
            get { return _tooltip; }
            set { _tooltip = value; }
        }

        /// <summary>
        /// A line break, and a line break followed by an empty line, both as CRLF text.
        /// </summary>
        const string TooltipNewLine = "\r\n";
        const string TooltipNewBlock = "\r\n\r\n";

        /// <summary>
        /// Backing store for the explicitly implemented PropertyChanged event, which callers can
        /// subscribe to only through the INotifyPropertyChanged interface.
        /// </summary>
        PropertyChangedEventHandler _propertyChanged;

        public RelayCommand(Action<object> execute)
        {
            // execute must be non-null, since Execute calls it unchecked and a null delegate
            // throws NullReferenceException there.
            _execute = execute;
        }

        /// <summary>
        /// Overload for state-dependent enablement; WPF passes the predicate the same command
        /// parameter it later passes to Execute.
        /// </summary>
        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            // The bool predicate is captured and called on every query, and DenyReason and
            // AllowComment stay null in the wrapped result.
            _canExecute = p => new CanExecuteWithReason { CanExecute = canExecute(p) };
        }

        public bool CanExecute(object parameter)
        {
            // No predicate means always enabled; a null result from the predicate counts as
            // disabled rather than throwing.
            if (_canExecute == null)
                return true;
            var result = _canExecute(parameter);
            return result != null && result.CanExecute;
        }

        public void Execute(object parameter)
        {
            // Runs the action without consulting CanExecute; WPF command sources check CanExecute
            // themselves before invoking.
            _execute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are forwarded to RequerySuggested and not stored, so re-evaluation follows
            // WPF's requery cycle, which CommandManager.InvalidateRequerySuggested can force.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
    }
}
