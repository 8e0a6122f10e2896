/*
 * Converts an array of BIModelVersion values to display strings ("10G", "11G") and converts a
 * single string back to its enum value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BISecurity.Converter
{
    public class EnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string param = string.Empty;
            if (parameter != null)
            {
                param = parameter.ToString();
            }
            if (value is BIModelVersion[])
            {
                BIModelVersion[] obj = (BIModelVersion[])value;
                // Each version has a fixed slot: 10G at index 0, 11G at index 1. For [Eleven_G]
                // the length is raised to 2, giving [null, "11G"]. [Ten_G] gives ["10G"], and
                // [Ten_G, Eleven_G] gives ["10G", "11G"].
                string[] valVersion = new string[Array.IndexOf(obj, BIModelVersion.Eleven_G) >= 0 ? Math.Max(obj.Length, 2) : obj.Length];
                foreach (BIModelVersion e in obj)
                {
                    if (e == BIModelVersion.Ten_G)
                    {
                        valVersion[0] = "10G"; 
                    }
                    else if (e == BIModelVersion.Eleven_G)
                    {
                        valVersion[1] = "11G";
                    }
                }

                return valVersion;
            }
            // Any value that is not a BIModelVersion array converts to null.
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string param = string.Empty;
            if (parameter != null)
            {
                param = parameter.ToString();
            }

            // The match is exact and case-sensitive; "10g" or any other value returns null.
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
