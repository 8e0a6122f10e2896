using System;
using System.Globalization;
using System.Windows.Data;
using Selvivik.Entities;
using static Selvivik.Entities.BIModelVersion;

namespace Selvivik.TestPlans.BIPerformance.Converter
{
    public class EnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string str = String.Empty;
            if (parameter != null)
                str = parameter.ToString();

            if (value is BIModelVersion[] ||  value is BIModelVersion[])
            {
                BIModelVersion[] enumValue = (BIModelVersion[])value;
                // The result has one slot per input value, and at least two when "11G" is among
                // them, so that "11G" has its slot; any slot left unfilled stays null.
                string[] enumValuestring = new string[Array.IndexOf(enumValue, BIModelVersion.Eleven_G) >= 0 ? Math.Max(enumValue.Length, 2) : enumValue.Length];
                foreach (BIModelVersion currentValue in enumValue)
                {
                    if (currentValue == BIModelVersion.Ten_G)
                    {
                        // The label goes to a fixed slot picked by version, not by the value's
                        // position in the input, so "10G" always lands at index 0 and "11G" at
                        // index 1.
                        enumValuestring[0] = "10G";
                    }
                   else if (currentValue == BIModelVersion.Eleven_G)
                    {
                        enumValuestring[1] = "11G";
                    }
                }
                return enumValuestring;
            }
            // Input that is not a version array yields null.
            return null;
        }

        public Object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String str = String.Empty;
            if (parameter != null)
                str = parameter.ToString();

            // A null value, or any label other than "10G" or "11G", yields null.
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
