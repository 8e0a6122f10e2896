using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Selvivik.CommonControls.Converter
{
    /// <summary>
    /// A result cell that holds JSON shows a short link text ("Text") underlined ("Underline")
    /// instead of the whole value; an empty cell shows nothing.
    /// </summary>
    public class PowerBIControlsVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool hasValue = value != null && value != DBNull.Value && !string.IsNullOrWhiteSpace(value.ToString());
            if (string.Equals(parameter as string, "Underline", StringComparison.OrdinalIgnoreCase))
            {
                return hasValue ? TextDecorations.Underline : null;
            }
            return hasValue ? "View" : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
