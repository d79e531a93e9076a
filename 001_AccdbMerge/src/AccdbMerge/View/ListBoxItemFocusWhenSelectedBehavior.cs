using System.Windows;

namespace AccdbMerge.View
{
	/// <summary>タブ選択時などに、ListBoxItem にフォーカスを与える。</summary>
	public static partial class ListBoxItemFocusWhenSelectedBehavior
	{
		/// <summary>
		/// Attached bool that defaults to false; the coerce callback can change a value before it
		/// is applied.
		/// </summary>
		public static DependencyProperty FocusWhenSelectedProperty = DependencyProperty.RegisterAttached("FocusWhenSelected", typeof(bool), typeof(ListBoxItemFocusWhenSelectedBehavior), new UIPropertyMetadata(false, MakeFocusWhenSelected, QueryFocusWhenSelected));
	}
}
