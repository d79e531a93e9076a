using System.Windows;
using System.Windows.Controls;
using AccdbMerge.Scripting;
using AccdbMerge.View;
using Microsoft.Win32;
using GarmeZo.View;

namespace AccdbMerge
{
	public static class ShowDialogFor
	{
		/// <summary>
		/// Stops a second dialog opening while one is shown.
		/// </summary>
		static bool isShowing = false;

		/// <summary>
		/// The window is the class named after the view model (with or without "Window"); while a dialog is shown,
		/// another gives null.
		/// </summary>
		public static bool? Show(object viewModel)
		{
			if (isShowing)
				return null;
			var name = viewModel.GetType().Name;
			var assembly = typeof(ShowDialogFor).Assembly;
			var windowType = assembly.GetType(typeof(ShowDialogFor).Namespace + "." + name + "Window")
				?? assembly.GetType(typeof(ShowDialogFor).Namespace + "." + name);
			if (windowType == null || !typeof(Window).IsAssignableFrom(windowType))
				throw new System.InvalidOperationException("No dialog window for " + name);
			var window = windowType.GetConstructor(new[] { viewModel.GetType() }) != null
				? (Window)System.Activator.CreateInstance(windowType, viewModel)
				: (Window)System.Activator.CreateInstance(windowType);
			if (window.DataContext == null)
				window.DataContext = viewModel;
			return Show(window);
		}

		/// <summary>While a dialog is shown, another gives null without showing.</summary>
		public static bool? Show(Window window)
		{
			if (isShowing)
				return null;
			isShowing = true;
			try
			{
				var main = Application.Current?.MainWindow;
				if (window.Owner == null && main != null && main != window && main.IsVisible)
					window.Owner = main;
				return window.ShowDialog();
			}
			finally
			{
				isShowing = false;
			}
		}
	}
}
