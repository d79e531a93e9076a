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

	private WorkerState worker;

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
			// An equal value returns early, so setting the same action again never re-runs the
			// cancel or close handlers.
			if (progressAction == value)
			{
				return;
			}
			progressAction = value;
			RaisePropertyChanged("ProgressAction");
			// Only "Cancel" and "Close" trigger work; any other value is just stored and raised.
			if (progressAction == "Cancel")
			{
				// Written to the field rather than a setter, so the ButtonText change has to be
				// raised by hand next.
				buttonText = "請稍候，正在回朔變更 ... ";
				RaisePropertyChanged("ButtonText");
				// The handler runs before Wait, so it is invoked even while a worker is still
				// busy.
				onCancel?.Invoke();
				// Without a worker, Cancel only updates the text and invokes onCancel.
				if (worker != null)
				{
					Wait();
				}
			}
			else if (progressAction == "Close")
			{
				onClose?.Invoke();
			}
		}
	}

	public bool IsWaitingToClose => isWaitingToClose;

	public bool CanOpenLog => File.Exists(vp.St);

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
			// Created on first read and cached, so every binding shares one command.
			RelayCommand obj = cmdProgressClose;
			if (obj == null)
			{
				obj = new RelayCommand(delegate(object o)
				{
					// The parameter is cast to string: a non-string throws, and null is allowed.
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
			// Visible only while a worker is set.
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
					// Clipboard.SetText throws on a null string.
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
					// On .NET Framework this opens the file with its associated program.
					Process.Start(vp.St);
				});
				cmdOpenLog = obj;
			}
			return obj;
		}
	}

	private class LogState
	{
		private string text;

		private bool hasError;

		private StringBuilder builder;

		private Action onChanged;

		internal string Text { get; private set; }

		internal bool HasError { get; private set; }
	}
}
