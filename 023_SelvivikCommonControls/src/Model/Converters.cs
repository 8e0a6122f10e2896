/*
 * Supplies one-way WPF value converters that turn a bound value into a Visibility. Three of them
 * take a BIModel, read its BI_Type.softwareType, and collapse the element when the binding's
 * ConverterParameter text exactly matches a name in a hard-coded list for that software type. Any
 * other parameter gives Visible, and any exception thrown inside, such as from a value that is not
 * a BIModel, gives Collapsed. The other two map text or a BIModelType, and an integer count, to
 * Visibility. The converters share no state, and every ConvertBack throws, so each one works only
 * in one-way bindings.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using Selvivik.Entities;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Inverts the usual text-to-visibility mapping: empty or whitespace-only text gives Visible
    /// and any real text gives Collapsed. For a BIModelType value, only BICOMPARISION gives
    /// Visible.
    /// </summary>
    public class StringToReverseVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Only the value is read; targetType, parameter and culture are ignored. Example: "" gives
        /// Visible, "Sales" gives Collapsed, and a BIModelType other than BICOMPARISION gives
        /// Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value (unset text) enters this branch and counts as empty, giving Visible.
            if (value is String || value == null)
            {
                if (value != null)
                {
                    // Trimming makes whitespace-only text count as empty: "   " becomes "" and
                    // gives Visible, while " a " becomes "a" and gives Collapsed.
                    string inputValue = (value as string).Trim();
                    return string.IsNullOrEmpty(inputValue) ? Visibility.Visible : Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
            else if (value is BIModelType)
            {
                if (value != null)
                {
                    // Compares against the single BICOMPARISION member; every other BIModelType
                    // value takes the Collapsed branch.
                    if (((BIModelType)value).Equals(BIModelType.BICOMPARISION))
                        return Visibility.Visible;
                    else
                        return Visibility.Collapsed;
                }
                return Visibility.Collapsed;
            }

            // Any other type gives Collapsed.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Throws NotImplementedException, so a TwoWay or OneWayToSource binding through this
        /// converter fails when the target pushes a value back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Decides column visibility from the model's software type. Each case lists the column names
    /// that are hidden for that type, and every name not listed stays visible.
    /// </summary>
    public class DbType_Based_Column_Visibility_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A value of any other type makes model null, so the switch line throws
                // NullReferenceException and the catch returns Collapsed.
                BIModel model = value as BIModel;
                switch (model.BI_Type.softwareType)
                {
                    case BISoftware.BUSINESS_OBJECTS:
                        string[] listBO = { "FiltersData", "MarksData", "ParametersCollection", "TargetFiltersData", "DefaultFiltersData" };
                        // The match is a whole-string, case-sensitive comparison against
                        // parameter.ToString(). Example: "MarksData" gives Collapsed, while
                        // "marksdata" or "Marks" gives Visible. A null parameter throws inside the
                        // lambda, so the result is Collapsed.
                        string[] filteredListBO = Array.FindAll(listBO, s => s.Equals(parameter.ToString()));
                        if (filteredListBO != null && filteredListBO.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    case BISoftware.OBIEE:
                        string[] list = { "LOGQUERY_BENCHMARK_STATUS", "LogQuery_Differences", "Dashboard,Selectors_benchmarkResult", "FiltersData", "DefaultFiltersData", "MarksData", "ParametersCollection", "TargetFiltersData" };
                        string[] filteredList = Array.FindAll(list, s => s.Equals(parameter.ToString()));
                        if (filteredList != null && filteredList.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    case BISoftware.OAS:
                        string[] listOAS = { "Dashboard", "Selectors_benchmarkResult", "FiltersData", "MarksData", "ParametersCollection", "TargetFiltersData", "DefaultFiltersData" };
                        string[] filteredListOAS = Array.FindAll(listOAS, s => s.Equals(parameter.ToString()));
                        if (filteredListOAS != null && filteredListOAS.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    // CompareInfo hides only the difference, benchmark status, Dashboard and
                    // selector columns. Example: "FiltersData" is not in this list, so it stays
                    // Visible here but is Collapsed for BUSINESS_OBJECTS.
                    case BISoftware.CompareInfo:
                        string[] listCompare = { "ReportXML_Differences", "LogQuery_Differences", "LOGQUERY_BENCHMARK_STATUS", "REPORTXML_BENCHMARK_STATUS", "Dashboard", "Selectors_benchmarkResult" };
                        string[] filteredListCompare = Array.FindAll(listCompare, s => s.Equals(parameter.ToString()));
                        if (filteredListCompare != null && filteredListCompare.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    case BISoftware.CRNET:
                        string[] listCRNET = { "ReportXML_Differences", "LogQuery_Differences", "LOGQUERY_BENCHMARK_STATUS", "REPORTXML_BENCHMARK_STATUS", "Dashboard", "Selectors_benchmarkResult", "FiltersData", "MarksData", "ParametersCollection", "TargetFiltersData", "DefaultFiltersData" };
                        string[] filteredListCRNET = Array.FindAll(listCRNET, s => s.Equals(parameter.ToString()));
                        if (filteredListCRNET != null && filteredListCRNET.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    case BISoftware.POWER_BI:
                        string[] listPOWERBI = { "ReportXML_Differences", "LogQuery_Differences", "LOGQUERY_BENCHMARK_STATUS", "REPORTXML_BENCHMARK_STATUS", "Dashboard", "Selectors_benchmarkResult", "FiltersData", "MarksData", "ParametersCollection", "TargetFiltersData", "DefaultFiltersData" };
                        string[] filteredListPOWERBI = Array.FindAll(listPOWERBI, s => s.Equals(parameter.ToString()));
                        if (filteredListPOWERBI != null && filteredListPOWERBI.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    // This list matches the POWER_BI list except that it has no "FiltersData", so
                    // a FiltersData column is Visible for FIREFLY and Collapsed for POWER_BI.
                    case BISoftware.FIREFLY:
                        string[] listFIREFLY = { "ReportXML_Differences", "LogQuery_Differences", "LOGQUERY_BENCHMARK_STATUS", "REPORTXML_BENCHMARK_STATUS", "Dashboard", "Selectors_benchmarkResult", "MarksData", "ParametersCollection", "TargetFiltersData", "DefaultFiltersData" };
                        string[] filteredListFIREFLY = Array.FindAll(listFIREFLY, s => s.Equals(parameter.ToString()));
                        if (filteredListFIREFLY != null && filteredListFIREFLY.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    // Covers every software type without its own case. "Filter Differences"
                    // contains a space and is matched literally, so "FilterDifferences" would not
                    // match it.
                    default:
                        string[] listDefault = { "FiltersData", "MarksData", "ParametersCollection", "Filter Differences", "DefaultFiltersData" };
                        string[] filteredListDefault = Array.FindAll(listDefault, s => s.Equals(parameter.ToString()));
                        if (filteredListDefault != null && filteredListDefault.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                }
                // Reached after any case breaks without a match, so an unlisted parameter always
                // gives Visible.
                return Visibility.Visible;
            }
            catch (Exception)
            {
                // Any failure, such as a missing model or a null parameter, hides the column
                // instead of letting the exception escape to the binding.
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Throws NotImplementedException, so this converter works only in one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Works the same way as the column converter above, but with separate lists. Entries such as
    /// "PreRunModel.FiltersData" are plain strings compared literally, not property paths resolved
    /// against the model.
    /// </summary>
    public class Upgrade_DbType_Visibility_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                BIModel model = value as BIModel;
                switch (model.BI_Type.softwareType)
                {
                    case BISoftware.BUSINESS_OBJECTS:
                        string[] listBO = { "FiltersData", "MarksData", "ParametersCollection", "FiltersDifferences", "PreRunModel.FiltersData", "PostRunModel.FiltersData" };
                        string[] filteredListBO = Array.FindAll(listBO, s => s.Equals(parameter.ToString()));
                        if (filteredListBO != null && filteredListBO.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    case BISoftware.OBIEE:
                        string[] list = { "Page", "Dashboard", "Selectors_benchmarkResult", "FiltersData", "MarksData", "ParametersCollection", "FiltersDifferences", "PreRunModel.FiltersData", "PostRunModel.FiltersData" };
                        string[] filteredList = Array.FindAll(list, s => s.Equals(parameter.ToString()));
                        if (filteredList != null && filteredList.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    case BISoftware.OAS:
                        string[] listOAS = { "Page", "Dashboard", "Selectors_benchmarkResult", "FiltersData", "MarksData", "ParametersCollection", "FiltersDifferences", "PreRunModel.FiltersData", "PostRunModel.FiltersData" };
                        string[] filteredListOAS = Array.FindAll(listOAS, s => s.Equals(parameter.ToString()));
                        if (filteredListOAS != null && filteredListOAS.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    case BISoftware.CompareInfo:
                        // CompareInfo hides only three names here. Example: "FiltersData" gives
                        // Visible for CompareInfo but Collapsed for every other software type in
                        // this converter.
                        string[] listCompare = { "Page", "Dashboard", "Selectors_benchmarkResult" };
                        string[] filteredListCompare = Array.FindAll(listCompare, s => s.Equals(parameter.ToString()));
                        if (filteredListCompare != null && filteredListCompare.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    case BISoftware.CRNET:
                        string[] listCRNET = { "Page", "Dashboard", "Selectors_benchmarkResult", "FiltersData", "MarksData", "ParametersCollection", "FiltersDifferences", "PreRunModel.FiltersData", "PostRunModel.FiltersData" };
                        string[] filteredListCRNET = Array.FindAll(listCRNET, s => s.Equals(parameter.ToString()));
                        if (filteredListCRNET != null && filteredListCRNET.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    case BISoftware.POWER_BI:
                        string[] listPOWERBI = { "Page", "Dashboard", "Selectors_benchmarkResult", "FiltersData", "MarksData", "ParametersCollection", "FiltersDifferences", "PreRunModel.FiltersData", "PostRunModel.FiltersData" };
                        string[] filteredListPOWERBI = Array.FindAll(listPOWERBI, s => s.Equals(parameter.ToString()));
                        if (filteredListPOWERBI != null && filteredListPOWERBI.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    // FIREFLY has no case in this converter, so it falls to this list, unlike in
                    // DbType_Based_Column_Visibility_Converter, where it has its own.
                    default:
                        string[] listDefault = { "FiltersData", "MarksData", "ParametersCollection", "FiltersDifferences", "PreRunModel.FiltersData", "PostRunModel.FiltersData" };
                        string[] filteredListDefault = Array.FindAll(listDefault, s => s.Equals(parameter.ToString()));
                        if (filteredListDefault != null && filteredListDefault.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                }
                return Visibility.Visible;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
{
    throw new NotImplementedException();
}
    }

    /// <summary>
    /// Only CompareInfo, CRNET and POWER_BI have lists. Every other software type gives Visible for
    /// any parameter, because no parameter comparison is made for them.
    /// </summary>
    public class Dashboard_DbType_Visibility_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // A non-BIModel value still throws on the next line, and the catch returns
                // Collapsed, even for software types that have no case.
                BIModel model = value as BIModel;
                switch (model.BI_Type.softwareType)
                {
                    case BISoftware.CompareInfo:
                        string[] listCompare = { "Prompt_benchmark_status", "Prompt_RunStatus", "Model.Prompt_benchmark_status", "Prompt_Differences", "Selectors_benchmarkResult" };
                        string[] filteredListCompare = Array.FindAll(listCompare, s => s.Equals(parameter.ToString()));
                        if (filteredListCompare != null && filteredListCompare.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    case BISoftware.CRNET:
                        string[] listCRNET = { "Prompt_benchmark_status", "Prompt_RunStatus", "Model.Prompt_benchmark_status", "Prompt_Differences", "Selectors_benchmarkResult" };
                        string[] filteredListCRNET = Array.FindAll(listCRNET, s => s.Equals(parameter.ToString()));
                        if (filteredListCRNET != null && filteredListCRNET.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                    case BISoftware.POWER_BI:
                        // POWER_BI also hides "Prompt_BenchmarkResult". "Prompt_benchmark_status"
                        // and "Model.Prompt_benchmark_status" are separate entries because the
                        // comparison is exact.
                        string[] listPOWERBI = { "Prompt_benchmark_status", "Prompt_RunStatus", "Model.Prompt_benchmark_status", "Prompt_Differences", "Prompt_BenchmarkResult", "Selectors_benchmarkResult" };
                        string[] filteredListPOWERBI = Array.FindAll(listPOWERBI, s => s.Equals(parameter.ToString()));
                        if (filteredListPOWERBI != null && filteredListPOWERBI.Count() > 0)
                        {
                            return Visibility.Collapsed;
                        }
                        break;
                }
                // There is no default branch. Example: an OBIEE model with parameter
                // "Prompt_RunStatus" gives Visible.
                return Visibility.Visible;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

   /// <summary>
   /// Returns Visibility rather than a bool: Visible only when the bound count is above 1. Example:
   /// 0 or 1 gives Collapsed, and 2 gives Visible.
   /// </summary>
   public class GreaterThanBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast is a direct unbox, so the value must be a boxed int. A null, long or string
            // value throws here, and nothing in this method catches it.
            var bIModelCollectionCount = (int)value;
            if (bIModelCollectionCount > 1)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
