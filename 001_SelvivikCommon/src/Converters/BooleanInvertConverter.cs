using System;
using System.Globalization;
using System.Windows.Data;

namespace Selvivik.Common.Converters
{
    /// <summary>
    /// Turns true into false and false into true, both ways (e.g. a button enabled while its
    /// view model is not busy).
    /// </summary>
    public class BooleanInvertConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b ? !b : Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
