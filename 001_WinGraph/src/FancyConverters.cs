using System;
using System.Globalization;
using System.Windows.Data;

namespace WinGraph
{
    /// <summary>
    /// Shows a date as "yyyy-MM-dd HH:mm": the text starts with the 10-character date.
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class FancyDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((DateTime)value).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    /// <summary>
    /// Shows a duration in hours and minutes, with its units, e.g. "26 h 05 min".
    /// </summary>
    [ValueConversion(typeof(TimeSpan), typeof(string))]
    public class FancyDurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan duration = (TimeSpan)value;
            return string.Format(CultureInfo.InvariantCulture, "{0} h {1:00} min", (int)duration.TotalHours, Math.Abs(duration.Minutes));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    /// <summary>
    /// Shows a stored Celsius temperature in the unit chosen in the settings.
    /// </summary>
    [ValueConversion(typeof(double), typeof(string))]
    public class FancyTemperatureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Settings.Instance.TemperatureUnit.GetValueWithUnit((double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
