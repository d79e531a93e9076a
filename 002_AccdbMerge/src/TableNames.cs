/*
 * Holds a settable source name and a settable target name.
 */
using System.Windows.Forms;

internal class TableNames
{
	private string sourceName;

	private string targetName;

	internal string SourceName { get; set; }

	internal string TargetName { get; set; }
}
