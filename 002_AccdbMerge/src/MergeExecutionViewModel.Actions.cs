/*
 * Runs a prepared merge model against the target connection and lets the user page through its
 * items and copy or save their scripts and results. The constructor sets up the view state and
 * hooks PropertyChanged. A change to IdentityInsert rebuilds the model through BuildModel, and a
 * change to RecordNo, IdentityInsert or HasIdentity refreshes the shown script and result.
 * OnClickCmdRun applies the items in order, optionally inside one transaction, and stores one
 * result text per item in _results, which ShowObject and AllResults read by the same index.
 * ConfirmAction can stop that loop through _cts.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using MssqlMerge.Data;

internal partial class MergeExecutionViewModel
{
	/// <summary>
	/// Asks the user; answering Cancel stops the merge that is running.
	/// </summary>
	public void ConfirmAction(bool canCancel, bool isWarning, string message)
	{
		MessageBoxResult answer = MessageBox.Show(
			message,
			AccdbMerge.App.ApplicationName,
			canCancel ? MessageBoxButton.OKCancel : MessageBoxButton.OK,
			isWarning ? MessageBoxImage.Warning : MessageBoxImage.Information);
		// Cancel only signals _cts, and the run loop stops before its next item. When no run is
		// active, _cts is null and nothing happens.
		if (canCancel && answer == MessageBoxResult.Cancel)
			_cts?.Cancel();
	}

	/// <summary>
	/// The command parameter comes from the view as the enum value or as its name.
	/// </summary>
	static T ParameterAs<T>(object parameter) where T : struct
	{
		// A boxed T is unboxed directly, and anything else is parsed by its text, so the string
		// "Next" gives NavigationTarget.Next.
		return parameter is T value ? value : (T)Enum.Parse(typeof(T), parameter.ToString());
	}

	/// <summary>
	/// Objects are numbered from 1.
	/// </summary>
	void OnClickCmdMove(object parameter)
	{
		// With no objects the constructor leaves RecordNo at 0, and no move is made.
		if (ObjectCount <= 0)
			return;
		switch (ParameterAs<NavigationTarget>(parameter))
		{
			case NavigationTarget.First:
				RecordNo = 1;
				break;
			case NavigationTarget.Previous:
				// Moves are clamped to 1..ObjectCount: with 5 objects, Previous from 1 stays at 1
				// and Next from 5 stays at 5.
				RecordNo = Math.Max(1, RecordNo - 1);
				break;
			case NavigationTarget.Next:
				RecordNo = Math.Min(ObjectCount, RecordNo + 1);
				break;
			case NavigationTarget.Last:
				RecordNo = ObjectCount;
				break;
		}
	}

	void OnClickCmdCopy(object parameter)
	{
		switch (ParameterAs<CopyType>(parameter))
		{
			case CopyType.ScriptClipboardCurrent:
				// A null text is replaced with an empty string because Clipboard.SetText rejects
				// null.
				Clipboard.SetText(ScriptText ?? string.Empty);
				break;
			case CopyType.ResultClipboardCurrent:
				Clipboard.SetText(ResultText ?? string.Empty);
				break;
			case CopyType.ScriptClipboardAll:
				Clipboard.SetText(AllScripts());
				break;
			case CopyType.ResultClipboardAll:
				Clipboard.SetText(AllResults());
				break;
			case CopyType.ScriptFileAll:
				SaveToFile(AllScripts(), "Script.sql", "SQL script (*.sql)|*.sql|All files (*.*)|*.*");
				break;
			case CopyType.ResultFileAll:
				SaveToFile(AllResults(), "Result.txt", "Text (*.txt)|*.txt|All files (*.*)|*.*");
				break;
		}
	}

	MergeModel _model;
	/// <summary>
	/// Holds one result per model item, at the same index; a null entry has not run and AllResults
	/// shows it as "not run".
	/// </summary>
	string[] _results;

	/// <summary>
	/// Builds the merge again when the identity option changes.
	/// </summary>
	internal Func<bool, MergeModel> BuildModel { get; set; }

	internal MergeExecutionViewModel(MergeModel model, ProjectOpenInfo targetOpenInfo, string targetTable, bool isDelete)
		: this(model, targetOpenInfo, new List<string> { targetTable }, isDelete)
	{
	}

	/// <summary>
	/// The target tables name the model's objects in order.
	/// </summary>
	internal MergeExecutionViewModel(MergeModel model, ProjectOpenInfo targetOpenInfo, List<string> targetTables, bool isDelete)
	{
		_model = model;
		Database = targetOpenInfo?.GetDisplayName();
		TargetOpenInfo = targetOpenInfo;
		TargetTables = targetTables;
		OtherTargetTableCount = targetTables.Count - 1;
		IsDelete = isDelete;
		ActionName = isDelete ? "Delete" : "Merge";
		ObjectCount = model.Items.Count;
		DataRowCount = model.StatementCount;
		_results = new string[model.Items.Count];
		IdentityInsert = true;
		WithTransaction = true;
		StopOnFirstError = true;
		IsNotStarted = true;
		// A model with no statements leaves Run disabled from the start.
		CanRunOrCancel = model.StatementCount > 0;
		CanClose = true;
		RunActionText = "Run";
		ExecutionStatus = DataRowCount + " row(s) to " + ActionName.ToLowerInvariant();
		// The handler is registered before RecordNo is assigned below, so it is already in place
		// for that assignment.
		PropertyChanged += (s, e) =>
		{
			if (e.PropertyName == nameof(IdentityInsert) && BuildModel != null)
			{
				// The rebuilt model replaces the one passed to the constructor and DataRowCount
				// follows it; ObjectCount and the _results array keep the sizes set above.
				_model = BuildModel(IdentityInsert);
				DataRowCount = _model.StatementCount;
			}
			if (e.PropertyName == nameof(RecordNo) || e.PropertyName == nameof(IdentityInsert)
				|| e.PropertyName == nameof(HasIdentity))
				ShowObject();
		};
		RecordNo = ObjectCount > 0 ? 1 : 0;
	}

	void ShowObject()
	{
		// RecordNo is 1-based, so 0 (no objects) or a value past ObjectCount leaves the shown
		// texts unchanged.
		if (RecordNo < 1 || RecordNo > ObjectCount)
			return;
		// Record 1 shows item 0 together with its stored result _results[0].
		ScriptText = _model.Items[(int)RecordNo - 1].BuildScript(null);
		ResultText = _results[RecordNo - 1];
	}

	string AllScripts()
	{
		// Scripts are separated by one blank line.
		return string.Join(Environment.NewLine + Environment.NewLine, _model.Items.Select(i => i.BuildScript(null)));
	}

	/// <summary>
	/// Each line reads "label: result", so a step labelled X that changed 3 rows gives "X: OK: 3
	/// row(s)"; an item of neither type gets an empty label.
	/// </summary>
	string AllResults()
	{
		// Each result is named by its own step: the model may hold more steps than target tables.
		return string.Join(Environment.NewLine, _results.Select((r, i) => ((_model.Items[i] as MergeModel.DiffStepBase)?.Label
			?? (_model.Items[i] as MergeModel.ScriptItem)?.Text.Split('\n')[0].Trim()) + ": " + (r ?? "not run")));
	}

	static void SaveToFile(string text, string fileName, string filter)
	{
		// If the user cancels the dialog, nothing is written.
		var dialog = new Microsoft.Win32.SaveFileDialog { FileName = fileName, Filter = filter, OverwritePrompt = true };
		if (dialog.ShowDialog() == true)
			File.WriteAllText(dialog.FileName, text);
	}

	/// <summary>
	/// The transaction is kept only when nothing failed, or when failures may pass.
	/// </summary>
	void OnClickCmdRun(object parameter)
	{
		// A merge runs only once per view model, because this file never sets IsNotStarted back to
		// true after clearing it below.
		if (!IsNotStarted)
			return;
		IsNotStarted = false;
		CanRunOrCancel = false;
		CanClose = false;
		ExecutionStatus = "Running...";
		// Each run gets a fresh token; the loop checks it before each item, so an item that is
		// already running still finishes.
		_cts = new CancellationTokenSource();
		try
		{
			using (var connection = TargetOpenInfo.OpenConnection())
			{
				// Without a transaction, nothing applied below can be rolled back.
				DbTransaction transaction = WithTransaction ? connection.BeginTransaction() : null;
				var context = new MergeModel.ScriptContext(connection, transaction);
				_model.SetStopOnError(StopOnFirstError);
				for (int i = 0; i < _model.Items.Count && !_cts.IsCancellationRequested; i++)
				{
					// These snapshots of the running totals turn this item's rows into a
					// difference: 10 before and 14 after gives "OK: 4 row(s)".
					int before = context.RowsAffected, errors = context.Errors.Count;
					try
					{
						_model.Items[i].Apply(context);
						// Errors that the context collected without throwing still mark the run as
						// failed and are appended to this item's result.
						_hasErrors |= context.Errors.Count > errors;
						_results[i] = "OK: " + (context.RowsAffected - before) + " row(s)"
							+ string.Concat(context.Errors.Skip(errors).Select(e => Environment.NewLine + "Error: " + e));
					}
					catch (DbException ex)
					{
						_hasErrors = true;
						_results[i] = "Error: " + ex.Message;
						// A thrown database error ends the loop only under StopOnFirstError; that
						// break also skips the counters below.
						if (StopOnFirstError)
							break;
					}
					_processedObjectCount = i + 1;
					_processedRowCount = context.RowsAffected;
				}
				if (transaction != null)
				{
					// A run that was cancelled without errors is committed, so the items applied
					// before the cancel are kept.
					if (_hasErrors && StopOnFirstError)
						transaction.Rollback();
					else
						transaction.Commit();
				}
			}
			// "Nothing was changed" applies only to the rollback case; errors under the other
			// settings report "Done with errors." and keep the applied items.
			ExecutionStatus = _hasErrors
				? (WithTransaction && StopOnFirstError ? "Failed; nothing was changed." : "Done with errors.")
				: "Done: " + _processedRowCount + " row(s) changed.";
		}
		catch (Exception ex) when (ex is DbException || ex is SqlExceptionWithOpenInfo || ex is InvalidOperationException)
		{
			// This catch takes failures of these three types raised outside the per-item catch,
			// such as opening the connection or committing. Any other type passes up once the
			// finally block has run.
			_hasErrors = true;
			ExecutionStatus = "Error: " + ex.Message;
		}
		finally
		{
			// Clearing the token turns a later Cancel answer in ConfirmAction into a no-op.
			_cts = null;
			CanClose = true;
			// Refreshes the current record so its newly stored result is shown.
			ShowObject();
		}
		// This runs only when no exception escaped, and only after the connection has been
		// disposed.
		AfterMergeAction?.Invoke();
	}
}
