/*
 * Turns a bound value into a Visibility for WPF bindings. A string shows only when it has
 * non-whitespace text, and a BIModelType shows for every value except BI_UNIVERSE. Any other
 * value, including null, collapses the element.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model
{
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string)
            {
                return (value != null) ? string.IsNullOrEmpty((value as string).Trim()) ? Visibility.Collapsed : Visibility.Visible : Visibility.Collapsed;
            }
            else if (value is BIModelType)
            {
                return (value != null) ? ((BIModelType)value).Equals(BIModelType.BI_UNIVERSE) ? Visibility.Collapsed : Visibility.Visible : Visibility.Visible;
            }
            else
                return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one-way; binding back through this converter throws.
            throw new NotSupportedException();
        }
    }
}
