/*
 * Routes every unhandled exception to the log and, for errors on the UI thread, shows
 * UnknownErrorWindow. On the first activation it asks the update server for a newer release and
 * opens a what's new tab for it. A UI-thread error is marked handled, so the app ends only when
 * the user picks Close or Retry; Retry first starts a fresh process. Settings are saved when a
 * newer version is recorded and again on exit.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using AccdbMerge.View;
using System.Windows.Interop;
using Microsoft.VisualBasic;
using System.Runtime.Serialization.Json;
using LargeXlsx;
using GarmeZo.Data;
using GarmeZo.Updates;
using GarmeZo.View;

namespace AccdbMerge
{
	public class App : Application
	{
		static object syncLock;
		/// <summary>
		/// Cleared on the first OnActivated, so the update check runs once per process even though
		/// activation is raised every time the window regains focus.
		/// </summary>
		bool isFirstActivation = true;

		/// <summary>An error that nothing else handled is logged and shown in the UnknownErrorWindow.</summary>
		public App()
		{
			DispatcherUnhandledException += OnDispatcherUnhandledException;
			System.AppDomain.CurrentDomain.UnhandledException += (s, e) =>
				global::GarmeZo.Common.Log.Write.Line(e.ExceptionObject as System.Exception);
			// SetObserved marks the task fault as handled once it is logged, so the runtime takes
			// no further action on it.
			System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, e) =>
			{
				global::GarmeZo.Common.Log.Write.Line(e.Exception);
				e.SetObserved();
			};
		}

		void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			global::GarmeZo.Common.Log.Write.Line(e.Exception);
			// Handled keeps WPF from ending the app; the choice made in the dialog below decides
			// whether it ends.
			e.Handled = true;
			var window = new UnknownErrorWindow(e.Exception);
			if (MainWindow != null && MainWindow.IsVisible)
				window.Owner = MainWindow;
			window.ShowDialog();
			// Retry launches a new instance of the same executable; both Retry and Close then shut
			// this one down, while Ignore leaves it running.
			if (window.Chosen == UnknownErrorWindow.Choice.Retry)
				System.Diagnostics.Process.Start(System.Environment.ProcessPath);
			if (window.Chosen != UnknownErrorWindow.Choice.Ignore)
				Shutdown();
		}

		/// <summary>
		/// On the first activation, when update checks are on, a version newer than the one last
		/// reported opens the what's new tab.
		/// </summary>
		protected override void OnActivated(System.EventArgs e)
		{
			base.OnActivated(e);
			if (!isFirstActivation)
				return;
			isFirstActivation = false;
			var misc = Common.Settings.Instance.Misc;
			var current = typeof(App).Assembly.GetName().Version?.ToString();
			// Returns early when settings are missing, checks are off, nothing newer is reported,
			// or that version was already shown, so each new version opens the tab once.
			if (misc == null || !misc.CheckForUpdates
				|| !UpdateServer.TryGetNewerVersion(ProductInfo.ProductName, current, out var version,
					out var releaseDate, out var whatsNew, out var downloadLink, out var whatsNewLink)
				|| version == misc.CheckForUpdatesVerifiedVersion)
				return;
			misc.CheckForUpdatesVerifiedVersion = version;
			Program.SaveSettings(false);
			MainPage.OpenTab(new ViewModel.WhatsNewTab(new ViewModel.WhatsNewTab.OpenArg { UpdatesResult = new UpdatesResult
			{
				VersionText = version, ReleaseDateText = releaseDate, WhatsNew = whatsNew, DownloadLink = downloadLink,
				WhatsNewLink = whatsNewLink,
			} }));
		}

		protected override void OnExit(ExitEventArgs e)
		{
			Program.SaveSettings(false);
			base.OnExit(e);
		}

		public static App AppInst => (App)Current;

		/// <summary>Name given to database connections and shown as the caption of messages.</summary>
		public static string ApplicationName => ProductInfo.ProductName;

		/// <summary>Position in the recent list of the pair opened last.</summary>
		public static int RecentIndex { get; set; }

		public ViewModel.MainWindow MainPage => ViewModel.MainWindow.Instance;

		internal ColumnOptions ExportOptions { get; set; }

		public void ExecuteInMainThread(System.Action action)
		{
			// Invoke blocks until the action has run on the UI thread; called from the UI thread,
			// it runs the action at once.
			Dispatcher.Invoke(action);
		}

		public void Warning(string message)
		{
			MessageBox.Show(MainWindow, message, ApplicationName, MessageBoxButton.OK, MessageBoxImage.Warning);
		}
	}
}
