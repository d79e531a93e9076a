using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AccdbMerge.Statistics;
using AccdbMerge.Common;
using GarmeZo.Updates;
using static GarmeZo.Updates.MssqlMerge;

namespace AccdbMerge
{
	public class UnknownErrorWindow : Window, IDialogWindow
	{
		/// <summary>
		/// Fixed when the window is built.
		/// </summary>
		readonly string title;
		readonly string message;
		readonly string details;

		internal TextBlock MessageText;
		internal TextBlock DetailsText;
		internal Hyperlink CopyLink;
		internal Hyperlink CloseLink;
		internal TextBox DetailsBox;
		internal TextBlock HintText;
		internal Hyperlink ReportLink;
		internal Hyperlink RetryLink;
		internal Hyperlink IgnoreLink;
	}
}
