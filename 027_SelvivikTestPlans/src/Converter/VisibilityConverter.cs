/*
 * Two WPF binding converters for stress test views. One turns an EStatus value into a brush, a
 * Visibility or a label, depending on the binding's converter parameter. The other maps a bool to
 * Visible or Collapsed and maps Visibility back to a bool.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Selvivik.TestPlans.Converter
{
    public class EnumToValueConveter : IValueConverter
    {
        /// <summary>
        /// The parameter picks the kind of result: "Visibility", "TEXT" or anything else, compared
        /// case-insensitively. For example, Running with "Visibility" gives Collapsed, and Running
        /// with "TEXT" gives a blue brush. Completed with "TEXT" gives "View", while Completed with
        /// "Visibility" falls through to Visible.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string parameterString = "";
            if (parameter != null)
            {
                parameterString = parameter.ToString();
            }
            if (value is Enum)
            {
                // Any enum value reaching here is treated as an EStatus.
                Selvivik.CommonControls.Model.Stress.EStatus status = (Selvivik.CommonControls.Model.Stress.EStatus)value;
                if (status == CommonControls.Model.Stress.EStatus.Skipped)
                {
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                }
                if (status == CommonControls.Model.Stress.EStatus.Fail)
                {
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
                }
                // Only this branch checks for "Visibility", so DONE and Running are the only
                // statuses that hide the bound element.
                if (status == CommonControls.Model.Stress.EStatus.DONE || status == CommonControls.Model.Stress.EStatus.Running)
                {
                    if (parameterString.Equals("Visibility", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return System.Windows.Visibility.Collapsed;
                    }
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
                }
                if (status == CommonControls.Model.Stress.EStatus.Completed ||
                    status == CommonControls.Model.Stress.EStatus.RIGHTCLICKCOMPLETED)
                {
                    if (parameterString.Equals("TEXT", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return "View";
                    }
                }
            }

            // Statuses that matched no branch, non-enum values and Completed without "TEXT" end up
            // here.
            if (parameterString.Equals("Visibility", StringComparison.InvariantCultureIgnoreCase))
            {
                return System.Windows.Visibility.Visible;
            }
            if (parameterString.Equals("TEXT", StringComparison.InvariantCultureIgnoreCase))
            {
                return string.Empty;
            }
            // A null result with no usable parameter leaves the bound property without a converted
            // value.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
           object parameter, CultureInfo culture)
        {
            // The value must be a non-null bool, because the unboxing cast throws otherwise.
            bool state = (bool)value;

            return state ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType,
           object parameter, CultureInfo culture)
        {
            Visibility state = (Visibility)value;
            // Only Visible maps back to true, so both Hidden and Collapsed give false.
            return state == Visibility.Visible;
        }
    }
}
