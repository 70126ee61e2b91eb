/*
 * Two WPF converters. One turns a StopData row into its Color string for styling, and the other
 * hides an element when the bound string is null or empty. Both ConvertBack methods return the
 * incoming value unchanged.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace WinGraph
{
    [ValueConversion(typeof(StopData), typeof(string))]
    public class StopRowToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            StopData stopData = value as StopData;
            // Any value that is not a StopData, including null, yields an empty string.
            if (stopData != null)
                return stopData.Color;
            else
                return "";
        }

        // No need to implement converting back on a one-way binding
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    [ValueConversion(typeof(String), typeof(Visibility))]
    public class FancyStringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Visibility.Collapsed;
            // A non-null value that is not a string throws InvalidCastException here.
            string s = (string)value;
            
            return s == "" ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
