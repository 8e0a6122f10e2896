/*
 * Maps a bool to Visible or Collapsed, and back; both Hidden and Collapsed convert back to false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Selvivik.TestPlans.BISecurity.Converter
{
    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing a non-bool value throws InvalidCastException, and a null value throws
            // NullReferenceException.
            bool visible = (bool)value;
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility x = (Visibility)value;
            return x == Visibility.Visible;
        }
    }
}
