/*
 * Holds the options of a data comparison run as bindable properties and turns them into, and back
 * from, one pipe-separated string. The constructor fills the PDF-export and compare-type choice
 * lists, taking defaults and tokens from ConfigSharedData settings, and several getters also fall
 * back to configuration lazily. ToString writes the fields in a fixed positional order and
 * LoadSettings reads them back by the same positions, so the two must change together.
 * Row-level-security fields resolve models and users from the shared TreeModelData collection, so
 * that data must be loaded before LoadSettings can match saved ids and user names.
 */
using System;
using Selvivik.Entities;
using System.Linq;
using System.Text;
using Selvivik.Common.Logging;
using Selvivik.Common;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Data;
using Selvivik.ArchitectedInterfaces;
using Newtonsoft.Json;

namespace Selvivik.CommonControls.Model.DataCompare
{
    public partial class DataCompareSettings : SelvivikViewModelBase
    {
        #region Private Members
        /// <summary>
        /// Zero until set or read; the getter treats anything below 1 as unset and consults
        /// configuration.
        /// </summary>
        private int _parallelReports;
        private int _timeOut;
        private string _default_dateformat;
        private string _default_numberformat;
        private bool _NotifyEmail = true;
        private int _reportRowsCount = 10000;
        /// <summary>
        /// The default 100 matches the fallback LoadSettings uses when a saved display count cannot
        /// be parsed.
        /// </summary>
        private int _displayRowsCount = 100;
        /// <summary>
        /// Filled with the Grid and Graph entries by the constructor; the property over it is
        /// excluded from JSON, while the selected entry is not.
        /// </summary>
        private MicroExportPDFTypeCollection _MicroExportPDFTypeCollection = new MicroExportPDFTypeCollection();
        private MicroExportPDFType _MicroExportPDFType;
        private bool _filters;
        private CompareTypeCollection _compareCollection = new CompareTypeCollection();
        private CompareTypeData _compareType;
        private ResultDataType _data_ResultSet;
        private RLS_PowerBI_ModelCollection _SecurityPowerbiCollection;
        private RLS_PowerBI_Model _Source_Selected_SecurityModel;
        private RLS_PowerBI_Model _Target_Selected_SecurityModel;
        private UserandRoles _Source_UserandRoles;
        private UserandRoles _Target_UserandRoles;
        #endregion

        #region Properties
        /// <summary>
        /// 0: source columns are read from the repository; else from the cached metadata tables.
        /// </summary>
        public int MaxCaching { get; set; }

        public int ParallelReports
        {
            get
            {
                // Lazy fallback: an unset or non-positive value is replaced from the
                // ParallelExecutioinCount setting. If the setting text is not a number, TryParse
                // leaves 0, so the next read tries configuration again; only an exception during
                // the lookup forces 1. Example: a setting of "4" gives 4, and later reads skip
                // configuration.
                if (_parallelReports < 1)
                {
                    try
                    {
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["ParallelExecutioinCount"].ToString(), out _parallelReports);
                    }
                    catch
                    {
                        _parallelReports = 1;
                    }
                }
                return this._parallelReports;
            }
            set { this._parallelReports = value; OnPropertyChanged(() => this.ParallelReports); }
        }

        public int TimeOut
        {
            get
            {
                // Same lazy pattern as ParallelReports, using the CommonTimeOut setting; a
                // non-numeric setting leaves 0 and is retried on each read.
                if (_timeOut < 1)
                {
                    try
                    {
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out _timeOut);
                    }
                    catch
                    {
                        _timeOut = 6 * 60;  //6 hrs or 360 mins.
                    }
                }
                return this._timeOut;
            }
            set { this._timeOut = value; OnPropertyChanged(() => this.TimeOut); }
        }

        public string Default_dateformat
        {
            get
            {
                // Normalizes null to an empty string, so callers reading this property never
                // receive null.
                if (string.IsNullOrEmpty(_default_dateformat))
                {
                    _default_dateformat = string.Empty;
                }
                return _default_dateformat;
            }
            set { this._default_dateformat = value; OnPropertyChanged(() => this.Default_dateformat); }
        }

        public string Default_numberformat
        {
            get
            {
                // Same null-to-empty normalization as Default_dateformat.
                if (string.IsNullOrEmpty(_default_numberformat))
                {
                    _default_numberformat = string.Empty;
                }
                return _default_numberformat;
            }
            set { this._default_numberformat = value; OnPropertyChanged(() => this.Default_numberformat); }
        }

        public bool NotifyEmail
        {
            get { return this._NotifyEmail; }
            set { this._NotifyEmail = value; OnPropertyChanged(() => this.NotifyEmail); }
        }

        public int ReportRowsCount
        {
            get { return this._reportRowsCount; }
            set { this._reportRowsCount = value; OnPropertyChanged(() => this.ReportRowsCount); }
        }

        public int DisplayRowsCount
        {
            get { return this._displayRowsCount; }
            set { this._displayRowsCount = value; OnPropertyChanged(() => this.DisplayRowsCount); }
        }

        [JsonIgnore]
        public MicroExportPDFTypeCollection MicroExportPDFType_Collection
        {
            get { return this._MicroExportPDFTypeCollection; }
            set { this._MicroExportPDFTypeCollection = value; OnPropertyChanged(() => this.MicroExportPDFType_Collection); }
        }
        public MicroExportPDFType MicroExportPDF_Type
        {
            get { return this._MicroExportPDFType; }
            set { this._MicroExportPDFType = value; OnPropertyChanged(() => this.MicroExportPDF_Type); }
        }

        public bool GetFilters
        {
            get { return this._filters; }
            set { this._filters = value; OnPropertyChanged(() => this.GetFilters); }
        }
        [JsonIgnore]
        public CompareTypeCollection CompareCollection
        {
            get { return this._compareCollection; }
            set
            {
                this._compareCollection = value; OnPropertyChanged(() => this.CompareCollection);
            }
        }
        public CompareTypeData CompareType
        {
            get
            {
                // Picks the first compare type when none is chosen, so while the collection has
                // entries this getter yields a value and ToString writes the compare-type field.
                if (_compareType == null && CompareCollection.Count > 0)
                {
                    _compareType = CompareCollection.FirstOrDefault();
                }
                return this._compareType;
            }
            set { this._compareType = value; OnPropertyChanged(() => this.CompareType); }
        }

        public ResultDataType Data_ResultSet
        {
            get { return this._data_ResultSet; }
            set
            { this._data_ResultSet = value; OnPropertyChanged(() => this.Data_ResultSet); }
        }
        #endregion

        #region Constructor

        public DataCompareSettings()
        {
            // Entries are matched by their Type text in the constructor and in LoadSettings, so
            // renaming them changes which saved values resolve.
            MicroExportPDFType_Collection.Add(new MicroExportPDFType() { Type = "Grid", ID = 1 });
            MicroExportPDFType_Collection.Add(new MicroExportPDFType() { Type = "Graph", ID = 2 });

            // Grid is the default before configuration is consulted.
            if (MicroExportPDF_Type == null)
            {
                MicroExportPDF_Type = MicroExportPDFType_Collection.FirstOrDefault();
            }
            // The MicrostrategyDataComparePDFFormat setting overrides the default by a
            // case-insensitive Type match. Any exception during the lookup is swallowed, leaving
            // Grid. A value that matches neither entry sets the selection to null, and ToString
            // then writes an empty field.
            try
            {
                string MicrostrategyDataComparePDFFormat = ConfigSharedData.Instance.ConfigSettings["MicrostrategyDataComparePDFFormat"].ToString();
                MicroExportPDF_Type = MicroExportPDFType_Collection.Where(r => r.Type.ToUpper() == MicrostrategyDataComparePDFFormat.ToUpper()).FirstOrDefault();
            }
            catch
            {
            }

            // These two reads are not wrapped in a handler, so an exception from either setting
            // propagates out of the constructor.
            string CompareTypeData_Appearance = ConfigSharedData.Instance.ConfigSettings["ComparePDFApperanceString"].ToString();
            string CompareTypeData_Text = ConfigSharedData.Instance.ConfigSettings["ComparePDFTextString"].ToString();

            // Cleared first so the two compare types are the only entries, in this order; Text
            // becomes the default below because it comes first.
            CompareCollection.Clear();
            CompareCollection.Add(new CompareTypeData() { Type = "Text", Token = CompareTypeData_Text });
            CompareCollection.Add(new CompareTypeData() { Type = "Appearance", Token = CompareTypeData_Appearance });

            if (CompareType == null)
            {
                CompareType = CompareCollection.FirstOrDefault();
            }
        }

        #endregion

        #region tostring
        /// <summary>
        /// Writes the settings as pipe-separated positional fields that LoadSettings parses by
        /// index: 0 ParallelReports, 1 TimeOut, 2 NotifyEmail, 3 ReportRowsCount, 4 date format, 5
        /// number format, 6 PDF type, 7 GetFilters, 8 DisplayRowsCount, 9 compare type, 10
        /// Data_ResultSet, 11 to 13 source user, roles and model id, 14 to 16 the same for target,
        /// 17 and 18 the two Apply_RLS flags.
        /// </summary>
        public override string ToString()
        {
            StringBuilder configstring = new StringBuilder("");
            // Going through the getters means configuration fallbacks are written, not the raw
            // fields.
            configstring.Append(ParallelReports);
            configstring.Append("|" + this.TimeOut);
            configstring.Append("|" + this.NotifyEmail);
            configstring.Append("|" + this.ReportRowsCount);
            configstring.Append("|" + this.Default_dateformat);
            configstring.Append("|" + this.Default_numberformat);
            configstring.Append("|" + (this.MicroExportPDF_Type != null ? this.MicroExportPDF_Type.Type : string.Empty));
            configstring.Append("|" + this.GetFilters);
            configstring.Append("|" + this.DisplayRowsCount);
            // The compare-type field is written only when a type exists, so every later position
            // depends on it being present.
            if (CompareType != null)
            {
                configstring.Append("|" + this.CompareType.Type);
            }
            configstring.Append("|" + this.Data_ResultSet.ToString());
            // Each RLS block contributes three fields (user, roles and model id), with empty
            // fields when RLS is off or a part is missing, so the target fields keep the same
            // positions either way. Example: RLS off writes "|||", which is three empty fields.
            if (Source_Apply_RLS)
            {
                if (this.Source_UserandRoles != null)
                {
                    configstring.Append("|" + this.Source_UserandRoles.UserName + "|" + this.Source_UserandRoles.Roles);
                }
                else
                {
                    configstring.Append("||");
                }
                if (this.Source_Selected_SecurityModel != null)
                {
                    // A model whose Id is zero or negative is written as an empty field, which
                    // LoadSettings skips.
                    if (this.Source_Selected_SecurityModel.Id > 0)
                    {
                        configstring.Append("|" + this.Source_Selected_SecurityModel.Id);
                    }
                    else
                    {
                        configstring.Append("|");
                    }
                }
                else
                {
                    configstring.Append("|");
                }
            }
            else
            {
                configstring.Append("|||");
            }
            if (Target_Apply_RLS)
            {
                if (this.Target_UserandRoles != null)
                {
                    configstring.Append("|" + this.Target_UserandRoles.UserName + "|" + this.Target_UserandRoles.Roles);
                }
                else
                {
                    configstring.Append("||");
                }
                if (this.Target_Selected_SecurityModel != null)
                {
                    if (this.Target_Selected_SecurityModel.Id > 0)
                    {
                        configstring.Append("|" + this.Target_Selected_SecurityModel.Id);
                    }
                    else
                    {
                        configstring.Append("|");
                    }
                }
                else
                {
                    configstring.Append("|");
                }
            }
            else
            {
                configstring.Append("|||");
            }

            // LoadSettings reads these two flags only when the string is long enough to hold them.
            configstring.Append("|" + Source_Apply_RLS + "|" + Target_Apply_RLS);
            return configstring.ToString();
        }
        #endregion

        #region Load Settings
        /// <summary>
        /// Parses a string produced by ToString, assigning fields by position. The first six fields
        /// are required; each later field is read only when the split has enough parts, so shorter
        /// strings leave the remaining properties unchanged. An exception outside the inner
        /// handlers is logged and stops parsing, leaving the fields assigned so far in place. Null
        /// or empty input changes nothing. Example: "4|360|True|10000|||Grid" sets 4, 360, true,
        /// 10000, two empty formats and the Grid entry.
        /// </summary>
        public void LoadSettings(string settings)
        {
            try
            {
                if (!string.IsNullOrEmpty(settings))
                {
                    string[] strings = settings.Split('|');
                    this.ParallelReports = Convert.ToInt32(strings[0]);
                    this.TimeOut = Convert.ToInt32(strings[1]);
                    this.NotifyEmail = Boolean.Parse(strings[2].ToString());
                    this.ReportRowsCount = Convert.ToInt32(strings[3].ToString());
                    this.Default_dateformat = Convert.ToString(strings[4].ToString());
                    this.Default_numberformat = Convert.ToString(strings[5].ToString());
                    if (strings.Length >= 7)
                    {
                        // Exact, case-sensitive Type match, unlike the constructor; when nothing
                        // matches, the selection becomes null.
                        this.MicroExportPDF_Type = MicroExportPDFType_Collection.Where(t => t.Type == strings[6]).FirstOrDefault();
                    }
                    if (strings.Length >= 8)
                        GetFilters = Convert.ToBoolean(strings[7]);
                    if (strings.Length >= 9)
                        try
                        {
                            DisplayRowsCount = Convert.ToInt32(strings[8].ToString());
                        }
                        catch
                        {
                            // A non-numeric display count falls back to 100 without stopping the
                            // rest of the parse.
                            DisplayRowsCount = 100;
                        }
                    if (strings.Length >= 10)
                        try
                        {
                            CompareType = CompareCollection.Where(t => t.Type == strings[9]).FirstOrDefault();
                        }
                        catch
                        {
                        }
                    if (strings.Length >= 11)
                    {
                        ResultDataType dataType = 0;
                        // Case-insensitive enum name match; on failure TryParse yields the default
                        // value, so an unknown name resets Data_ResultSet rather than keeping the
                        // old one.
                        System.Enum.TryParse<ResultDataType>(strings[10], true, out dataType);
                        Data_ResultSet = dataType;
                    }
                    if (strings.Length >= 12)
                    {
                        if (strings[11] != null)
                        {
                            // Creates a fresh source user holding only the saved name; its roles
                            // and the matching model user come from the next two fields.
                            Source_UserandRoles = new UserandRoles();
                            Source_UserandRoles.UserName = strings[11].ToString();
                        }
                    }
                    if (strings.Length >= 13)
                    {
                        if (strings[12] != null)
                            Source_UserandRoles.Roles = strings[12].ToString();
                    }
                    if (strings.Length >= 14)
                    {
                        // Needs the shared security collection to be populated; when it is empty,
                        // the saved model id is ignored.
                        if (strings[13] != null && SecurityPowerbiCollection.Count() > 0)
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(strings[13].ToString()))
                                {
                                    // Resolves the saved model id, then swaps the placeholder user
                                    // for the user of that model with the same name, ignoring
                                    // case, so the selection refers to an object from UsersList.
                                    // If no user matches, the property becomes null and its getter
                                    // later returns a new empty user. A non-numeric id throws, is
                                    // logged here, and leaves the source fields partly set.
                                    Source_Selected_SecurityModel = SecurityPowerbiCollection.Where(p => p.Id.Equals(int.Parse(strings[13].ToString()))).FirstOrDefault();

                                    if (!string.IsNullOrEmpty(Source_UserandRoles.UserName))
                                    {
                                        Source_UserandRoles = Source_Selected_SecurityModel.UsersList.Where(p => p.UserName.Equals(Source_UserandRoles.UserName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                    }
                    if (strings.Length >= 15)
                    {
                        if (strings[14] != null)
                        {
                            // The target user, roles and model are resolved the same way as the
                            // source fields above.
                            Target_UserandRoles = new UserandRoles();
                            Target_UserandRoles.UserName = strings[14].ToString();
                        }
                    }
                    if (strings.Length > 16)
                    {
                        if (strings[15] != null)
                            Target_UserandRoles.Roles = strings[15].ToString();
                    }
                    if (strings.Length >= 17)
                    {
                        if (strings[16] != null && SecurityPowerbiCollection.Count() > 0)
                        {
                            try
                            {
                                if (!string.IsNullOrEmpty(strings[16].ToString()))
                                {
                                    Target_Selected_SecurityModel = SecurityPowerbiCollection.Where(p => p.Id.Equals(int.Parse(strings[16].ToString()))).FirstOrDefault();

                                    if (!string.IsNullOrEmpty(Target_UserandRoles.UserName))
                                    {
                                        Target_UserandRoles = Target_Selected_SecurityModel.UsersList.Where(p => p.UserName.Equals(Target_UserandRoles.UserName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                    }
                    if (strings.Length >= 18)
                    {
                        // An empty flag field keeps the current value; any other text must parse
                        // as a boolean, or the outer handler logs the error and parsing stops.
                        if (!string.IsNullOrEmpty(strings[17].ToString()))
                            Source_Apply_RLS = Boolean.Parse(strings[17].ToString());
                    }
                    if (strings.Length >= 19)
                    {
                        if (!string.IsNullOrEmpty(strings[18].ToString()))
                            Target_Apply_RLS = Boolean.Parse(strings[18].ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion

        #region Security
        public RLS_PowerBI_ModelCollection SecurityPowerbiCollection
        {
            get
            {
                // Always reloads from TreeModelData.Instance on read, so the shared collection
                // replaces any value assigned through the setter.
                _SecurityPowerbiCollection = TreeModelData.Instance.SecurityPowerbiCollection;
                return _SecurityPowerbiCollection;
            }
            set { _SecurityPowerbiCollection = value; OnPropertyChanged(() => this.SecurityPowerbiCollection); }

        }
        public RLS_PowerBI_Model Source_Selected_SecurityModel
        {
            get
            {
                // Never returns null: an empty model is created on demand, so ToString and
                // LoadSettings can dereference it without checks.
                if (_Source_Selected_SecurityModel == null)
                {
                    _Source_Selected_SecurityModel = new RLS_PowerBI_Model();
                }
                return _Source_Selected_SecurityModel;
            }
            set {
                _Source_Selected_SecurityModel = value; OnPropertyChanged(() => this.Source_Selected_SecurityModel);
            }
        }
        public RLS_PowerBI_Model Target_Selected_SecurityModel
        {
            get
            {
                if (_Target_Selected_SecurityModel == null)
                {
                    _Target_Selected_SecurityModel = new RLS_PowerBI_Model();
                }
                return _Target_Selected_SecurityModel;
            }
            set { _Target_Selected_SecurityModel = value; OnPropertyChanged(() => this.Target_Selected_SecurityModel); }
        }
        public UserandRoles Source_UserandRoles
        {
            get
            {
                // Same create-on-demand rule; it also replaces a null left by a failed user lookup
                // in LoadSettings.
                if (_Source_UserandRoles == null)
                {
                    _Source_UserandRoles = new UserandRoles();
                }
                return _Source_UserandRoles;
            }
            set { _Source_UserandRoles = value; OnPropertyChanged(() => this.Source_UserandRoles); }
        }
        public UserandRoles Target_UserandRoles
        {
            get
            {
                if (_Target_UserandRoles == null)
                {
                    _Target_UserandRoles = new UserandRoles();
                }
                return _Target_UserandRoles;
            }
            set { _Target_UserandRoles = value; OnPropertyChanged(() => this.Target_UserandRoles); }
        }

        /// <summary>
        /// Together with Source_Apply_RLS, decides whether ToString writes the RLS user and model
        /// fields or three empty placeholders.
        /// </summary>
        private bool _Target_Apply_RLS;
        public bool Target_Apply_RLS
        {
            get { return _Target_Apply_RLS; }
            set { _Target_Apply_RLS = value; OnPropertyChanged(() => this.Target_Apply_RLS); }
        }

        private bool _Source_Apply_RLS;
        public bool Source_Apply_RLS
        {
            get { return _Source_Apply_RLS; }
            set { _Source_Apply_RLS = value; OnPropertyChanged(() => this.Source_Apply_RLS); }
        }
        #endregion

        /// <summary>
        /// Neither written by ToString nor read by LoadSettings, so it is not carried in the
        /// settings string.
        /// </summary>
        private bool _runQuery_AsItIs;
        public bool RunQuery_AsItIs
        {
            get { return this._runQuery_AsItIs; }
            set { this._runQuery_AsItIs = value; OnPropertyChanged(() => this.RunQuery_AsItIs); }
        }
    }
}
