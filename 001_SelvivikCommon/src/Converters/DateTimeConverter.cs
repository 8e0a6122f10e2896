using System;
using System.Globalization;
using System.Windows.Data;

namespace Selvivik.Common.Converters
{
    /// <summary>
    /// Shows a date and time as text, in the format given as the converter parameter (the
    /// culture's general format when none is given), and reads such text back.
    /// </summary>
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
                return value;
            var format = parameter as string;
            return string.IsNullOrEmpty(format) ? date.ToString(culture) : date.ToString(format, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DateTime.TryParse(value as string, culture, DateTimeStyles.None, out var date) ? (object)date : Binding.DoNothing;
        }
    }
}
