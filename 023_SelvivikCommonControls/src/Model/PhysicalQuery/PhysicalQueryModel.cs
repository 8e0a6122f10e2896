/*
 * Holds one report test case and benchmarks it by fetching three things from the BI service: the
 * report's catalog XML, its logical query and the physical query built from that logical query.
 * Benchmark drives a run: it clears Message and stamps the start time, then calls
 * ResultXML_Benchmark, LogQuery_Benchmark and PhyQuery_Benchmark in that order. It then folds
 * their three statuses into final_status and stamps the end time. The order matters because
 * PhyQuery_Benchmark reads LogQuery_benchmarkData, which LogQuery_Benchmark fills. Each step
 * stores UTF-8 bytes of its result, a status and result and update texts from the shared
 * error-message collection, appends to Message, and catches its own exceptions so the next step
 * still runs.
 */
namespace Selvivik.CommonControls.Model.PhysicalQuery
{
    using Selvivik.Data;
    using Selvivik.Entities;
    using global::Newtonsoft.Json;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    public partial class PhysicalQueryModel : SelvivikViewModelBase
    {
        private int _testCaseid;
        private string _description;
        private string _name;
        /// <summary>
        /// Backs Container, whose setter, unlike the other setters here, raises no change
        /// notification.
        /// </summary>
        private CookieContainer _Container;
        private string _reportPath;
        private string _SubjectArea;
        private string _Guid_Val;
        /// <summary>
        /// New instances start selected.
        /// </summary>
        private bool _isSelected = true;
        private BIModel _bIModel;
        private BIModelCollection _userCollection;
        /// <summary>
        /// Cached combined status. The final_status getter computes it only while it is None, and
        /// Benchmark overwrites it through the setter.
        /// </summary>
        private EStatus _final_status;
        private EStatus _REPORTXML_BENCHMARK_STATUS;
        private EStatus _PHYQUERY_BENCHMARK_STATUS;
        private EStatus _LOGQUERY_BENCHMARK_STATUS;
        private bool _isDirty;
        private bool _isSaved;
        private byte[] _LogQuery_benchmarkData;
        private byte[] _PhyQuery_benchmarkData;
        private byte[] _ReportXML_benchmarkData;
        /// <summary>
        /// Last known duration in seconds. The getter overwrites it whenever both benchmark
        /// timestamps are set.
        /// </summary>
        private double _benchmarkRunDuration;
        private DateTime? _benchmarkStartTime;
        private DateTime? _benchmarkEndTime;
        private string _ReportXML_benchmarkResult;
        private string _ReportXML_benchmarkUpdate;
        private string _PhyQuery_benchmarkResult;
        private string _PhyQuery_benchmarkUpdate;
        private string _LogQuery_benchmarkResult;
        private string _LogQuery_benchmarkUpdate;
        private string _dashboard;
        private string _page;
        private string _parameters;
        /// <summary>
        /// Created up front so PhyQuery_Benchmark can read Settings.TimeOut without a null check,
        /// unless a caller later assigns null to Settings.
        /// </summary>
        private PhysicalQuerySettings _settings = new PhysicalQuerySettings();
        private string _objectType;
        private string _message;
        private EStatus _dataLoadStatus;

        public int TestCaseId
        {
            get
            {
                return this._testCaseid;
            }
            set
            {
                this._testCaseid = value;
                base.OnPropertyChanged(() => this.TestCaseId);
            }
        }

        public string Description
        {
            get
            {
                // Like the other string properties here, the getter turns a null or empty backing
                // value into string.Empty and stores it, so readers never get null. Assigning null
                // is allowed and is normalised on the next read.
                if (string.IsNullOrEmpty(this._description))
                {
                    this._description = string.Empty;
                }
                return this._description;
            }
            set
            {
                this._description = value;
                base.OnPropertyChanged(() => this.Description);
            }
        }

        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(this._name))
                {
                    this._name = string.Empty;
                }
                return this._name;
            }
            set
            {
                this._name = value;
                base.OnPropertyChanged(() => this.Name);
            }
        }

        public CookieContainer Container
        {
            get
            {
                return this._Container;
            }
            set
            {
                this._Container = value;
            }
        }

        public string ReportPath
        {
            get
            {
                if (string.IsNullOrEmpty(this._reportPath))
                {
                    this._reportPath = string.Empty;
                }
                return this._reportPath;
            }
            set
            {
                this._reportPath = value;
                base.OnPropertyChanged(() => this.ReportPath);
            }
        }

        public string SubjectArea
        {
            get
            {
                if (string.IsNullOrEmpty(this._SubjectArea))
                {
                    this._SubjectArea = string.Empty;
                }
                return this._SubjectArea;
            }
            set
            {
                this._SubjectArea = value;
                base.OnPropertyChanged(() => this.SubjectArea);
            }
        }

        public string Guid_Val
        {
            get
            {
                if (string.IsNullOrEmpty(this._Guid_Val))
                {
                    this._Guid_Val = string.Empty;
                }
                return this._Guid_Val;
            }
            set
            {
                this._Guid_Val = value;
                base.OnPropertyChanged(() => this.Guid_Val);
            }
        }

        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                this._isSelected = value;
                base.OnPropertyChanged(() => this.IsSelected);
            }
        }

        public BIModel BIModel
        {
            get
            {
                return this._bIModel;
            }
            set
            {
                // A null assignment is ignored entirely: the field does not change, no
                // notification is raised and IsDirty is not set.
                if (value != null)
                {
                    // The assigned object is stored first, so it stays the value when there is no
                    // UserCollection to match against.
                    this._bIModel = value;
                    if (this.UserCollection != null && value != null)
                    {
                        // With a loaded collection, the stored reference is swapped for the
                        // collection's entry that matches ActualUserName, UserName and
                        // Bi_namespace, so the model points at the collection's object rather than
                        // the caller's. No match leaves the field null here.
                        this._bIModel = (from u in this.UserCollection
                                         where u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace
                                         select u).FirstOrDefault<BIModel>();
                    }
                    // When there was no match, the collection is reloaded from value.Mapping and
                    // matched on ActualUserName plus UserName. If Mapping is null, the field stays
                    // null even though a non-null value was assigned.
                    if (this._bIModel == null && value != null && value.Mapping != null)
                    {
                        // Assigning UserCollection raises its own change notification before the
                        // match is retried against the reloaded entries.
                        this.UserCollection = TreeModelData.Instance.GetUserCollection(value.Mapping);
                        if (this.UserCollection != null)
                        {
                            this._bIModel = (from u in this.UserCollection
                                             where u.ActualUserName == value.ActualUserName && u.UserName == value.UserName
                                             select u).FirstOrDefault<BIModel>();
                            // This looser ActualUserName match is only tried when the stricter
                            // match found nothing.
                            if (this._bIModel == null)
                            {
                                this._bIModel = (from u in this.UserCollection
                                                 where u.ActualUserName == value.ActualUserName
                                                 select u).FirstOrDefault<BIModel>();
                            }
                            this.IsDirty = true;
                        }
                    }
                    base.OnPropertyChanged(() => this.BIModel);
                    // IsDirty is set on every non-null assignment, even when the match resolves to
                    // the object already held.
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Excluded from XML and JSON serialisation. The BIModel setter reloads it from
        /// BIModel.Mapping when a lookup finds no match.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public BIModelCollection UserCollection
        {
            get
            {
                return this._userCollection;
            }
            set
            {
                this._userCollection = value;
                base.OnPropertyChanged(() => this.UserCollection);
            }
        }

        [JsonIgnore]
        public EStatus final_status
        {
            get
            {
                // The status is computed only while the cache holds None, so once a non-None value
                // is stored, later changes to the three step statuses do not change what this
                // getter returns. Only the setter replaces it. A computed None leaves the cache at
                // None, so the next read computes again.
                if (this._final_status == EStatus.None)
                {
                    // The three statuses are joined as enum names (the third through string
                    // concatenation), for example "Pass,Error,Warning". They are then checked by
                    // substring in priority order: Running (only when nothing is Stopped),
                    // Stopped, Error, Fail, Warning, None, and finally Pass. That example yields
                    // Error. "Running,Stopped,Pass" yields Stopped. "Pass,Pass,Pass" matches none
                    // of the checks and falls to Pass.
                    string str = this.REPORTXML_BENCHMARK_STATUS.ToString() + "," + this.PHYQUERY_BENCHMARK_STATUS.ToString() + "," + this.LOGQUERY_BENCHMARK_STATUS;
                    if (str.Contains(EStatus.Running.ToString()) && !str.Contains(EStatus.Stopped.ToString()))
                    {
                        this._final_status = EStatus.Running;
                    }
                    else if (str.Contains(EStatus.Stopped.ToString()))
                    {
                        this._final_status = EStatus.Stopped;
                    }
                    else if (str.Contains(EStatus.Error.ToString()))
                    {
                        this._final_status = EStatus.Error;
                    }
                    else if (str.Contains(EStatus.Fail.ToString()))
                    {
                        this._final_status = EStatus.Fail;
                    }
                    else if (str.Contains(EStatus.Warning.ToString()))
                    {
                        this._final_status = EStatus.Warning;
                    }
                    else if (str.Contains(EStatus.None.ToString()))
                    {
                        this._final_status = EStatus.None;
                    }
                    else
                    {
                        this._final_status = EStatus.Pass;
                    }
                }
                return this._final_status;
            }
            set
            {
                this._final_status = value;
                base.OnPropertyChanged(() => this.final_status);
            }
        }

        /// <summary>
        /// Status of the report XML step. Like the other two step statuses it is excluded from
        /// JSON, and its setter leaves the cached final_status untouched.
        /// </summary>
        [JsonIgnore]
        public EStatus REPORTXML_BENCHMARK_STATUS
        {
            get
            {
                return this._REPORTXML_BENCHMARK_STATUS;
            }
            set
            {
                this._REPORTXML_BENCHMARK_STATUS = value;
                base.OnPropertyChanged(() => this.REPORTXML_BENCHMARK_STATUS);
            }
        }

        [JsonIgnore]
        public EStatus PHYQUERY_BENCHMARK_STATUS
        {
            get
            {
                return this._PHYQUERY_BENCHMARK_STATUS;
            }
            set
            {
                this._PHYQUERY_BENCHMARK_STATUS = value;
                base.OnPropertyChanged(() => this.PHYQUERY_BENCHMARK_STATUS);
            }
        }

        [JsonIgnore]
        public EStatus LOGQUERY_BENCHMARK_STATUS
        {
            get
            {
                return this._LOGQUERY_BENCHMARK_STATUS;
            }
            set
            {
                this._LOGQUERY_BENCHMARK_STATUS = value;
                base.OnPropertyChanged(() => this.LOGQUERY_BENCHMARK_STATUS);
            }
        }

        public bool IsDirty
        {
            get
            {
                return this._isDirty;
            }
            set
            {
                this._isDirty = value;
                base.OnPropertyChanged(() => this.IsDirty);
            }
        }

        public bool IsSaved
        {
            get
            {
                return this._isSaved;
            }
            set
            {
                this._isSaved = value;
                base.OnPropertyChanged(() => this.IsSaved);
            }
        }

        public byte[] LogQuery_benchmarkData
        {
            get
            {
                return this._LogQuery_benchmarkData;
            }
            set
            {
                // Each of the three benchmark data setters marks the model dirty, including when
                // null is assigned, as happens on a failed catalog lookup.
                this._LogQuery_benchmarkData = value;
                base.OnPropertyChanged(() => this.LogQuery_benchmarkData);
                this.IsDirty = true;
            }
        }

        public byte[] PhyQuery_benchmarkData
        {
            get
            {
                return this._PhyQuery_benchmarkData;
            }
            set
            {
                this._PhyQuery_benchmarkData = value;
                base.OnPropertyChanged(() => this.PhyQuery_benchmarkData);
                this.IsDirty = true;
            }
        }

        public byte[] ReportXML_benchmarkData
        {
            get
            {
                return this._ReportXML_benchmarkData;
            }
            set
            {
                this._ReportXML_benchmarkData = value;
                base.OnPropertyChanged(() => this.ReportXML_benchmarkData);
                this.IsDirty = true;
            }
        }

        public double BenchmarkRunDuration
        {
            get
            {
                // When both timestamps exist, the duration is recomputed from them and rounded to
                // two decimals. A start and an end 3.456 seconds apart give 3.46. The stored value
                // is returned unchanged only while either timestamp is missing.
                if (this.BenchmarkEndTime != null && this.BenchmarkStartTime != null)
                {
                    this._benchmarkRunDuration = Math.Round((this.BenchmarkEndTime.Value - this.BenchmarkStartTime.Value).TotalSeconds, 2);
                }
                return this._benchmarkRunDuration;
            }
            set
            {
                // An assigned duration survives only while a timestamp is missing; otherwise the
                // next read replaces it with the computed one.
                this._benchmarkRunDuration = value;
                base.OnPropertyChanged(() => this.BenchmarkRunDuration);
            }
        }

        [JsonIgnore]
        public DateTime? BenchmarkStartTime
        {
            get
            {
                return this._benchmarkStartTime;
            }
            set
            {
                this._benchmarkStartTime = value;
                base.OnPropertyChanged(() => this.BenchmarkStartTime);
            }
        }

        [JsonIgnore]
        public DateTime? BenchmarkEndTime
        {
            get
            {
                return this._benchmarkEndTime;
            }
            set
            {
                this._benchmarkEndTime = value;
                base.OnPropertyChanged(() => this.BenchmarkEndTime);
                // The duration depends on the end time, so its change is announced here as well.
                // Setting the start time does not announce it.
                base.OnPropertyChanged(() => this.BenchmarkRunDuration);
            }
        }

        public string ReportXML_benchmarkResult
        {
            get
            {
                return this._ReportXML_benchmarkResult;
            }
            set
            {
                this._ReportXML_benchmarkResult = value;
                base.OnPropertyChanged(() => this.ReportXML_benchmarkResult);
            }
        }

        public string ReportXML_BenchmarkUpdate
        {
            get
            {
                return this._ReportXML_benchmarkUpdate;
            }
            set
            {
                this._ReportXML_benchmarkUpdate = value;
                base.OnPropertyChanged(() => this.ReportXML_BenchmarkUpdate);
            }
        }

        public string PhyQuery_benchmarkResult
        {
            get
            {
                return this._PhyQuery_benchmarkResult;
            }
            set
            {
                this._PhyQuery_benchmarkResult = value;
                base.OnPropertyChanged(() => this.PhyQuery_benchmarkResult);
            }
        }

        public string PhyQuery_BenchmarkUpdate
        {
            get
            {
                return this._PhyQuery_benchmarkUpdate;
            }
            set
            {
                this._PhyQuery_benchmarkUpdate = value;
                base.OnPropertyChanged(() => this.PhyQuery_BenchmarkUpdate);
            }
        }

        public string LogQuery_benchmarkResult
        {
            get
            {
                return this._LogQuery_benchmarkResult;
            }
            set
            {
                this._LogQuery_benchmarkResult = value;
                base.OnPropertyChanged(() => this.LogQuery_benchmarkResult);
            }
        }

        public string LogQuery_BenchmarkUpdate
        {
            get
            {
                return this._LogQuery_benchmarkUpdate;
            }
            set
            {
                this._LogQuery_benchmarkUpdate = value;
                base.OnPropertyChanged(() => this.LogQuery_BenchmarkUpdate);
            }
        }

        public string Dashboard
        {
            get
            {
                if (string.IsNullOrEmpty(this._dashboard))
                {
                    this._dashboard = string.Empty;
                }
                return this._dashboard;
            }
            set
            {
                this._dashboard = value;
                base.OnPropertyChanged(() => this.Dashboard);
            }
        }

        public string Page
        {
            get
            {
                if (string.IsNullOrEmpty(this._page))
                {
                    this._page = string.Empty;
                }
                return this._page;
            }
            set
            {
                this._page = value;
                base.OnPropertyChanged(() => this.Page);
            }
        }

        public string Parameters
        {
            get
            {
                if (string.IsNullOrEmpty(this._parameters))
                {
                    this._parameters = string.Empty;
                }
                return this._parameters;
            }
            set
            {
                this._parameters = value;
                base.OnPropertyChanged(() => this.Parameters);
                // Changing the parameters marks the model dirty, while Dashboard and Page do not.
                this.IsDirty = true;
            }
        }

        public PhysicalQuerySettings Settings
        {
            get
            {
                return this._settings;
            }
            set
            {
                this._settings = value;
                base.OnPropertyChanged(() => this.Settings);
            }
        }

        public string ObjectType
        {
            get
            {
                if (string.IsNullOrEmpty(this._objectType))
                {
                    this._objectType = string.Empty;
                }
                return this._objectType;
            }
            set
            {
                this._objectType = value;
                base.OnPropertyChanged(() => this.ObjectType);
            }
        }

        public string Message
        {
            get
            {
                if (string.IsNullOrEmpty(this._message))
                {
                    this._message = string.Empty;
                }
                // Trimming on every read strips the leading Environment.NewLine that each step
                // puts before its text. Starting from empty, appending NewLine plus "Logical Query
                // Benchmark :..." and reading it back gives the text without the leading break.
                // Breaks between later entries stay, because only the two ends are trimmed.
                if (!string.IsNullOrEmpty(this._message))
                {
                    this._message = this._message.Trim();
                }
                return this._message;
            }
            set
            {
                this._message = value;
                base.OnPropertyChanged(() => this.Message);
            }
        }

        public void Benchmark()
        {
            // Cleared first so that the messages appended by the three steps describe only this
            // run.
            this.Message = string.Empty;
            Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, "Benchmarking " + this.ReportPath);
            // The start time is taken before the three service-bound steps, so the duration covers
            // all of them.
            this.BenchmarkStartTime = new DateTime?(DateTime.Now);
            if (this.ReportPath == null)
            {
                this.ReportPath = "";
            }
            // The order is required: PhyQuery_Benchmark builds its request from
            // LogQuery_benchmarkData, which LogQuery_Benchmark fills just before it. The report
            // XML step reads neither of the other two results.
            this.ResultXML_Benchmark();
            this.LogQuery_Benchmark();
            this.PhyQuery_Benchmark();
            string str = string.Empty;
            // Uses the same priority order as the final_status getter, but assigns through the
            // setter. That replaces any cached value with this run's result and raises a change
            // notification.
            str = this.REPORTXML_BENCHMARK_STATUS.ToString() + "," + this.PHYQUERY_BENCHMARK_STATUS.ToString() + "," + this.LOGQUERY_BENCHMARK_STATUS;
            if (str.Contains(EStatus.Running.ToString()) && !str.Contains(EStatus.Stopped.ToString()))
            {
                this.final_status = EStatus.Running;
            }
            else if (str.Contains(EStatus.Stopped.ToString()))
            {
                this.final_status = EStatus.Stopped;
            }
            else if (str.Contains(EStatus.Error.ToString()))
            {
                this.final_status = EStatus.Error;
            }
            else if (str.Contains(EStatus.Fail.ToString()))
            {
                this.final_status = EStatus.Fail;
            }
            else if (str.Contains(EStatus.Warning.ToString()))
            {
                this.final_status = EStatus.Warning;
            }
            else if (str.Contains(EStatus.None.ToString()))
            {
                this.final_status = EStatus.None;
            }
            else
            {
                this.final_status = EStatus.Pass;
            }
            // Setting the end time announces both BenchmarkEndTime and BenchmarkRunDuration. The
            // assignment below stores the same rounded seconds the getter would compute.
            this.BenchmarkEndTime = new DateTime?(DateTime.Now);
            if ((this.BenchmarkEndTime != null) && (this.BenchmarkStartTime != null))
            {
                this.BenchmarkRunDuration = Math.Round((this.BenchmarkEndTime.Value - this.BenchmarkStartTime.Value).TotalSeconds, 2);
            }
        }

        public void ResultXML_Benchmark()
        {
            try
            {
                string catalogoObject = string.Empty;
                // The BI model's web service version decides which service call fetches the
                // catalog object: Version6 uses the 10G call and every other version the 11G call.
                // A null BIModel throws here and ends in the outer catch as Error.
                if (this.BIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version6)
                {
                    Data.Service_10G.CatalogObject catalogObject10G = BIServiceContext.Instance.GetCatalogObjectWithNewSession_10G(this.BIModel, this.ReportPath);
                    // A missing catalog object records Error and clears the stored XML bytes,
                    // whose setter still sets IsDirty. It then returns at once, skipping the
                    // completion log line at the end of the try block.
                    if (catalogObject10G == null)
                    {
                        this.REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                        this.ReportXML_benchmarkResult = string.Empty;
                        this.Message = this.Message + Environment.NewLine + "Report XML Benchmark :" + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216"));
                        this.ReportXML_benchmarkData = null;
                        this.ReportXML_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                        this.ReportXML_BenchmarkUpdate ="/ "+ ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217"));

                        return;
                    }
                    catalogoObject = catalogObject10G.catalogObject;
                }
                else
                {
                    Data.Service_12C.CatalogObject catalogObject11G = BIServiceContext.Instance.GetCatalogObjectWithNewSession_11G(this.BIModel, this.ReportPath);
                    if (catalogObject11G == null)
                    {
                        this.REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                        this.ReportXML_benchmarkResult = string.Empty;
                        this.Message = this.Message + Environment.NewLine + "Report XML Benchmark :" + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216"));
                        this.ReportXML_benchmarkData = null;
                        this.ReportXML_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                        this.ReportXML_BenchmarkUpdate = "/ " + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217"));

                        return;
                    }
                    catalogoObject = catalogObject11G.catalogObject;
                }
                // Keeps the raw text so it can be restored if the line processing below throws.
                string xmlHeader = catalogoObject;
                try
                {
                    // Empty lines are dropped. The first remaining line gets <Catalog> appended
                    // and the last gets </Catalog>, and all lines are joined with no line breaks.
                    // The lines "<?xml version='1.0'?>", "<a/>" and "<b/>" become "<?xml
                    // version='1.0'?><Catalog><a/><b/></Catalog>", so several top-level elements
                    // end up under one root after the declaration. Text with no non-empty lines
                    // yields an empty string.
                    string[] separator = new string[] { "\r\n", "\n", "\n\r" };
                    string[] lines = catalogoObject.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                    string[] array = lines;
                    string line = "";
                    catalogoObject = "";
                    for (int i = 0; i < lines.Length; i++)
                    {
                        line = array[i];
                        if (i == 0)
                        {
                            line = array[i] + "<Catalog>";
                        }
                        else if (i == (lines.Length - 1))
                        {
                            line = array[i] + "</Catalog>";
                        }
                        else
                        {
                            line = array[i];
                        }
                        catalogoObject = catalogoObject + line;
                    }
                }
                catch
                {
                    catalogoObject = xmlHeader;
                }
                // Re-indents the wrapped text. If it cannot be parsed, ReAlignxml returns it
                // unchanged.
                catalogoObject = this.ReAlignxml(catalogoObject);

                this.ReportXML_benchmarkData = Encoding.UTF8.GetBytes(catalogoObject);
                if (this.ReportXML_benchmarkData != null)
                {
                    try
                    {
                        // The stored bytes are decoded again so the check below sees exactly the
                        // text that was saved.
                        using (StreamReader sr = new StreamReader(new MemoryStream(this.ReportXML_benchmarkData), Encoding.UTF8))
                        {
                            string ResultXL = sr.ReadToEnd();
                            this.REPORTXML_BENCHMARK_STATUS = EStatus.Pass;
                            // A result that starts with a DOCTYPE declaration is recorded as
                            // Error, but the bytes just stored are kept.
                            if (ResultXL.Trim().StartsWith("<!DOCTYPE"))
                            {


                                this.REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                                this.ReportXML_benchmarkResult = string.Empty;
                                this.Message = this.Message + Environment.NewLine + "Report XML Benchmark :" + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216"));
                                this.ReportXML_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                                this.ReportXML_BenchmarkUpdate = "/ " + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217"));

                            }
                            else
                            {
                                this.REPORTXML_BENCHMARK_STATUS = EStatus.Pass;
                                this.ReportXML_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                            }
                        }
                    }
                    catch (System.Exception exception)
                    {
                        // A failure while reading the bytes back is logged, recorded as Error, and
                        // its exception text is appended to Message.
                        Selvivik.Common.Logging.Logger4Net.WriteException(exception);
                        this.REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                        this.ReportXML_benchmarkResult = string.Empty;

                        this.Message = this.Message + Environment.NewLine + "Report XML Benchmark :" + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216")) + exception.Message;
                        this.ReportXML_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                        this.ReportXML_BenchmarkUpdate = "/ " + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217"));


                    }
                }
                else if (this.ObjectType != null)
                {
                    if (this.ObjectType.Trim().ToUpper() != "FOLDER")
                    {
                        this.REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                        this.ReportXML_benchmarkResult = string.Empty;

                        this.Message = this.Message + Environment.NewLine + "Report XML Benchmark :" + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216"));
                        this.ReportXML_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                        this.ReportXML_BenchmarkUpdate = "/ " + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217"));

                    }
                    else
                    {
                        this.REPORTXML_BENCHMARK_STATUS = EStatus.Pass;
                        this.ReportXML_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                        this.Message = this.Message + Environment.NewLine + "Report XML Benchmark : Cannot view data of this object type.";
                    }
                }
                else
                {
                    this.REPORTXML_BENCHMARK_STATUS = EStatus.Pass;
                    this.ReportXML_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                    this.Message = this.Message + Environment.NewLine + "Report XML Benchmark : Cannot view data of this object type.";

                }

                // Reached after every branch above, so the stored update text is the plain message
                // even where an error branch set the "/ "-prefixed form.
                this.ReportXML_BenchmarkUpdate = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217")).ToString();
                this.IsDirty = true;
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, this.ReportPath + "Report XML benchmarked.");
            }
            catch (System.Exception exception)
            {
                // Exceptions from the service lookups, from a null BIModel or from the text
                // processing in the try block land here. They record Error with the exception text
                // appended to Message, and the completion log line is skipped.
                this.REPORTXML_BENCHMARK_STATUS = EStatus.Error;
                this.ReportXML_benchmarkResult = string.Empty;
                this.Message = this.Message + Environment.NewLine + "Report XML Benchmark :" + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216")) + exception.Message;
                Selvivik.Common.Logging.Logger4Net.WriteException(exception);
                this.ReportXML_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                this.ReportXML_BenchmarkUpdate = "/ " + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217"));

            }
        }

        public void PhyQuery_Benchmark()
        {
            try
            {
                string ResultXML = string.Empty;
                string getSubjectArea = string.Empty;
                // A fresh identifier is made on each run. The "N" format gives 32 hex digits
                // without hyphens, the first 30 are kept, and that value is passed with the
                // physical query request.
                this.Guid_Val = Guid.NewGuid().ToString("N").Substring(0, 30);
                // The service is called only when LogQuery_benchmarkData holds bytes. Otherwise
                // ResultXML stays empty and the Error branch below is taken without any service
                // call.
                if ((this.LogQuery_benchmarkData != null) && (this.LogQuery_benchmarkData.Count<byte>() > 0))
                {
                    // The logical query bytes are decoded as UTF-8, the timeout comes from
                    // Settings, and the service reports the subject area back through the ref
                    // argument.
                    ResultXML = BIServiceContext.Instance.GetPhysicalQuery(this.BIModel, Encoding.UTF8.GetString(this.LogQuery_benchmarkData), this.Guid_Val, this.Settings.TimeOut, ref getSubjectArea);
                }
                // Assigned even when no call was made, in which case SubjectArea becomes empty.
                this.SubjectArea = getSubjectArea;
                if (ResultXML != string.Empty)
                {
                    this.PHYQUERY_BENCHMARK_STATUS = EStatus.Pass;
                    this.PhyQuery_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                    Message = Message + Environment.NewLine + "Physical Query Benchmark Successful.";
                    this.PhyQuery_benchmarkData = Encoding.UTF8.GetBytes(ResultXML);
                }
                else
                {
                    this.PHYQUERY_BENCHMARK_STATUS = EStatus.Error;
                    this.PhyQuery_benchmarkResult = string.Empty;
                    this.Message = this.Message + Environment.NewLine + "Physical Query Benchmark :" + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216"));
                    this.PhyQuery_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                    this.PhyQuery_BenchmarkUpdate = "/ " + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217"));

                }
                // Runs after both branches, so the stored update text ends up as the plain message
                // in either case.
                this.PhyQuery_BenchmarkUpdate = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217")).ToString();
                this.IsDirty = true;
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, this.ReportPath + "Physical Query benchmarked.");
            }
            catch (System.Exception exception)
            {
                // Any exception from the service call or the steps above records Error and appends
                // the exception text, and the completion log line is skipped.
                this.PHYQUERY_BENCHMARK_STATUS = EStatus.Error;
                this.PhyQuery_benchmarkResult = string.Empty;
                this.Message = this.Message + Environment.NewLine + "Physical Query Benchmark :" + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216")) + exception.Message;
                Selvivik.Common.Logging.Logger4Net.WriteException(exception);
                this.PhyQuery_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                this.PhyQuery_BenchmarkUpdate = "/ " + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217"));

            }
        }

        public void LogQuery_Benchmark()
        {
            try
            {
                string ResultXML = string.Empty;
                // Fetches the logical query by report path. On success its bytes become the input
                // that PhyQuery_Benchmark reads next.
                ResultXML = BIServiceContext.Instance.GetLogicalQuery(this.BIModel, this.ReportPath);
                // A null result is not equal to string.Empty, so it takes this branch.
                // Encoding.UTF8.GetBytes then throws on null, and the catch below changes the
                // status to Error.
                if (ResultXML != string.Empty)
                {
                    this.LOGQUERY_BENCHMARK_STATUS = EStatus.Pass;
                    this.LogQuery_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                    this.LogQuery_benchmarkData = Encoding.UTF8.GetBytes(ResultXML);
                }
                else
                {
                    // An empty result does not clear LogQuery_benchmarkData, so the physical step
                    // that follows in Benchmark works from whatever bytes that property already
                    // held.
                    this.LOGQUERY_BENCHMARK_STATUS = EStatus.Error;
                    this.LogQuery_benchmarkResult = string.Empty;
                    this.Message = this.Message + Environment.NewLine + "Logical Query Benchmark :" + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216"));
                    this.LogQuery_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                    this.LogQuery_BenchmarkUpdate = "/ " + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217"));

                }
                this.LogQuery_BenchmarkUpdate = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217")).ToString();
                this.IsDirty = true;
                Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, this.ReportPath + "Logical Query benchmarked.");
            }
            catch (System.Exception exception)
            {
                this.LOGQUERY_BENCHMARK_STATUS = EStatus.Error;
                this.LogQuery_benchmarkResult = string.Empty;
                this.Message = this.Message + Environment.NewLine + "Logical Query Benchmark :" + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216")) + exception.Message;
                Selvivik.Common.Logging.Logger4Net.WriteException(exception);
                this.LogQuery_benchmarkResult = ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218")).ToString();
                this.LogQuery_BenchmarkUpdate = "/ " + ((object)Selvivik.Common.GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217"));

            }
        }

        /// <summary>
        /// Pretty-prints an XML string with tab indentation and CRLF line breaks. If reading or
        /// writing throws, it returns the input unchanged.
        /// </summary>
        public string ReAlignxml(string xmlstring)
        {

            string ResultElement = xmlstring;
            string result;
            try
            {
                StringBuilder stringbuilder = new StringBuilder("");
                // NewLineHandling.Replace also turns line breaks inside copied text into the
                // configured CRLF. Auto conformance lets the writer accept either a whole document
                // or a fragment.
                XmlWriterSettings xWrSt = new XmlWriterSettings
                {
                    Indent = true,
                    IndentChars = "\t",
                    NewLineChars = "\r\n",
                    NewLineHandling = NewLineHandling.Replace,
                    ConformanceLevel = ConformanceLevel.Auto
                };
                using (XmlWriter writer = XmlWriter.Create(stringbuilder, xWrSt))
                {
                    // Fragment conformance lets the reader accept input without a single root
                    // element, such as several sibling elements.
                    XmlReaderSettings xset = new XmlReaderSettings
                    {
                        ConformanceLevel = ConformanceLevel.Fragment
                    };

                    XmlReader reader = XmlReader.Create(new StringReader(xmlstring), xset);
                    // Copies every node from the reader's start to its end into the writer. The
                    // true argument also copies default attributes.
                    writer.WriteNode(reader, true);
                }

                // Read only after the using block has disposed the writer, which flushes any
                // buffered output into the builder.
                result = stringbuilder.ToString();
            }
            catch
            {
                result = ResultElement;
            }
            return result;
        }

        /// <summary>
        /// Returns 0 for null or for text that does not parse, because TryParse sets the out value
        /// to 0 on failure. Parsing follows the current culture, so "3.5" gives 3.5 only where '.'
        /// is the decimal separator. The method reads no instance state.
        /// </summary>
        public double GetDoubleValue(object val)
        {
            double result = 0.0;
            if (val != null)
            {
                double.TryParse(val.ToString(), out result);
            }
            return result;
        }

        /// <summary>
        /// Excluded from JSON and kept apart from the three step statuses; final_status does not
        /// take it into account.
        /// </summary>
        [JsonIgnore]
        public EStatus DataLoadStatus
        {
            get
            {
                return this._dataLoadStatus;
            }
            set
            {
                this._dataLoadStatus = value;
                base.OnPropertyChanged(() => this.DataLoadStatus);
            }
        }
    }
}
