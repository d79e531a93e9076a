/*
 * Shows an unexpected error with its message and full details. Links copy them, open the log file,
 * or close, ignore or retry. Chosen tells the caller which link was used.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using AccdbMerge.Statistics;
using AccdbMerge.Common;
using GarmeZo.Updates;
using static GarmeZo.Updates.MssqlMerge;

namespace AccdbMerge
{
	public partial class UnknownErrorWindow : Window, IDialogWindow
	{
		readonly string title;
		readonly string message;
		readonly string details;

		public enum Choice
		{
			Close,
			Ignore,
			Retry,
		}

		/// <summary>
		/// Closing through the title bar leaves Close as the choice, so the app shuts down.
		/// </summary>
		public Choice Chosen { get; private set; } = Choice.Close;

		public UnknownErrorWindow(string title, string message, string details)
		{
			this.title = title;
			this.message = message;
			this.details = details;
			InitializeComponent();
			Title = title;
			MessageText.Text = message;
			DetailsBox.Text = details;
			HintText.Text = "The error was written to the log " + global::GarmeZo.Common.Log.FileName;
			// The copied text joins the title, message and details in that order, one per line.
			CopyLink.Click += (s, e) => Clipboard.SetText(this.title + System.Environment.NewLine + this.message
				+ System.Environment.NewLine + this.details);
			ReportLink.Click += (s, e) => System.Diagnostics.Process.Start(
				new System.Diagnostics.ProcessStartInfo(global::GarmeZo.Common.Log.FileName) { UseShellExecute = true });
			CloseLink.Click += (s, e) => Choose(Choice.Close);
			IgnoreLink.Click += (s, e) => Choose(Choice.Ignore);
			RetryLink.Click += (s, e) => Choose(Choice.Retry);
		}

		/// <summary>
		/// The details are the exception's ToString, so the stack trace and inner exceptions reach
		/// both the box and the clipboard.
		/// </summary>
		public UnknownErrorWindow(System.Exception exc)
			: this("Unexpected error - " + App.ApplicationName, exc.Message, exc.ToString())
		{
		}

		void Choose(Choice choice)
		{
			Chosen = choice;
			Close();
		}
	}
}
