/*
 * Holds the options for a report run as bindable properties and saves them as text. Each setter
 * stores its value and raises a change notification, and several getters fill in or clamp values
 * lazily, reading configuration when a count or timeout is still below 1. The constructor seeds
 * the export format list and the two PDF export types. LoadSettings later overwrites the
 * properties from either a pipe-separated positional string or the JSON that ToString produces.
 * Load failures are logged and swallowed, so whatever was assigned before the failure stays in
 * place.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using Selvivik.Entities;
using System.Linq.Expressions;
using Selvivik.Lib;
using Newtonsoft.Json;
using Selvivik.CommonControls.Converter;
using Selvivik.Common;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Logging;


namespace Selvivik.CommonControls.Model.Report
{
    public class ReportSettings : SelvivikViewModelBase
    {
        /// <summary>
        /// Zero until set or read; the getter treats any value below 1 as unset.
        /// </summary>
        private int _ParallelReports;
        private int _noOfUsers;
        private int _timeOut;
        /// <summary>
        /// Starting values for a new instance. The JSON branch of LoadSettings uses these for any
        /// property missing from the text, because deserialization builds a new ReportSettings.
        /// </summary>
        private int _compareRowsCount = 10000;
        private bool _isCaseSensitive = true;
        private bool _ignoreDataDifferences=false;
        private int _percentageVariation = 100;
        private bool _Report_xml = false;
        private bool _Logical_Query = false;
        private ObservableCollection<string> _formatCollection = new ObservableCollection<string>();
        private string _defaultFormat;
        private EPDFCompare _pdfCompare;
        private bool _NotifyEmail = true;
        public int ParallelReports
        {
            get
            {
                // A failed TryParse writes 0 to the field, so the getter returns 0 and repeats the
                // lookup on the next read; only an exception from the lookup or ToString falls
                // back to 1.
                if (_ParallelReports < 1)
                {
                    try { int.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelExecutioinCount"].ToString(), out _ParallelReports); }
                    catch { _ParallelReports = 1; }
                }
                return _ParallelReports;
            }
            set
            {
                _ParallelReports = value;
                OnPropertyChanged(() => ParallelReports);
            }
        }

        public int NoOfUsers
        {
            get
            {
                // Seeded from the same configuration entry as ParallelReports, with the same
                // retry-on-0 and fallback-to-1 behaviour.
                if (_noOfUsers < 1)
                {
                    try { int.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelExecutioinCount"].ToString(), out _noOfUsers); }
                    catch { _noOfUsers = 1; }
                }
                return _noOfUsers;
            }
            set
            {
                _noOfUsers = value;
                OnPropertyChanged(() => NoOfUsers);
            }
        }

        public int TimeOut
        {
            get
            {
                // Same lazy pattern with its own entry and a fallback of 360 when the lookup
                // throws; text that does not parse leaves 0, and the lookup runs again on a later
                // read.
                if (_timeOut < 1)
                {
                    try { int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out _timeOut); }
                    catch { _timeOut = 360; }
                }
                return _timeOut;
            }
            set
            {
                _timeOut = value;
                OnPropertyChanged(() => TimeOut);
            }
        }
        public int CompareRowsCount
        {
            get
            {
                return _compareRowsCount;
            }
            set
            {
                _compareRowsCount = value;
                OnPropertyChanged(() => CompareRowsCount);
            }
        }
        public bool IsCaseSensitive
        {
            get
            {
                return _isCaseSensitive;
            }
            set
            {
                _isCaseSensitive = value;
                OnPropertyChanged(() => IsCaseSensitive);
            }
        }
        public bool IgnoreDataDifferences
        {
            get
            {
                return _ignoreDataDifferences;
            }
            set
            {
                _ignoreDataDifferences = value;
                OnPropertyChanged(() => IgnoreDataDifferences);
            }
        }

        public bool Is_Report_xml
        {
            get
            {
                return _Report_xml;
            }
            set
            {
                _Report_xml = value;
                OnPropertyChanged(() => Is_Report_xml);
            }
        }

        public bool Is_Logical_Query
        {
            get
            {
                return _Logical_Query;
            }
            set
            {
                _Logical_Query = value;
                OnPropertyChanged(() => Is_Logical_Query);
            }
        }

        public int PercentageVariation
        {
            get
            {
                // Clamped on read, not on write: setting 0 or -5 stores that value, but the next
                // read stores and returns 1, without a change notification. Values above 100 pass
                // through unchanged.
                if (_percentageVariation < 1)
                {
                    _percentageVariation = 1;
                }
                return _percentageVariation;
            }
            set
            {
                _percentageVariation = value;
                OnPropertyChanged(() => PercentageVariation);
            }
        }
        /// <summary>
        /// Left out of JSON because the constructor rebuilds the list; only the chosen
        /// DefaultFormat is saved.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<String> FormatCollection
        {
            get
            {
                return _formatCollection;
            }
            set
            {
                _formatCollection = value;
                OnPropertyChanged(() => FormatCollection);
            }
        }
        public string DefaultFormat
        {
            get
            {
                // Turns null into an empty string so readers never see null; an empty value stays
                // empty rather than reverting to the first format.
                if (String.IsNullOrEmpty(_defaultFormat))
                    _defaultFormat = String.Empty;
                return _defaultFormat;
            }
            set
            {
                _defaultFormat = value;
                OnPropertyChanged(() => DefaultFormat);
            }
        }
        public EPDFCompare PdfCompare
        {
            get
            {
                return _pdfCompare;
            }
            set
            {
                _pdfCompare = value;
                OnPropertyChanged(() => PdfCompare);
            }
        }
        public bool NotifyEmail
        {
            get
            {
                return _NotifyEmail;
            }
            set
            {
                _NotifyEmail = value;
                OnPropertyChanged(() => NotifyEmail);
            }
        }
        private bool _DrillDownParameters;
        private int _DrillDownCount;
        private bool _SelectorCombinations;
        private MicroExportPDFType _MicroExportPDFType;
        /// <summary>
        /// Filled with the Grid and Graph entries by the constructor; LoadSettings assigns
        /// MicroExportPDF_Type from entries of this list.
        /// </summary>
        private MicroExportPDFTypeCollection _MicroExportPDFTypeCollection = new MicroExportPDFTypeCollection();

        public bool DrillDownParameters
        {
            get => _DrillDownParameters; set
            {
                _DrillDownParameters = value;
                OnPropertyChanged(() => DrillDownParameters);
            }
        }
        public int DrillDownCount
        {
            get
            {
                // Negative counts are clamped to 0 on read; the setter stores any value.
                if (_DrillDownCount < 0)
                {
                    _DrillDownCount = 0;
                }
                return _DrillDownCount;
            }
            set
            {
                _DrillDownCount = value;
                OnPropertyChanged(() => DrillDownCount);
            }
        }

        public bool SelectorCombinations
        {
            get => _SelectorCombinations; set
            {
                _SelectorCombinations = value;
                OnPropertyChanged(() => SelectorCombinations);
            }
        }
        /// <summary>
        /// Not saved; the constructor recreates the entries, and the saved MicroExportPDF_Type is
        /// matched back to them by its Type text.
        /// </summary>
        [JsonIgnore]
        public MicroExportPDFTypeCollection MicroExportPDFType_Collection
        {
            get => _MicroExportPDFTypeCollection;
            set
            {
                _MicroExportPDFTypeCollection = value;
                OnPropertyChanged(() => MicroExportPDFType_Collection);
            }
        }
        public MicroExportPDFType MicroExportPDF_Type
        {
            get => _MicroExportPDFType;
            set
            {
                _MicroExportPDFType = value;
                OnPropertyChanged(() => MicroExportPDF_Type);
            }
        }
        /// <summary>
        /// Fills the lists in a fixed order because the first element of each becomes the default:
        /// DefaultFormat becomes "PDF" and the export type becomes Grid.
        /// </summary>
        public ReportSettings()
        {
            FormatCollection.Clear();
            FormatCollection.Add("PDF");
            FormatCollection.Add("Data");
            FormatCollection.Add("Excel2003");
            FormatCollection.Add("Excel2007");
            DefaultFormat = FormatCollection.FirstOrDefault();
            MicroExportPDFType_Collection.Add(new MicroExportPDFType { Type = "Grid", ID = 1 });
            MicroExportPDFType_Collection.Add(new MicroExportPDFType { Type = "Graph", ID = 2 });


            // The field is still unset in a new instance, so this always selects the first entry,
            // Grid with ID 1.
            if (MicroExportPDF_Type == null)
            {
                MicroExportPDF_Type = MicroExportPDFType_Collection.FirstOrDefault();
            }
        }
        /// <summary>
        /// Filter, parameter and dashboard flags; GetAppliedfiltersOnly, GetParameters and
        /// UseDashboard start true, the rest false or the enum's zero value.
        /// </summary>
        private bool _filters;
        private bool _globalfilters;
        private bool _compareAppliedfilters;
        private bool _GetAllfiltersOnly;
        private bool _AddCustomViews;
        private bool _compareFilters;
        private bool _compareParameters;
        private Selvivik.ArchitectedInterfaces.ResultDataType _data_ResultSet;
        private bool _GetAppliedfiltersOnly=true;
        private bool _Getparameters = true;
        private bool _useDashboard = true;
        public bool GetFilters
        {
            get => _filters; set
            {
                _filters = value;
                OnPropertyChanged(() => GetFilters);
            }
        }
        public bool GlobalFilters
        {
            get => _globalfilters; set
            {
                _globalfilters = value;
                OnPropertyChanged(() => GlobalFilters);
            }
        }
        public bool CompareAppliedfilters
        {
            get => _compareAppliedfilters; set
            {
                _compareAppliedfilters = value;
                OnPropertyChanged(() => CompareAppliedfilters);
            }
        }
        public bool GetAppliedfiltersOnly
        {
            get => _GetAppliedfiltersOnly; set
            {
                _GetAppliedfiltersOnly = value;
                OnPropertyChanged(() => GetAppliedfiltersOnly);
            }
        }
        public bool GetAllfiltersOnly
        {
            get => _GetAllfiltersOnly; set
            {
                _GetAllfiltersOnly = value;
                OnPropertyChanged(() => GetAllfiltersOnly);
            }
        }
        public bool GetParameters
        {
            get => _Getparameters; set
            {
                _Getparameters = value;
                OnPropertyChanged(() => GetParameters);
            }
        }
        public bool AddCustomViews
        {
            get => _AddCustomViews; set
            {
                _AddCustomViews = value;
                OnPropertyChanged(() => AddCustomViews);
            }
        }
        public bool CompareFilters
        {
            get => _compareFilters; set
            {
                _compareFilters = value;
                OnPropertyChanged(() => CompareFilters);
            }
        }
        public bool CompareParameters
        {
            get => _compareParameters; set
            {
                _compareParameters = value;
                OnPropertyChanged(() => CompareParameters);
            }
        }
        public Selvivik.ArchitectedInterfaces.ResultDataType Data_ResultSet
        {
            get => _data_ResultSet; set
            {
                _data_ResultSet = value;
                OnPropertyChanged(() => Data_ResultSet);
            }
        }

        public bool UseDashboard
        {
            get => _useDashboard; set
            {
                _useDashboard = value;
                OnPropertyChanged(() => UseDashboard);
            }
        }

        /// <summary>
        /// Serializes every public property not marked JsonIgnore. The getters run during
        /// serialization, so the lazily resolved counts and timeout are written with their
        /// configuration-derived values. The non-pipe branch of LoadSettings reads this format
        /// back.
        /// </summary>
        public override string ToString()
        {
            string settings = JsonConvert.SerializeObject(this);

            return settings;

        }
        /// <summary>
        /// Applies saved text to this existing instance so bindings see change notifications; null
        /// or empty text changes nothing. Text containing a pipe is read as the positional format,
        /// anything else as JSON.
        /// </summary>
        public void LoadSettings(string settings)
        {
            try
            {
                if (!String.IsNullOrEmpty(settings))
                {
                    if (settings.Contains('|'))
                    {
                        {
                            // Fields are positional. Indices 0 to 5 must be present or the
                            // indexing throws, and each later index is applied only when the
                            // string is long enough, so shorter strings leave the remaining
                            // properties at their current values. For example
                            // "4|PDF|300|2|5000|true|50" has 7 parts: it sets PercentageVariation
                            // to 50 and keeps NotifyEmail and everything after it unchanged.
                            var values = settings.Split('|');

                            // A conversion that fails partway throws to the catch below, and
                            // properties assigned before it keep their new values.
                            ParallelReports = Convert.ToInt32(values[0]);
                            DefaultFormat = values[1];
                            TimeOut = Convert.ToInt32(values[2]);
                            NoOfUsers = Convert.ToInt32(values[3]);
                            CompareRowsCount = Convert.ToInt32(values[4]);
                            IsCaseSensitive = Convert.ToBoolean(values[5]);
                            if (values.Length >= 7)
                                PercentageVariation = Convert.ToInt32(values[6]);
                            if (values.Length >= 8)
                                NotifyEmail = Convert.ToBoolean(values[7]);
                            // Enum.Parse is case-sensitive here and throws on text that is neither
                            // a member name nor a number, unlike the tolerant parse used for index
                            // 21.
                            if (values.Length >= 9)
                                PdfCompare = (EPDFCompare)Enum.Parse(typeof(EPDFCompare), values[8].ToString());
                            if (values.Length >= 10)
                                IgnoreDataDifferences = Convert.ToBoolean(values[9]);
                            if (values.Length >= 11)
                                DrillDownCount = Convert.ToInt32(values[10]);
                            if (values.Length >= 12)
                                DrillDownParameters = Convert.ToBoolean(values[11]);
                            if (values.Length >= 13)
                                Is_Report_xml = Convert.ToBoolean(values[12]);
                            if (values.Length >= 14)
                                Is_Logical_Query = Convert.ToBoolean(values[13]);
                            // Matches the export type by exact, case-sensitive Type text such as
                            // "Graph"; no match sets the property to null.
                            if (values.Length >= 15)
                                MicroExportPDF_Type = MicroExportPDFType_Collection.Where(t=> t.Type== values[14]).FirstOrDefault();
                            if (values.Length >= 16)
                                SelectorCombinations = Convert.ToBoolean(values[15]);
                            if (values.Length >= 17)
                                GetFilters = Convert.ToBoolean(values[16]);
                            if (values.Length >= 18)
                                CompareFilters = Convert.ToBoolean(values[17]);
                            if (values.Length >= 19)
                                GetParameters = Convert.ToBoolean(values[18]);
                            if (values.Length >= 20)
                                CompareParameters = Convert.ToBoolean(values[19]);
                            if (values.Length >= 21)
                                AddCustomViews = Convert.ToBoolean(values[20]);
                            if (values.Length >= 22)
                            {
                                // TryParse ignores case and does not throw. On failure it
                                // overwrites the None start value with the enum's zero value.
                                Selvivik.ArchitectedInterfaces.ResultDataType result = ResultDataType.None;
                                Enum.TryParse(values[21], true, out result);
                                Data_ResultSet = result;
                            }
                            if (values.Length >= 23)
                                UseDashboard = Convert.ToBoolean(values[22]);
                            if (values.Length >= 24)
                                GlobalFilters = Convert.ToBoolean(values[23]);
                            // The positional format has no slot for CompareAppliedfilters or
                            // GetAllfiltersOnly, so those keep their current values.
                            if (values.Length >= 25)
                                GetAppliedfiltersOnly= Convert.ToBoolean(values[24]);
                        }
                    }
                    else
                    {
                        // Deserializes into a separate instance, whose constructor supplies
                        // defaults for anything missing from the JSON. Each property is then
                        // copied across, so this object keeps its identity and raises one
                        // notification per property. Unlike the positional branch, absent values
                        // revert to new-instance defaults instead of being kept.
                        ReportSettings _settingsModel = JsonConvert.DeserializeObject<ReportSettings>(settings,
                        new MicroExportPDFTypeConverter());
                        // Reading ParallelReports, NoOfUsers and TimeOut from the temporary object
                        // triggers their configuration lookup when the JSON held a value below 1.
                        ParallelReports = _settingsModel.ParallelReports;
                        DefaultFormat = _settingsModel.DefaultFormat;
                        TimeOut = _settingsModel.TimeOut;
                        NoOfUsers = _settingsModel.NoOfUsers;
                        CompareRowsCount = _settingsModel.CompareRowsCount;
                        IsCaseSensitive = _settingsModel.IsCaseSensitive;
                        PercentageVariation = _settingsModel.PercentageVariation;
                        NotifyEmail = _settingsModel.NotifyEmail;
                        PdfCompare = _settingsModel.PdfCompare;
                        IgnoreDataDifferences = _settingsModel.IgnoreDataDifferences;
                        DrillDownCount = _settingsModel.DrillDownCount;
                        DrillDownParameters = _settingsModel.DrillDownParameters;
                        Is_Report_xml = _settingsModel.Is_Report_xml;
                        Is_Logical_Query = _settingsModel.Is_Logical_Query;
                        SelectorCombinations = _settingsModel.SelectorCombinations;
                        GetFilters = _settingsModel.GetFilters;
                        CompareFilters = _settingsModel.CompareFilters;
                        GetParameters = _settingsModel.GetParameters;
                        CompareParameters = _settingsModel.CompareParameters;
                        AddCustomViews = _settingsModel.AddCustomViews;
                        Data_ResultSet = _settingsModel.Data_ResultSet;
                        UseDashboard = _settingsModel.UseDashboard;
                        GlobalFilters = _settingsModel.GlobalFilters;
                        CompareAppliedfilters = _settingsModel.CompareAppliedfilters;

                        // The deserialized export type is a separate object, so it is matched to
                        // this instance's own list entry by Type text; a missing value selects
                        // Grid, and an unknown Type gives null.
                        MicroExportPDF_Type = _settingsModel.MicroExportPDF_Type != null
                                                                            ? MicroExportPDFType_Collection.Where(t => t.Type == _settingsModel.MicroExportPDF_Type.Type.ToString()).FirstOrDefault()
                                                                            : MicroExportPDFType_Collection.FirstOrDefault();
                        GetAppliedfiltersOnly = _settingsModel.GetAppliedfiltersOnly;
                        GetAllfiltersOnly = _settingsModel.GetAllfiltersOnly;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged; the caller gets no indication, and the settings may
                // stay partly applied.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
