namespace AccdbMerge
{
	/// <summary>
	/// Window or view model that is shown as a dialog.
	/// </summary>
	public interface IDialogWindow
	{
	}
}
