/*
 * Gives a selected ListBoxItem keyboard focus when the attached property turns true. Coercion
 * keeps the value false on any other element.
 */
using System.Windows;
using System.Windows.Controls;

namespace AccdbMerge.View
{
	/// <summary>タブ選択時などに、ListBoxItem にフォーカスを与える。</summary>
	public static partial class ListBoxItemFocusWhenSelectedBehavior
	{
		public static DependencyProperty FocusWhenSelectedProperty = DependencyProperty.RegisterAttached("FocusWhenSelected", typeof(bool), typeof(ListBoxItemFocusWhenSelectedBehavior), new UIPropertyMetadata(false, MakeFocusWhenSelected, QueryFocusWhenSelected));

		/// <summary>Only a ListBoxItem can take focus on selection; anywhere else the value stays false.</summary>
		static object QueryFocusWhenSelected(DependencyObject d, object baseValue)
		{
			return d is ListBoxItem ? baseValue : false;
		}

		static void MakeFocusWhenSelected(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Focus is given only at the moment the value turns true on an item that is already
			// selected; selecting the item later doesn't trigger it.
			if (d is ListBoxItem item && (bool)e.NewValue && item.IsSelected)
				item.Focus();
		}
	}
}
