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
		/// <summary>
		/// Private flag used to skip updates while the password is being set.
		/// </summary>
		static readonly DependencyProperty IsUpdatingProperty;

		static PasswordHelper()
		{
			PasswordProperty = DependencyProperty.RegisterAttached("Password", typeof(string), typeof(PasswordHelper),
				new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordPropertyChanged));
			AttachProperty = DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordHelper),
				new PropertyMetadata(false, OnAttachChanged));
			IsUpdatingProperty = DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordHelper));
		}

		public static void SetAttach(DependencyObject dp, bool value)
		{
			dp.SetValue(AttachProperty, value);
		}

		public static bool GetAttach(DependencyObject dp)
		{
			return (bool)dp.GetValue(AttachProperty);
		}

		public static string GetPassword(DependencyObject dp)
		{
			return (string)dp.GetValue(PasswordProperty);
		}

		public static void SetPassword(DependencyObject dp, string value)
		{
			dp.SetValue(PasswordProperty, value);
		}

		/// <summary>A bound value goes into the PasswordBox unless the box itself is the source of the change.</summary>
		static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is PasswordBox passwordBox)
			{
				passwordBox.PasswordChanged -= PasswordChanged;
				if (!(bool)passwordBox.GetValue(IsUpdatingProperty))
				{
					passwordBox.Password = (string)e.NewValue;
				}
				passwordBox.PasswordChanged += PasswordChanged;
			}
		}

		static void OnAttachChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is PasswordBox passwordBox)
			{
				if ((bool)e.OldValue)
				{
					passwordBox.PasswordChanged -= PasswordChanged;
				}
				if ((bool)e.NewValue)
				{
					passwordBox.PasswordChanged += PasswordChanged;
				}
			}
		}

		static void PasswordChanged(object sender, RoutedEventArgs e)
		{
			var passwordBox = (PasswordBox)sender;
			passwordBox.SetValue(IsUpdatingProperty, true);
			SetPassword(passwordBox, passwordBox.Password);
			passwordBox.SetValue(IsUpdatingProperty, false);
		}
	}

	public partial class PercentageConverter : MarkupExtension, IValueConverter
	{
		static PercentageConverter instance;
		/// <summary>
		/// Invariant culture, so numbers parse and format the same whatever the user's locale.
		/// </summary>
		static readonly IFormatProvider formatProvider = CultureInfo.InvariantCulture;

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return instance ?? (instance = new PercentageConverter());
		}

		/// <summary>200 with "50" gives 100.</summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return System.Convert.ToDouble(value, formatProvider) * System.Convert.ToDouble(parameter, formatProvider) / 100.0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return System.Convert.ToDouble(value, formatProvider) * 100.0 / System.Convert.ToDouble(parameter, formatProvider);
		}
	}
}
