/*
 * Scrolls a ListBox to its last item whenever items are added to its source. The constructor binds
 * the handler's ItemsSource to the list box's ItemsSource. When the source is replaced, the change
 * callback moves the CollectionChanged subscription from the old collection to the new one.
 * Dispose clears that binding.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GarmeZo.Utils;

public partial class AutoScrollHandler : DependencyObject, IDisposable
{
	public static readonly DependencyProperty ItemsSourceProperty;

	private ListBox listBox;

	static AutoScrollHandler()
	{
		ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AutoScrollHandler),
			new PropertyMetadata(null, OnItemsSourceChanged));
	}

	public AutoScrollHandler(ListBox listBox)
	{
		this.listBox = listBox;
		BindingOperations.SetBinding(this, ItemsSourceProperty, new Binding("ItemsSource") { Source = listBox });
	}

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

	private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		AutoScrollHandler handler = (AutoScrollHandler)d;
		// Unsubscribing from the old collection stops a replaced source from scrolling the list.
		if (e.OldValue is INotifyCollectionChanged oldItems)
		{
			oldItems.CollectionChanged -= handler.OnCollectionChanged;
		}
		if (e.NewValue is INotifyCollectionChanged newItems)
		{
			newItems.CollectionChanged += handler.OnCollectionChanged;
		}
	}

	private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Only additions scroll the list. Removals, moves and resets leave the position as it is,
		// and an empty list is skipped.
		if (e.Action == NotifyCollectionChangedAction.Add && listBox.Items.Count > 0)
		{
			listBox.ScrollIntoView(listBox.Items[listBox.Items.Count - 1]);
		}
	}

	public void Dispose()
	{
		BindingOperations.ClearBinding(this, ItemsSourceProperty);
	}
}
