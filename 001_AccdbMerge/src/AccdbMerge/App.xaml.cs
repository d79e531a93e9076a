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
		/// <summary>
		/// Lock object shared across the whole application.
		/// </summary>
		static object syncLock;
		/// <summary>
		/// Makes first-activation work run only once.
		/// </summary>
		bool isFirstActivation = true;
	}
}
