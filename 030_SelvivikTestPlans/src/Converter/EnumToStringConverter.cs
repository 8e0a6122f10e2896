using Selvivik.Entities;
using System;
using System.Windows.Data;

namespace Selvivik.TestPlans.Converter
{
    /// <summary>
    /// Turns an array of model versions into an array of labels of the same length (two at the
    /// least), and turns a label back into its version.
    /// </summary>
    public class EnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string param = string.Empty;
            if (parameter != null)
                param = parameter.ToString();
            if (value is BIModelVersion[])
            {
                BIModelVersion[] status = (BIModelVersion[])value;
                String[] result = new string[Array.IndexOf(status, BIModelVersion.Eleven_G) >= 0 ? Math.Max(status.Length, 2) : status.Length];
                // Each label goes to a fixed slot by version, 10G at index 0 and 11G at index 1.
                // Unmatched slots stay null.
                foreach (BIModelVersion action in status)
                {
                    if (action == BIModelVersion.Ten_G)
                    {
                        result[0] = "10G";
                    }
                    else if (action == BIModelVersion.Eleven_G)
                    {
                        result[1] = "11G";
                    }

                }

                return result;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string param = string.Empty;
            if (parameter != null)
                param = parameter.ToString();
            // Only the exact strings "10G" and "11G" match. A null value, like any other
            // value, returns null.
            if ("10G".Equals(value))
            {
                return BIModelVersion.Ten_G;
            }
            else if ("11G".Equals(value))
            {
                return BIModelVersion.Eleven_G;
            }
            return null;
        }
    }
}
