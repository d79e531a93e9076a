/*
 * Starts the WPF application: the main window is bound to the shared main-window view model, and
 * that view model gets the window as its View before zoom is applied and the message loop runs.
 * Saving settings turns file-system errors into a log entry and, if asked, a warning box.
 */
using System;
using System.IO;
using System.Windows;
using AccdbMerge.Common;
using GarmeZo.Common;

namespace AccdbMerge
{
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			var app = new App();
			var window = new MainWindow { DataContext = ViewModel.MainWindow.Instance };
			ViewModel.MainWindow.Instance.View = window;
			ViewModel.MainWindow.Instance.ApplyZoom();
			app.Run(window);
		}

		/// <summary>A failure is logged; with showError the user is told as well.</summary>
		public static void SaveSettings(bool showError)
		{
			// Only IO and access errors are caught; any other exception from Save reaches the
			// caller.
			try
			{
				Settings.Instance.Save();
			}
			catch (Exception exc) when (exc is IOException || exc is UnauthorizedAccessException)
			{
				Log.Write.Line(exc);
				if (showError)
					MessageBox.Show(exc.Message, "Settings not saved", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
		}
	}
}
