/*
 * Runs an editable script against the left or right database of the current state. The status line
 * reports either how many batches ran or the database error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MssqlMerge.Data;
using GarmeZo.Data;

namespace AccdbMerge
{
	/// <summary>Batches split at GO lines run in one transaction unless AutoCommitCheck says each commits by itself.</summary>
	public partial class RunScriptWindow : Window, IDialogWindow
	{
		DiffSession session;
		bool isRunning;
		Action onClosed;

		public RunScriptWindow(string script)
		{
			Owner = Application.Current?.MainWindow;
			InitializeComponent();
			ScriptEditor.Text = script ?? string.Empty;
			// Right is the default target; left is chosen only when no right side is loaded, and a
			// side that is not loaded can't be picked.
			RightOption.IsChecked = true;
			LeftOption.IsEnabled = AppState.Instance.Left != null;
			RightOption.IsEnabled = AppState.Instance.Right != null;
			if (AppState.Instance.Right == null)
				LeftOption.IsChecked = true;
		}

		void OnRun(object sender, RoutedEventArgs e)
		{
			// Ignores a second Run while one is in progress; the flag is reset in finally, even
			// after an error.
			if (isRunning)
				return;
			var project = LeftOption.IsChecked == true ? AppState.Instance.Left : AppState.Instance.Right;
			if (project == null)
				return;
			isRunning = true;
			try
			{
				var model = MergeModel.ForScript(ScriptEditor.Text);
				// The connection is opened for this run only and is disposed once Apply returns or
				// throws.
				using (var connection = project.OpenInfo.OpenConnection())
					model.Apply(connection, AutoCommitCheck.IsChecked != true);
				StatusText.Text = model.Items.Count + " batch(es) run on " + project.OpenInfo.GetDisplayName() + ".";
			}
			catch (Exception ex) when (ex is DbException || ex is SqlExceptionWithOpenInfo)
			{
				// Only database errors are shown here; any other exception goes on to the app's
				// unhandled-error dialog.
				StatusText.Text = "Error: " + ex.Message;
			}
			finally
			{
				isRunning = false;
			}
		}

		void OnClose(object sender, RoutedEventArgs e)
		{
			Close();
			onClosed?.Invoke();
		}
	}
}
