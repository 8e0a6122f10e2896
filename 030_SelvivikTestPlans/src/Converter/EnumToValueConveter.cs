/*
 * Maps a status value to a brush, a visibility or a text for WPF bindings, and the converter
 * parameter picks which kind of result the binding wants. Conversion works only toward the view.
 */
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.TestPlans.ViewModel;
using Selvivik.Entities;
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace Selvivik.TestPlans.Converter
{
    public class EnumToValueConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string param = string.Empty;
            if (parameter != null)
                param = parameter.ToString();
            if (value is Enum)
            {
                // Any enum reaches this cast, so the value must be an EStatus. Fail and Missing
                // return their brush whatever the parameter is.
                EStatus status = (EStatus)value;
                
                if (status == EStatus.Fail)
                    return new SolidColorBrush(Colors.Black);
                else if (status == EStatus.Missing)
                    return new SolidColorBrush(Colors.Red);
                else if (status == EStatus.Skip || status == EStatus.Additional)
                {
                    // With parameter "Visibility", Skip and Additional items are hidden; any other
                    // parameter gets a blue brush.
                    if (param.Equals("Visibility", StringComparison.InvariantCultureIgnoreCase))
                        return Visibility.Collapsed;
                    return new SolidColorBrush(Colors.Blue);

                }
                else if (status == EStatus.Completed || status == EStatus.Pass)
                {
                    if (param.Equals("TEXT", StringComparison.InvariantCultureIgnoreCase))
                        return "View";

                }

                

            }
            // These are the defaults for every case not returned above, including Completed or
            // Pass without "TEXT": visibility bindings get Visible, text bindings an empty string,
            // and others null.
            if (param.Equals("Visibility", StringComparison.InvariantCultureIgnoreCase))
                return Visibility.Visible;
            if (param.Equals("TEXT", StringComparison.InvariantCultureIgnoreCase))
                return string.Empty;
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
