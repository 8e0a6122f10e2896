/*
 * Turns a bound value into true when it is non-null and false when it is null, for one-way
 * bindings.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
namespace Selvivik.CommonControls.Model.CommonModel
{
    public class InvertedNullToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value == null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so a binding that writes back throws here.
            throw new NotImplementedException();
        }
    }
}
