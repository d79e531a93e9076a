/*
 * Holds one message line in the progress list and raises change notifications for its text and its
 * error flag.
 */
using System.Runtime.CompilerServices;
using AccdbMerge.ViewModel;

namespace GarmeZo.ViewModel.Progress;

public class ProgressItem : ViewModelBase
{
	private string text;

	private bool isError;

	public string Text
	{
		get
		{
			return text;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			if (text == value)
			{
				return;
			}
			text = value;
			// Text longer than 10000 characters keeps its first 10000 and gains the suffix "
			// [...]", so a 12000-character message shows as 10006 characters.
			if (text != null && text.Length > 10000)
			{
				text = text.Substring(0, 10000) + " [...]";
			}
			RaisePropertyChanged("Text");
		}
	}

	public bool IsError
	{
		get
		{
			return isError;
		}
		set
		{
			if (isError != value)
			{
				isError = value;
				RaisePropertyChanged("IsError");
			}
		}
	}
}
