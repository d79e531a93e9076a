using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace GarmeZo.Utils;

public partial class AutoScrollHandler : DependencyObject, IDisposable
{
	public static readonly DependencyProperty ItemsSourceProperty;

	private ListBox listBox;

	/// <summary>
	/// This is a CLR wrapper only: bindings set the dependency property directly, so keep logic out
	/// of these accessors.
	/// </summary>
	public IEnumerable ItemsSource
	{
		get
		{
			return (IEnumerable)GetValue(ItemsSourceProperty);
		}
		set
		{
			SetValue(ItemsSourceProperty, value);
		}
	}
}
