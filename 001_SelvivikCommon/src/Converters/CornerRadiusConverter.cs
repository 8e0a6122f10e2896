using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Selvivik.Common.Converters
{
    /// <summary>
    /// Gives a corner radius for a border from a corner radius or a number (the same radius at
    /// every corner); anything else leaves the border's own radius.
    /// </summary>
    public class CornerRadiusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CornerRadius radius)
                return radius;
            if (value is double uniform)
                return new CornerRadius(uniform);
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
