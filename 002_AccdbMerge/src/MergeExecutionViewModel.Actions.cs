using System;
using System.Windows;

/// <summary>
/// The window's actions: the confirmation question, moving between objects, copying and running.
/// </summary>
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
		if (canCancel && answer == MessageBoxResult.Cancel)
			_cts?.Cancel();
	}

	/// <summary>
	/// The command parameter comes from the view as the enum value or as its name.
	/// </summary>
	static T ParameterAs<T>(object parameter) where T : struct
	{
		return parameter is T value ? value : (T)Enum.Parse(typeof(T), parameter.ToString());
	}

	/// <summary>
	/// Moves to the first, previous, next or last object; objects are numbered from 1.
	/// </summary>
	void OnClickCmdMove(object parameter)
	{
		if (ObjectCount <= 0)
			return;
		switch (ParameterAs<NavigationTarget>(parameter))
		{
			case NavigationTarget.First:
				RecordNo = 1;
				break;
			case NavigationTarget.Previous:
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

	/// <summary>
	/// Copies the current object's script or result to the clipboard.
	/// </summary>
	void OnClickCmdCopy(object parameter)
	{
		switch (ParameterAs<CopyType>(parameter))
		{
			case CopyType.ScriptClipboardCurrent:
				Clipboard.SetText(ScriptText ?? string.Empty);
				break;
			case CopyType.ResultClipboardCurrent:
				Clipboard.SetText(ResultText ?? string.Empty);
				break;
			default:
				// Copying all objects reads the script and result caches, which have no reading
				// members yet.
				throw new NotImplementedException("MergeExecutionViewModel: copying all objects is not written yet.");
		}
	}

	/// <summary>
	/// Running the script on the target belongs to the data merge, which is not written yet.
	/// </summary>
	void OnClickCmdRun(object parameter)
	{
		throw new NotImplementedException("MergeExecutionViewModel: running the merge script is not written yet.");
	}
}
