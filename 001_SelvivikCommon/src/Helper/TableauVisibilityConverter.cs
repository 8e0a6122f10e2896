using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace Selvivik.Common.Helper
{
    #region TableauVisibilityConverter
    /// <summary>
    /// TableauVisibilityConverter class
    /// </summary>
    public class TableauVisibilityConverter
    {
    }
    #endregion
     
    #region TableauControlReverseVisibility
    /// <summary>
    /// TableauControlReverseVisibility class
    /// </summary>
    public class TableauControlReverseVisibility : IValueConverter
    {
        /// <summary>
        /// To Convert property to a visibility based on condition
        /// </summary>
        /// <param name="value">Object</param>
        /// <param name="targetType">the type to convert to.</param>
        /// <param name="parameter">the converter parameter.</param>
        /// <param name="culture">the culture to use.</param>
        /// <returns>visibility</returns>
        public object Convert(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            Visibility isVisible = Visibility.Collapsed;
            if (value != null)
            {
                try
                {
                    string strVal = value.ToString();
                    // An object without its own ToString yields its full type name, so objects
                    // whose type is in Selvivik.Common are shown.
                    if (strVal.StartsWith("Selvivik.Common"))
                    {
                        isVisible = Visibility.Visible;
                    }
                }
                catch(Exception)
                { }
                
                // The comparison ignores case, so "Report" and "REPORT" also match.
                if (value.ToString().ToLower().Equals("reportpage"))
                {
                    isVisible = Visibility.Visible;
                }
                else if (value.ToString().ToLower().Equals("visual"))
                {
                    isVisible = Visibility.Visible;
                }
                else if (value.ToString().ToLower().Equals("report"))
                {
                    isVisible = Visibility.Visible;
                }
                
                   
            }
            return isVisible;
        }

        /// <summary>
        /// To Convert back the value
        /// </summary>
        /// <param name="value">Object</param>
        /// <param name="targetType">the type to convert back to.</param>
        /// <param name="parameter">the converter parameter.</param>
        /// <param name="culture">the culture to use.</param>
        /// <returns>the unchanged value</returns>
        public object ConvertBack(object value, Type targetType, object parameter,System.Globalization.CultureInfo culture)
        {
            // The value is passed back unchanged, not mapped back from Visibility.
            return value;
        }
    }
    #endregion

    #region TableauControlVisibility
    /// <summary>
    /// TableauControlVisibility class
    /// </summary>
    public class TableauControlVisibility : IMultiValueConverter
    {
        /// <summary>
        /// To Convert property to a visibility based on condition
        /// </summary>
        /// <param name="values">Object</param>
        /// <param name="targetType">the type to convert to.</param>
        /// <param name="parameter">the converter parameter.</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>visbility</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility isVisible = Visibility.Collapsed;
            if (values[0].ToString() == "TABLEAU")
            {
                if (values[1].ToString() == "TableauView" || values[1].ToString() == "Report")
                {
                    isVisible = Visibility.Visible;
                }
                // This check shows the control only when the converter parameter is "Connection"
                // and values[1] equals it. Parameter must be non-null here.
                if (values[1].ToString() == parameter.ToString() && parameter.ToString()=="Connection")
                {
                    isVisible = Visibility.Visible;
                }
            }
            return isVisible;
        }
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shows a control for TABLEAU or OBIEE sources, only when values[1] and the parameter are both
    /// "Connection". Needs two non-null values.
    /// </summary>
    public class ResetCatalogVisibility : IMultiValueConverter
    {
        /// <summary>
        /// To Convert property to a visibility based on condition
        /// </summary>
        /// <param name="values">Object</param>
        /// <param name="targetType">the type to convert to.</param>
        /// <param name="parameter">the converter parameter.</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>visbility</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility isVisible = Visibility.Collapsed;
            if (values[0].ToString() == "TABLEAU" || values[0].ToString() == "OBIEE")
            {                
                if (values[1].ToString() == parameter.ToString() && parameter.ToString() == "Connection")
                {
                    isVisible = Visibility.Visible;
                }
            }
            return isVisible;
        }
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    #endregion
}
