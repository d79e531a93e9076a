namespace AccdbMerge
{
	/// <summary>
	/// Export helpers the main window imports.
	/// </summary>
	public static class ExportHelper
	{
	}
}
