/*
 * Picks a background brush from a status text: failure-like statuses get the fixed colour #ffe9ec,
 * and every other status, including unknown text and null, gets a transparent brush.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Selvivik.Common.Converters
{
    public class MultiConditionalBackgroundColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null)
            {
                SolidColorBrush convertedBrush = Brushes.Green;

                if (values != null)
                {
                    // Only the first bound value is read, so the array must hold at least one
                    // element. A null first value becomes empty text, and upper-casing makes
                    // matching case-insensitive, so "fail" and "Fail" both select the tint.
                    string temp = (values[0] ?? string.Empty).ToString().ToUpper();
                    switch (temp)
                    {
                        case "NONE":
                        case "STOPPED":
                        case "PASS":
                        case "FOUND":
                        case "VERIFIED":
                        case "SUCCESS":
                        case "RUNNING":
                        case "INFORMATION":
                        case "WARNING":
                            convertedBrush = Brushes.Transparent;
                            break;
                        case "FAIL":
                        case "NOT_FOUND":
                        case "ERROR":
                        case "NOT_VERIFIED":
                        case "TIMEDOUT":
                        case "TIMED_OUT":
                            // A new brush is parsed from the colour string on every call.
                            convertedBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#ffe9ec");
                            break;
                        default:
                            convertedBrush = Brushes.Transparent;
                            break;
                    }
                }

                return convertedBrush;
            }
            else
                return " ";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
