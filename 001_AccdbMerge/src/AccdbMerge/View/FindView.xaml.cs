/*
 * Holds FindView and the IsFocused attached property. Setting that property to true through a
 * binding moves keyboard focus to the element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using GarmeZo.View;
using System.Windows.Controls.Primitives;

namespace AccdbMerge.View
{
	public static partial class FocusExtension
	{
		public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.RegisterAttached("IsFocused", typeof(bool), typeof(FocusExtension), new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

		public static bool GetIsFocused(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsFocusedProperty);
		}

		public static void SetIsFocused(DependencyObject obj, bool value)
		{
			obj.SetValue(IsFocusedProperty, value);
		}

		private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Only a change to true gives focus; the value must return to false before another
			// true can raise the callback again.
			if ((bool)e.NewValue && d is UIElement element)
				element.Focus();
		}
	}

	public partial class FindView : UserControl
	{
		public FindView()
		{
			InitializeComponent();
		}
	}
}
