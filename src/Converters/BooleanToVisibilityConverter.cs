/*
 * Turns a bound value into a WPF Visibility. Null collapses the element, a bool picks Visible or
 * Collapsed, and any other non-null value shows it. Converting back always gives null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DD2SaveManager.Converters;

public class BooleanToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var valueType = value?.GetType();
        if (valueType == null)
        {
            return Visibility.Collapsed;
        }
        
        if (valueType == typeof(bool))
        {
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        // Any non-bool value, such as a string or an object, counts as present and is shown.
        return Visibility.Visible;
    }

    public object? ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}
