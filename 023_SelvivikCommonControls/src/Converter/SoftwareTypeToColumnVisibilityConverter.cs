/*
 * Shows a column only for the BISoftware.None entry and collapses it for every other software
 * type. The value must be a BISoftwareType; a null value throws NullReferenceException at the
 * comparison.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Converter
{
    public class SoftwareTypeToColumnVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility columnVisibility = Visibility.Visible;
            var selectedSoftware = (BISoftwareType)value;
            
            if (selectedSoftware.softwareType != BISoftware.None)
            {
                columnVisibility = Visibility.Collapsed;
            }

            return columnVisibility;

        }

        /// <summary>
        /// Returns true only for Visibility.Collapsed, otherwise false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is Visibility
                   && (Visibility)value == Visibility.Collapsed;
        }

    }
}
