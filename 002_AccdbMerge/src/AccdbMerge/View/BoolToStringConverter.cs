/*
 * Turns a bool into one of two configurable strings, and a string back into a bool; any value
 * other than true shows FalseValue.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace AccdbMerge.View
{
    public class BoolToStringConverter : IValueConverter
    {
        public string FalseValue { get; set; }

        public string TrueValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool flag && flag ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a string equal to TrueValue, compared ordinally, gives true.
            return string.Equals(value as string, TrueValue);
        }
    }
}
