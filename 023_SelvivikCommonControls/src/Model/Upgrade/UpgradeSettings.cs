/*
 * Holds the options of an upgrade comparison as notifying properties, with field initializers
 * giving the starting values, such as 10000 compare rows, a variation of 100, and parameters,
 * dashboard use and e-mail notice switched on. LoadSettings populates an existing instance, so
 * stored JSON that omits a property leaves that property at its initial or earlier value.
 * CompareRowsCount and CompareFilters feed the browser steps of an upgrade run.
 */
using System;
using Newtonsoft.Json;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Upgrade
{
    /// <summary>
    /// Run settings of an upgrade test case. ToString gives the JSON that LoadSettings reads back;
    /// the time-out comes from the configuration until one is set.
    /// </summary>
    public class UpgradeSettings : BaseSettings
    {
        private string _defaultFormat;
        /// <summary>
        /// Used as the row limit of the browser steps; a value of 0 or less makes the run read
        /// MaxRowsCount from the configuration instead.
        /// </summary>
        private int _compareRowsCount = 10000;
        private ResultDataType _data_ResultSet;
        private EPDFCompare _pdfCompare;
        private bool _selectorCombinations;
        private bool _getFilters;
        private bool _globalFilters;
        private bool _compareFilters;
        /// <summary>
        /// Of the flags declared here, only GetParameters, UseDashboard and NotifyEmail start as
        /// true; every other one starts false.
        /// </summary>
        private bool _getParameters = true;
        private bool _compareParameters;
        private bool _drillDownParameters;
        private int _drillDownCount;
        private bool _useDashboard = true;
        private bool _notifyEmail = true;
        private bool _ignoreDataDifferences;
        private int _percentageVariation = 100;

        public string TestCaseName { get; set; }
        public string ClientServerIdentifier { get; set; }
        public string Report_Format { get; set; }
        public string LoadFormat { get; set; }

        /// <summary>
        /// Has no storage of its own: it reads and writes ParallelReports of the base settings, and
        /// the notification is raised under the ParallelUsers name.
        /// </summary>
        public int ParallelUsers
        {
            get { return ParallelReports; }
            set { ParallelReports = value; OnPropertyChanged(() => ParallelUsers); }
        }
        public string DefaultFormat
        {
            get { return _defaultFormat; }
            set { _defaultFormat = value; OnPropertyChanged(() => DefaultFormat); }
        }
        public int CompareRowsCount
        {
            get { return _compareRowsCount; }
            set { _compareRowsCount = value; OnPropertyChanged(() => CompareRowsCount); }
        }
        public ResultDataType Data_ResultSet
        {
            get { return _data_ResultSet; }
            set { _data_ResultSet = value; OnPropertyChanged(() => Data_ResultSet); }
        }
        public EPDFCompare PdfCompare
        {
            get { return _pdfCompare; }
            set { _pdfCompare = value; OnPropertyChanged(() => PdfCompare); }
        }
        public bool SelectorCombinations
        {
            get { return _selectorCombinations; }
            set { _selectorCombinations = value; OnPropertyChanged(() => SelectorCombinations); }
        }
        public bool GetFilters
        {
            get { return _getFilters; }
            set { _getFilters = value; OnPropertyChanged(() => GetFilters); }
        }
        public bool GlobalFilters
        {
            get { return _globalFilters; }
            set { _globalFilters = value; OnPropertyChanged(() => GlobalFilters); }
        }
        /// <summary>
        /// Passed as DownloadDefaultFilters when an upgrade run builds its browser steps.
        /// </summary>
        public bool CompareFilters
        {
            get { return _compareFilters; }
            set { _compareFilters = value; OnPropertyChanged(() => CompareFilters); }
        }
        public bool GetParameters
        {
            get { return _getParameters; }
            set { _getParameters = value; OnPropertyChanged(() => GetParameters); }
        }
        public bool CompareParameters
        {
            get { return _compareParameters; }
            set { _compareParameters = value; OnPropertyChanged(() => CompareParameters); }
        }
        public bool DrillDownParameters
        {
            get { return _drillDownParameters; }
            set { _drillDownParameters = value; OnPropertyChanged(() => DrillDownParameters); }
        }
        public int DrillDownCount
        {
            get { return _drillDownCount; }
            set { _drillDownCount = value; OnPropertyChanged(() => DrillDownCount); }
        }
        public bool UseDashboard
        {
            get { return _useDashboard; }
            set { _useDashboard = value; OnPropertyChanged(() => UseDashboard); }
        }
        public bool NotifyEmail
        {
            get { return _notifyEmail; }
            set { _notifyEmail = value; OnPropertyChanged(() => NotifyEmail); }
        }
        public bool IgnoreDataDifferences
        {
            get { return _ignoreDataDifferences; }
            set { _ignoreDataDifferences = value; OnPropertyChanged(() => IgnoreDataDifferences); }
        }
        public int PercentageVariation
        {
            get { return _percentageVariation; }
            set { _percentageVariation = value; OnPropertyChanged(() => PercentageVariation); }
        }

        public override string ToString()
        {
            // Json.NET serializes the public readable properties with their current values,
            // inherited ones included, so the string reflects this instance at the time of the
            // call.
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Fills this instance from the JSON that ToString gave. Null or empty input changes
        /// nothing; a parse error is logged and the values read before it stay.
        /// </summary>
        public void LoadSettings(string settings)
        {
            try
            {
                // PopulateObject writes only the properties named in the JSON onto this instance,
                // and all others keep their values; a null or empty string is skipped before any
                // parsing.
                if (!String.IsNullOrEmpty(settings))
                    JsonConvert.PopulateObject(settings, this);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller gets no sign that
                // loading stopped partway.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
