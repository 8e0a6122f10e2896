/*
 * Value converters that map bound strings to Visibility in WPF bindings. Each starts from
 * Collapsed and switches to Visible only when the bound value, or combination of values, matches
 * one of its fixed cases. Conversion back passes the value through for the single-value converters
 * and is unsupported for the multi-value ones.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Security.Cryptography.X509Certificates;

namespace Selvivik.Common.Helper
{
  public class PowerBIGridVisibility : IValueConverter
  {
    /// <summary>
    /// Comparisons ignore case. A parameter of group_groupheader shows the element for the values
    /// group and groupheader. A parameter containing @#$ is split into alternatives and the first
    /// two are tested, so "Report@#$Visual" with the value visual gives Visible. Otherwise value
    /// and parameter must be equal. Value and parameter must be non-null, and a split parameter
    /// needs at least two non-empty parts.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      Visibility _visible = Visibility.Collapsed;
      if (value.ToString().ToLower() == "group" && parameter.ToString().ToLower().Equals("group_groupheader"))
      {
        _visible = Visibility.Visible;
      }
      else if (value.ToString().ToLower() == "groupheader" && parameter.ToString().ToLower().Equals("group_groupheader"))
      {
        _visible = Visibility.Visible;
      }
      else if (parameter.ToString().ToLower().Contains("@#$"))
      {
        string[] parameters = parameter.ToString().Split(new string[] { "@#$" }, StringSplitOptions.RemoveEmptyEntries);
        if (parameters[0].ToLower().Equals(value.ToString().ToLower()))
        {
          _visible = Visibility.Visible;
        }
        if (parameters[1].ToLower().Equals(value.ToString().ToLower()))
        {
          _visible = Visibility.Visible;
        }
      }
      else if (value.ToString().ToLower().Equals(parameter.ToString().ToLower()))
      {
        _visible = Visibility.Visible;
      }
      return _visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return value;
    }
  }

  public class DCTPBookmarkVisibility : IMultiValueConverter
  {
    /// <summary>
    /// Reads value[0], value[1] and value[2] by position. The result is Visible only when value[1]
    /// is exactly POWER_BI, value[0] is Report and value[2] is PDF, with the last two compared
    /// ignoring case.
    /// </summary>
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
    {
      Visibility bookmarkVisible = Visibility.Collapsed;
      if (value[1].ToString() == "POWER_BI")
      {
        if (value[0].ToString().ToUpper() == "Report".ToString().ToUpper())
        {
          if (value[2].ToString().ToUpper() == "PDF")
          {
            bookmarkVisible = Visibility.Visible;
          }
        }
        else if (value[0].ToString().ToUpper() == "Visual".ToString().ToUpper())
        {
          if (value[2].ToString().ToUpper() == "DATA")
          {
          }
        }
      }
      return bookmarkVisible;
    }

    /// <summary>
    /// Throwing here means any binding using this converter must be one-way.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  public class DCTPCaptureVisibilityVisibility : IMultiValueConverter
  {
    /// <summary>
    /// Takes the same positional inputs as DCTPBookmarkVisibility. Under POWER_BI, Report with PDF
    /// and Visual with DATA are shown, comparing value[0] and value[2] ignoring case. Under TABLEAU
    /// the comparisons are exact, so TableauView with PDF and Report with DATA are shown, while
    /// report with DATA stays Collapsed.
    /// </summary>
    public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
    {
      Visibility visibility = Visibility.Collapsed;
      if (value[1].ToString() == "POWER_BI")
      {
        if (value[0].ToString().ToUpper() == "Report".ToString().ToUpper())
        {
          if (value[2].ToString().ToUpper() == "PDF")
          {
            visibility = Visibility.Visible;
          }
        }
        else if (value[0].ToString().ToUpper() == "Visual".ToString().ToUpper())
        {
          if (value[2].ToString().ToUpper() == "DATA")
          {
            visibility = Visibility.Visible;
          }
        }
      }
      else if (value[1].ToString() == "TABLEAU")
      {
        if (value[2].ToString() == "PDF")
        {
          if (value[0].ToString() == "TableauView")
          {
            visibility = Visibility.Visible;
          }
        }
        else if (value[2].ToString() == "DATA")
        {
          if (value[0].ToString() == "Report")
          {
            visibility = Visibility.Visible;
          }
        }

      }
      return visibility;
    }
    public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }

  public class PowerBIGridReverseVisibility : IValueConverter
  {
    /// <summary>
    /// A null value stays Collapsed. Otherwise the element is shown when the value's text starts
    /// with Selvivik.Common, as the default ToString of a type in that namespace does by returning
    /// its full name. It is also shown when the text equals reportpage, visual or report, ignoring
    /// case.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      Visibility _visible = Visibility.Collapsed;
      if (value != null)
      {
        try
        {
          var temp = value.ToString();
          if (temp.StartsWith("Selvivik.Common"))
          {
            _visible = Visibility.Visible;
          }
        }
        catch (Exception)
        {
        }
        if (value.ToString().ToLower().Equals("reportpage"))
        {
          _visible = Visibility.Visible;
        }
        else if (value.ToString().ToLower().Equals("visual"))
        {
          _visible = Visibility.Visible;
        }
        else if (value.ToString().ToLower().Equals("report"))
        {
          _visible = Visibility.Visible;
        }
      }
      return _visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return value;
    }
  }

}
