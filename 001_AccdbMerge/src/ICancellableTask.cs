/*
 * Interfaces for cancellable tasks and for building commands.
 */
using System;
using System.Windows;

interface ICancellableTask
{
	void Dispose();
	void Cancel();
}

interface ICommandFactory
{
	void CreateCommand(Func<AccdbMerge.ViewModel.CanExecuteWithReason> canExecute, Action execute);
}
