using System;
using System.Globalization;
using System.Windows.Data;

namespace WinGraph
{
    /// <summary>
    /// Negates a bool in both directions of a binding
    /// </summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a bool, null included, comes out as true.
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same rule back to the source, so a bound bool is negated both ways.
            return !(value is bool && (bool)value);
        }
    }
}
