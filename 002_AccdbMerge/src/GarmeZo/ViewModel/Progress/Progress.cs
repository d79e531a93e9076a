/*
 * Acts as the view model of a progress panel that workers report into. LoadAll marks a worker as
 * running, Load appends each message to both the bound item list and a text log, and Close ends
 * the run. Save writes the collected log at error or info level. The panel's button sets
 * ProgressAction: Cancel calls onCancel and, while a worker runs, cancels the token and waits for
 * the worker's Close; Close calls onClose. LoadAll, Load, Remove and Close apply their changes on
 * the UI thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using GarmeZo;
using GarmeZo.Utils;
using AccdbMerge.ViewModel;

namespace GarmeZo.ViewModel.Progress;

public partial class Progress : ViewModelBase, IProjectActions
{
	private LogState logState;

	private string progressAction;

	private string buttonText;

	private bool isWaitingToClose;

	/// <summary>
	/// Null when no worker is running; any other state shows the progress bar through
	/// ProgressVisibility.
	/// </summary>
	private WorkerState? worker;

	private ObservableCollection<ProgressItem> progressItems;

	private string statusText;

	private RelayCommand cmdProgressClose;

	private CancellationTokenSource cancellationTokenSource;

	private Action onCancel;

	private Action onClose;

	private RelayCommand cmdCopyAll;

	private RelayCommand cmdOpenLog;

	public string ProgressAction
	{
		get
		{
			return progressAction;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			if (progressAction == value)
			{
				return;
			}
			progressAction = value;
			RaisePropertyChanged("ProgressAction");
			// Cancel replaces the button text with a wait notice. If a worker is running, it also
			// cancels that worker and waits for its Close.
			if (progressAction == "Cancel")
			{
				buttonText = "請稍候，正在回朔變更 ... ";
				RaisePropertyChanged("ButtonText");
				onCancel?.Invoke();
				if (worker != null)
				{
					Wait();
				}
			}
			else if (progressAction == "Close")
			{
				// The owner does the actual closing through onClose.
				onClose?.Invoke();
			}
		}
	}

	public bool IsWaitingToClose => isWaitingToClose;

	/// <summary>
	/// Checked against the file system on each read; Save raises its change after writing the log.
	/// </summary>
	public bool CanOpenLog => System.IO.File.Exists(ErrorLog.FullFilePath);

	public ObservableCollection<ProgressItem> ProgressItems
	{
		get
		{
			return progressItems;
		}
		set
		{
			progressItems = value;
		}
	}

	public ICommand CmdProgressClose
	{
		get
		{
			RelayCommand obj = cmdProgressClose;
			if (obj == null)
			{
				// Created on first read and reused afterwards. The command parameter is cast to
				// string and set as ProgressAction, so only Cancel or Close have any effect.
				obj = new RelayCommand(delegate(object o)
				{
					ProgressAction = (string)o;
				});
				cmdProgressClose = obj;
			}
			return obj;
		}
	}

	public Visibility ProgressVisibility
	{
		get
		{
			if (worker != null)
			{
				return Visibility.Visible;
			}
			return Visibility.Collapsed;
		}
	}

	public ICommand CmdCopyAll
	{
		get
		{
			RelayCommand obj = cmdCopyAll;
			if (obj == null)
			{
				obj = new RelayCommand(delegate
				{
					Clipboard.SetText(AllMessages);
				});
				cmdCopyAll = obj;
			}
			return obj;
		}
	}

	public ICommand CmdOpenLog
	{
		get
		{
			RelayCommand obj = cmdOpenLog;
			if (obj == null)
			{
				obj = new RelayCommand(delegate
				{
					// UseShellExecute opens the log with the program the system associates with
					// its file type.
					Process.Start(new ProcessStartInfo(ErrorLog.FullFilePath) { UseShellExecute = true });
				});
				cmdOpenLog = obj;
			}
			return obj;
		}
	}

	/// <summary>
	/// Collects every message line into one text and remembers whether any line was an error;
	/// onChanged runs after each append.
	/// </summary>
	private class LogState
	{
		private string text;

		private bool hasError;

		private StringBuilder builder;

		private Action onChanged;

		internal string Text { get; private set; }

		internal bool HasError { get; private set; }

		internal LogState(Action onChanged)
		{
			builder = new StringBuilder();
			Text = string.Empty;
			this.onChanged = onChanged;
		}

		internal void Append(string line, bool isError)
		{
			builder.AppendLine(line);
			// Text is rebuilt from the whole builder on every append, and HasError, once set, is
			// never cleared.
			Text = builder.ToString();
			if (isError)
			{
				HasError = true;
			}
			onChanged?.Invoke();
		}
	}

	public Progress(CancellationTokenSource cancellationTokenSource = null, Action onCancel = null, Action onClose = null)
	{
		this.cancellationTokenSource = cancellationTokenSource;
		this.onCancel = onCancel;
		this.onClose = onClose;
		progressItems = new ObservableCollection<ProgressItem>();
		// Each appended line raises AllMessages, so bound views refresh the log text.
		logState = new LogState(delegate
		{
			RaisePropertyChanged("AllMessages");
		});
		buttonText = "Cancel";
	}

	public string ButtonText
	{
		get
		{
			return buttonText;
		}
		set
		{
			buttonText = value;
			RaisePropertyChanged("ButtonText");
		}
	}

	public string StatusText
	{
		get
		{
			return statusText;
		}
		set
		{
			statusText = value;
			RaisePropertyChanged("StatusText");
		}
	}

	public string AllMessages => logState.Text;

	/// <summary>
	/// The panel then waits for the worker's Close and closes itself.
	/// </summary>
	private void Wait()
	{
		// The state passes through CancellationRequested to WaitingToClose. With no token source,
		// only the state changes, and the panel still waits for Close.
		worker = WorkerState.CancellationRequested;
		cancellationTokenSource?.Cancel();
		worker = WorkerState.WaitingToClose;
		isWaitingToClose = true;
		RaisePropertyChanged("IsWaitingToClose");
	}

	public void LoadAll(bool reload = false)
	{
		OnUiThread(delegate
		{
			// Starting a run clears any pending wait and the last action. Without this, the
			// setter's same-value check would ignore a second Cancel.
			worker = WorkerState.Running;
			isWaitingToClose = false;
			progressAction = null;
			ButtonText = "Cancel";
			RaisePropertyChanged("IsWaitingToClose");
			RaisePropertyChanged("ProgressVisibility");
		});
	}

	/// <summary>
	/// isError marks the line as an error.
	/// </summary>
	public void Load(string name, bool isError = false)
	{
		OnUiThread(delegate
		{
			progressItems.Add(new ProgressItem
			{
				Text = name,
				IsError = isError
			});
			// Each message goes to the bound list and to the log text, and StatusText shows the
			// latest one.
			logState.Append(name, isError);
			StatusText = name;
		});
	}

	public void Remove(string name)
	{
		OnUiThread(delegate
		{
			// Walks backward so that RemoveAt skips no element; every item with matching text is
			// removed, and none if nothing matches.
			for (int i = progressItems.Count - 1; i >= 0; i--)
			{
				if (progressItems[i].Text == name)
				{
					progressItems.RemoveAt(i);
				}
			}
		});
	}

	public void Save()
	{
		// One log entry holds all the messages, at error level if any line was an error and at
		// info level otherwise.
		GarmeZo.Common.Log.Write.Line(logState.HasError ? GarmeZo.Common.Log.Level.E : GarmeZo.Common.Log.Level.I, logState.Text);
		RaisePropertyChanged("CanOpenLog");
	}

	/// <summary>
	/// A panel whose cancel was waiting closes now; otherwise it stays open with its messages.
	/// </summary>
	public void Close()
	{
		OnUiThread(delegate
		{
			// A null worker hides the progress bar, and a later Cancel then no longer waits.
			worker = null;
			ButtonText = "Close";
			RaisePropertyChanged("ProgressVisibility");
			if (isWaitingToClose)
			{
				isWaitingToClose = false;
				RaisePropertyChanged("IsWaitingToClose");
				onClose?.Invoke();
			}
		});
	}

	public void Reset()
	{
	}

	/// <summary>
	/// Workers report from their own threads; the bound collection is changed on the UI thread.
	/// </summary>
	private static void OnUiThread(Action action)
	{
		System.Windows.Threading.Dispatcher dispatcher = Application.Current?.Dispatcher;
		// With no application dispatcher, or when already on its thread, the action runs directly;
		// otherwise Invoke blocks the caller until the UI thread has run it.
		if (dispatcher == null || dispatcher.CheckAccess())
		{
			action();
		}
		else
		{
			dispatcher.Invoke(action);
		}
	}
}

/// <summary>
/// The error log the progress panel checks for and opens.
/// </summary>
internal static class ErrorLog
{
	internal static string FullFilePath => GarmeZo.Common.Log.FileName;
}
