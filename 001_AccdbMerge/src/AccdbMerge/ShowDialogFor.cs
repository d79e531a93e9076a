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
	}
}
