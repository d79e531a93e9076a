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
	/// <summary>
	/// Runs a script (the definitions of the selected objects, or what the user writes) on the
	/// side chosen, batch by batch (batches split at GO lines), in one transaction unless
	/// AutoCommitCheck says each batch commits by itself.
	/// </summary>
	public partial class RunScriptWindow : Window, IDialogWindow
	{
		DiffSession session;
		/// <summary>
		/// Set while a script runs, so a second run cannot start.
		/// </summary>
		bool isRunning;
		Action onClosed;

		public RunScriptWindow(string script)
		{
			Owner = Application.Current?.MainWindow;
			InitializeComponent();
			ScriptEditor.Text = script ?? string.Empty;
			RightOption.IsChecked = true;
			LeftOption.IsEnabled = AppState.Instance.Left != null;
			RightOption.IsEnabled = AppState.Instance.Right != null;
			if (AppState.Instance.Right == null)
				LeftOption.IsChecked = true;
		}

		/// <summary>
		/// The batches of a script: the text between lines holding only GO.
		/// </summary>
		internal static List<string> Batches(string script)
		{
			return Regex.Split(script ?? string.Empty, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase)
				.Where(b => !string.IsNullOrWhiteSpace(b)).Select(b => b.Trim()).ToList();
		}

		void OnRun(object sender, RoutedEventArgs e)
		{
			if (isRunning)
				return;
			var project = LeftOption.IsChecked == true ? AppState.Instance.Left : AppState.Instance.Right;
			if (project == null)
				return;
			isRunning = true;
			int done = 0;
			try
			{
				using (var connection = project.OpenInfo.OpenConnection())
				{
					DbTransaction transaction = AutoCommitCheck.IsChecked == true ? null : connection.BeginTransaction();
					try
					{
						foreach (var batch in Batches(ScriptEditor.Text))
						{
							using (var command = connection.CreateCommand())
							{
								command.CommandText = batch;
								command.Transaction = transaction;
								command.ExecuteNonQuery();
							}
							done++;
						}
						transaction?.Commit();
					}
					catch
					{
						transaction?.Rollback();
						throw;
					}
				}
				StatusText.Text = done + " batch(es) run on " + project.OpenInfo.GetDisplayName() + ".";
			}
			catch (Exception ex) when (ex is DbException || ex is SqlExceptionWithOpenInfo)
			{
				StatusText.Text = "Error in batch " + (done + 1) + ": " + ex.Message;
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
