using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using GarmeZo.View;
using System.Windows.Controls.Primitives;

namespace AccdbMerge.View
{
	public static partial class FocusExtension
	{
		/// <summary>
		/// Attached bool, default false; the change callback does the work.
		/// </summary>
		public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusExtension), new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));
	}

	public class FindView : UserControl
	{
		internal TextBox SearchBox;
	}
}
