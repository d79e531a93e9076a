/*
 * Holds PasswordHelper's dependency property fields and PercentageConverter, a value converter
 * that can be used directly as a markup extension and shares an invariant-culture format provider.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

namespace AccdbMerge.View
{
	public static class PasswordHelper
	{
		public static readonly DependencyProperty PasswordProperty;
		public static readonly DependencyProperty AttachProperty;
		static readonly DependencyProperty IsUpdatingProperty;
	}

	public partial class PercentageConverter : MarkupExtension, IValueConverter
	{
		static PercentageConverter instance;
		static readonly IFormatProvider formatProvider = CultureInfo.InvariantCulture;

		public override object ProvideValue(IServiceProvider serviceProvider) => null;
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => null;
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
	}
}
