/*
 * Decides whether a button is shown, based on whether any software type named in a comma-separated
 * string is selected in the shared license data. Convert passes the bound string to
 * CheckSoftwareSelectionAvalability and maps its result to Visible or Collapsed. Any exception
 * during lookup, such as a null input, is logged and treated as not selected, so the button
 * collapses.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Converter
{
    public class SoftwareTypeToButtonVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //Initial Visibility of button will be true
            Visibility buttonVisibility = Visibility.Visible;
            // A null value passes this cast as null and makes Split throw inside the check below,
            // which yields Collapsed; a non-string value throws InvalidCastException here instead.
            string software_type = (string)value;

            bool isSoftwareTypeSelected = false;
            //Fetch Software Selection Avaialbility
            isSoftwareTypeSelected = CheckSoftwareSelectionAvalability(software_type);

            if (!isSoftwareTypeSelected)
            {
                //Hide button,if current software is disabled
                buttonVisibility = Visibility.Collapsed;
            }
            else
            {
                //Otherwise show button
                buttonVisibility = Visibility.Visible;
            }
            //If its not disabled return visibility true
            return buttonVisibility;
        }

        /// <summary>
        /// Returns true only when the value is a Visibility equal to Collapsed; any other input
        /// gives false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is Visibility
                   && (Visibility)value == Visibility.Collapsed;
        }

        /// <summary>
        /// Returns true as soon as one listed name matches a selected entry in
        /// LicenseModelData.Instance.BISoftwareTypes, and false for empty input, no match or any
        /// exception.
        /// </summary>
        public bool CheckSoftwareSelectionAvalability(string sft_types)
        {
            //Initial Visibility will be false
            bool isSoftwareTypeSelected = false;
            try
            {
                //Store sft_types in formatted array
                string[] srctypeval = sft_types.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                if (srctypeval != null && srctypeval.Length > 0)
                {
                    foreach (string software in srctypeval)
                    {
                        // The comparison ignores case and outer spaces, and a name may match
                        // either the description or the enum name; FirstOrDefault takes only the
                        // first matching entry, so later duplicates are not checked.
                        BISoftwareType selectedBISoftware =
                        LicenseModelData.Instance.BISoftwareTypes.Where(r => r.softwareType_description.ToString().ToUpper().Trim() == software.ToUpper().Trim()
                                                                          || r.softwareType.ToString().ToUpper().Trim() == software.ToUpper().Trim()).FirstOrDefault();
                        if (selectedBISoftware != null && selectedBISoftware.IsSelected)
                        {
                            isSoftwareTypeSelected = true;
                            // One selected match is enough, so the loop stops here.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                isSoftwareTypeSelected = false;
            }
            return isSoftwareTypeSelected;
        }


    }
}
