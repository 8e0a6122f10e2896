/*
 * Holds the settings for performance runs as notifying properties and converts them to and from
 * one pipe-separated string. Several getters repair their value when read: ParallelReports and
 * TimeOut below 1 are looked up in the shared configuration, SLA_TIME is raised to at least 1 and
 * DrillDownCount to at least 0. The constructor fills the format choices and the two PDF export
 * types and selects the first of each. ToString writes thirteen fields in a fixed order, and
 * LoadSettings reads them back by position. Fields missing from a shorter string keep their
 * current values.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace Selvivik.CommonControls.Model.Performance
{
    public class PerformanceSettings : SelvivikViewModelBase
    {
        private int _parallelReports;
        public int ParallelReports
        {
            get
            {
                // A value below 1 triggers a config lookup on read, with no notification. If the
                // entry parses, say "4", the field becomes 4 and later reads skip the lookup. If
                // TryParse fails, it writes 0, so the getter returns 0 and retries on the next
                // read. The fallback of 1 applies only when reading the entry throws.
                if (_parallelReports < 1)
                {
                    try
                    {
                        int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["ParallelExecutioinCount"].ToString(), out _parallelReports);
                    }
                    catch
                    {
                        _parallelReports = 1;
                    }
                }
                return _parallelReports;
            }
            set
            {
                _parallelReports = value;
                OnPropertyChanged(() => ParallelReports);
            }
        }

        private bool _NotifyEmail = true;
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

        /// <summary>
        /// The default of 10000 is overwritten by the fourth field in LoadSettings.
        /// </summary>
        private int _reportRowsCount = 10000;
        public int ReportRowsCount
        {
            get
            {
                return _reportRowsCount;
            }
            set
            {
                _reportRowsCount = value;
                OnPropertyChanged(() => ReportRowsCount);
            }
        }

        /// <summary>
        /// The default is 30. Values below 1 are clamped to 1 on read, so setting 0 or -5 reads
        /// back as 1. The clamp changes the field silently.
        /// </summary>
        private int _SLA_TIME = 30;
        public int SLA_TIME
        {
            get
            {
                if (_SLA_TIME < 1)
                {
                    _SLA_TIME = 1;
                }
                return _SLA_TIME;
            }
            set
            {
                _SLA_TIME = value;
                OnPropertyChanged(() => SLA_TIME);
            }
        }


        /// <summary>
        /// A negative value reads as 0 and is stored as 0. Zero itself is allowed.
        /// </summary>
        private int _DrillDownCount;
        public int DrillDownCount
        {
            get
            {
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

        private int _timeOut;
        public int TimeOut
        {
            get
            {
                // This follows the same pattern as ParallelReports, using the CommonTimeOut entry.
                // The 360 fallback applies only when reading the entry throws; an unparsable entry
                // leaves 0, which is looked up again on each read.
                if (_timeOut < 1)
                {
                    try
                    {
                        int.TryParse(Common.ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out _timeOut);
                    }
                    catch
                    {
                        _timeOut = 360;
                    }
                }
                return _timeOut;
            }
            set
            {
                _timeOut = value;
                OnPropertyChanged(() => TimeOut);
            }
        }

        private string _defaultFormat = "Html";
        public string DefaultFormat
        {
            get
            {
                // A null or empty format reads as an empty string. The default "Html" matches the
                // first entry the constructor adds to FormatCollection.
                if (string.IsNullOrEmpty(_defaultFormat))
                {
                    _defaultFormat = string.Empty;
                }
                return _defaultFormat;
            }
            set
            {
                _defaultFormat = value;
                OnPropertyChanged(() => DefaultFormat);
            }
        }

        private bool _DrillDownParameters;
        public bool DrillDownParameters
        {
            get
            {
                return _DrillDownParameters;
            }
            set
            {
                _DrillDownParameters = value;
                OnPropertyChanged(() => DrillDownParameters);
            }
        }

        public override string ToString()
        {
            // The field order must match the indices in LoadSettings. Reading ParallelReports and
            // TimeOut here can trigger their config lookup. With defaults and a config of 4 and
            // 360, the result starts "4|360|True|10000|30|0|Html|False|Grid|" and is followed by
            // the Data_ResultSet name and three "False" values. Booleans print as "True" and
            // "False", which bool.Parse accepts.
            StringBuilder sb = new StringBuilder("");
            sb.Append(this.ParallelReports);
            sb.Append("|" + this.TimeOut);
            sb.Append("|" + this.NotifyEmail);
            sb.Append("|" + this.ReportRowsCount);
            sb.Append("|" + this.SLA_TIME);
            sb.Append("|" + this.DrillDownCount);
            sb.Append("|" + this.DefaultFormat);
            sb.Append("|" + this.DrillDownParameters);
            // Throws if MicroExportPDF_Type is null.
            sb.Append("|" + this.MicroExportPDF_Type.Type);
            // The enum prints by name, which LoadSettings parses case-insensitively.
            sb.Append("|" + this.Data_ResultSet.ToString());
            sb.Append("|" + this.GetFilters.ToString());
            sb.Append("|" + this.GetParameters.ToString());
            sb.Append("|" + this.AssumeGlobalFilters.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// A null or empty string leaves every setting unchanged. The first four fields are
        /// required. Any exception, including too few fields or a non-numeric number, stops parsing
        /// at that field and is logged. Fields applied before it stay applied and later ones stay
        /// as they were. For example, "2|abc|True|100" sets ParallelReports to 2 and then stops on
        /// TimeOut.
        /// </summary>
        public void LoadSettings(string settings)
        {
            try
            {
                if (!string.IsNullOrEmpty(settings))
                {
                    var values = settings.Split('|');
                    // Each value passes through its property setter. A stored 0 for
                    // ParallelReports or TimeOut is later replaced by the config lookup when the
                    // value is read.
                    this.ParallelReports = Convert.ToInt32(values[0]);
                    this.TimeOut = Convert.ToInt32(values[1]);
                    this.NotifyEmail = bool.Parse(values[2].ToString());
                    this.ReportRowsCount = Convert.ToInt32(values[3].ToString());
                    // Fields from index 4 on are read only when present, so strings with fewer
                    // fields still load their leading values.
                    if (values.Length >= 5)
                    {
                        this.SLA_TIME = Convert.ToInt32(values[4].ToString());
                    }
                    if (values.Length >= 6)
                    {
                        this.DrillDownCount = Convert.ToInt32(values[5].ToString());
                    }
                    if (values.Length >= 7)
                    {
                        this.DefaultFormat = values[6];
                    }
                    if (values.Length >= 8)
                    {
                        this.DrillDownParameters = bool.Parse(values[7].ToString());
                    }

                    if (values.Length >= 9)
                    {
                        // An unknown type name keeps the current type.
                        this.MicroExportPDF_Type = MicroExportPDFType_Collection.Where(t => t.Type == values[8]).FirstOrDefault() ?? this.MicroExportPDF_Type;
                    }

                    if (values.Length >= 10)
                    {
                        // If the name is not recognised, TryParse leaves dataType at 0.
                        // Data_ResultSet is then reset to the enum's zero value, unlike the PDF
                        // type, which keeps its current value.
                        ResultDataType dataType = 0;
                        Enum.TryParse<ResultDataType>(values[9], true, out dataType);
                        this.Data_ResultSet = dataType;
                    }
                    if(values.Length>=11)
                    {
                        this.GetFilters = bool.Parse(values[10].ToString());
                    }
                    if (values.Length >= 12)
                    {
                        this.GetParameters = bool.Parse(values[11].ToString());
                    }
					if (values.Length >= 13)
					{
						this.AssumeGlobalFilters = bool.Parse(values[12].ToString());
					}
					
				}
			}
			catch (Exception ex)
            {
                Common.Logging.Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Newtonsoft's JsonIgnore keeps this list of choices out of JSON, so only the chosen
        /// DefaultFormat is written.
        /// </summary>
        private ObservableCollection<string> _formatCollection = new ObservableCollection<string>();
        [JsonIgnore]
        public ObservableCollection<string> FormatCollection
        {
            get { return _formatCollection; }
            set { _formatCollection = value; OnPropertyChanged(() => FormatCollection); }
        }

        /// <summary>
        /// The available PDF export types are excluded from JSON. Only the selected
        /// MicroExportPDF_Type below is serialized.
        /// </summary>
        private MicroExportPDFTypeCollection _MicroExportPDFTypeCollection = new MicroExportPDFTypeCollection();
        [JsonIgnore]
        public MicroExportPDFTypeCollection MicroExportPDFType_Collection
        {
            get
            {
                return _MicroExportPDFTypeCollection;
            }
            set
            {
                _MicroExportPDFTypeCollection = value;
                OnPropertyChanged(() => MicroExportPDFType_Collection);
            }
        }

        private MicroExportPDFType _MicroExportPDFType;
        public MicroExportPDFType MicroExportPDF_Type
        {
            get
            {
                return _MicroExportPDFType;
            }
            set
            {
                _MicroExportPDFType = value;
                OnPropertyChanged(() => MicroExportPDF_Type);
            }
        }

        /// <summary>
        /// The collections are filled before anything is selected, so FirstOrDefault picks "Html"
        /// and the "Grid" type. This also gives ToString a non-null MicroExportPDF_Type on a
        /// freshly built instance.
        /// </summary>
        public PerformanceSettings()
        {
            this.FormatCollection.Clear();
            this.FormatCollection.Add("Html");
            this.FormatCollection.Add("PDF");
            this.FormatCollection.Add("Data");
            this.DefaultFormat = FormatCollection.FirstOrDefault();
            this.MicroExportPDFType_Collection.Add(new MicroExportPDFType() { Type = "Grid", ID = 1 });
            this.MicroExportPDFType_Collection.Add(new MicroExportPDFType() { Type = "Graph", ID = 2 });
            if (MicroExportPDF_Type == null)
            {
                this.MicroExportPDF_Type = MicroExportPDFType_Collection.FirstOrDefault();
            }
        }

        /// <summary>
        /// Until LoadSettings supplies field 10, this holds the enum's zero value.
        /// </summary>
        private ResultDataType _data_ResultSet;
        public ResultDataType Data_ResultSet
        {
            get { return _data_ResultSet; }
            set { _data_ResultSet = value; OnPropertyChanged(() => Data_ResultSet); }
        }

        private bool _assumeGlobalfilters;
		public bool AssumeGlobalFilters
		{
			get { return _assumeGlobalfilters; }
			set { _assumeGlobalfilters = value; OnPropertyChanged(() => AssumeGlobalFilters); }
		}

		/// <summary>
		/// GetFilters, GetParameters and AssumeGlobalFilters default to false. They are loaded from
		/// fields 11, 12 and 13 when the string has that many fields.
		/// </summary>
		private bool _filters;
        public bool GetFilters
        {
            get { return _filters; }
            set { _filters = value; OnPropertyChanged(() => GetFilters); }
        }


        private bool _Getparameters;
        public bool GetParameters
        {
            get { return _Getparameters; }
            set { _Getparameters = value; OnPropertyChanged(() => GetParameters); }
        }
    }
}
