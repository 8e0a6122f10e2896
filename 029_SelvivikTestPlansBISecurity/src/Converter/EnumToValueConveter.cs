/*
 * Maps a status value to a brush, a visibility or a text depending on the converter parameter.
 * Unmatched cases fall back to a default for that parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Selvivik.CommonControls.Model.Security;

namespace Selvivik.TestPlans.BISecurity.Converter
{
    public class EnumToValueConveter : IValueConverter
    {
        /// <summary>
        /// Converts a status value to a brush, a visibility or a text
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="targetType">targetType</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>object</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is compared case-insensitively below, so "visibility" and "Visibility"
            // act alike.
            string param = string.Empty;
            if (parameter != null)
            {
                param = parameter.ToString();
            }

            if (value is Enum)
            {
                // Any enum value is cast to EStatus here.
                EStatus em = (EStatus)value;
                // Pass and Fail return a brush whatever the parameter is.
                if (em == EStatus.Pass)
                {
                    return new SolidColorBrush(Colors.Black);
                }
                else if (em == EStatus.Fail)
                {
                    return new SolidColorBrush(Colors.Red);
                }
                else if (em == EStatus.Ready || em == EStatus.Completing)
                {
                    if (param.Equals("Visibility", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return Visibility.Collapsed;
                    }

                    return new SolidColorBrush(Colors.Blue);
                }
                else if ((em == EStatus.Queued || em == EStatus.Scheduled) && param.Equals("TEXT", StringComparison.InvariantCultureIgnoreCase))
                {
                    return "View";
                }
            }

            // Fallbacks: Visible for Visibility, an empty string for TEXT, otherwise null. For
            // example, Queued with "Visibility" gives Visible.
            if (param.Equals("Visibility", StringComparison.InvariantCultureIgnoreCase))
            {
                return Visibility.Visible;
            }

            if (param.Equals("TEXT", StringComparison.InvariantCultureIgnoreCase))
            {
                return string.Empty;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
