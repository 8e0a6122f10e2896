using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Selvivik.Common.Converters
{
    /// <summary>
    /// Shows an element while its bound value is set: true, or any other value that is not null
    /// and not an empty string. False, null and "" collapse it. Usable as a resource or inline
    /// as a markup extension.
    /// </summary>
    public class ViewToVisibilityConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool visible = value is bool b ? b : value != null && !(value is string s && s.Length == 0);
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility v && v == Visibility.Visible;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
