/*
 * Holds WPF value converters for the test plan views. One maps an EStatus to a brush, a Visibility
 * or a label, depending on the converter parameter. One maps arrays of BIModelVersion to
 * "10G"/"11G" labels and turns a single label back into a version. One maps bool to Visibility and
 * back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using Selvivik.CommonControls.Model.PhysicalQuery;
using EStatus = Selvivik.CommonControls.Model.PhysicalQuery.EStatus;
using Selvivik.Entities;

namespace Selvivik.TestPlans.Converter
{
    public class EnumToValueConveter : IValueConverter
    {
        /// <summary>
        /// Results for some inputs: Fail gives a red brush and Success a black brush, whatever the
        /// parameter. Progress or Comparing gives Collapsed with "Visibility" and a blue brush
        /// otherwise. Cenceled or Ready with "TEXT" gives "View". Ready with "Visibility" falls
        /// through to Visible.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string param = string.Empty;
            if (parameter != null)
            {
                param = parameter.ToString();
            }
            // Any enum value is handled as an EStatus here.
            if (value is Enum)
            {
                EStatus status = (EStatus)value;                
                {
                    if (status == EStatus.Success)
                    {
                        return new SolidColorBrush(Colors.Black);
                    }
                    else if (status == EStatus.Fail)
                    {
                        return new SolidColorBrush(Colors.Red);
                    }
                    else if (status == EStatus.Progress || status == EStatus.Comparing)
                    {
                        if (param.Equals("Visibility", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return Visibility.Collapsed;
                        }
                        return new SolidColorBrush(Colors.Blue);
                    }
                    else if(status == EStatus.Cenceled || status == EStatus.Ready)
                    {
                        if (param.Equals("TEXT", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return "View";
                        }
                    }
                }
            }
            // This is the fallback for non-enum values and for status and parameter pairs that
            // return nothing above. The parameter check ignores case.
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

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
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
                BIModelVersion[] source = (BIModelVersion[])value;
                // Slots are fixed by version, not by input order: 10G always goes to index 0 and
                // 11G to index 1, so a result holding 11G has at least two slots; otherwise there
                // is one slot per input value.
                string[] target = new string[Array.IndexOf(source, BIModelVersion.Eleven_G) >= 0 ? Math.Max(source.Length, 2) : source.Length];
                // With {Eleven_G} the result is [null, "11G"], and with {Ten_G, Eleven_G} it is
                // ["10G", "11G"]. With {Ten_G, Ten_G} it is ["10G", null]. Versions other than
                // these two leave their slot null.
                foreach (BIModelVersion item in source)
                {
                    if (item == BIModelVersion.Ten_G)
                    {
                        target[0] = "10G";
                    }
                    else if (item == BIModelVersion.Eleven_G)
                    {
                        target[1] = "11G";
                    }
                }
                return target;
            }
            // Values that are not BIModelVersion arrays give null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string param = string.Empty;
            if (parameter != null)
            {
                param = parameter.ToString();
            }
            // A null value and unknown strings give null.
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

    public class VisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool. Null or any other type throws at the cast.
            bool val = (bool)value;
            return val ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility vis = (Visibility)value;
            // Both Hidden and Collapsed map back to false.
            return vis == Visibility.Visible;
        }
    }
}
