/*
 * Holds one run of a report check against a BI web service. The PreRunModel supplies benchmark
 * bytes and connection details. Run fetches three target artifacts: the report's catalog XML, its
 * logical query, and the physical query built from that logical query. Compare then checks each
 * artifact against its benchmark by trimmed text equality. Each artifact has a run status and a
 * differences status, and the three run statuses fold into final_runStatus by a fixed precedence.
 * Call Run before Compare, because the compare methods read the target bytes that Run stores.
 * Status changes raise property-change notifications, and the fetch and compare steps append their
 * text to Message.
 */
using Selvivik.Common.Logging;
using Selvivik.Data;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Common.Data;
using Selvivik.Data.Service_12C;

namespace Selvivik.CommonControls.Model.PhysicalQuery
{
    public partial class PhysicalQueryRunModel : SelvivikViewModelBase
    {
        #region fields

        #region primary attributes
        private int _tcRunId;
        private bool _run_completed;
        private string _disposition;
        private string _unique_name;
        /// <summary>
        /// None means "not decided yet": the final_runStatus getter then derives a value from the
        /// three compare statuses and stores it here.
        /// </summary>
        private EStatus _final_runStatus;
        private EStatus _ReportXML_CompareRunStatus;
        private EStatus _PhyQuery_CompareRunStatus;
        private EStatus _LogQuery_CompareRunStatus;
        private DateTime? _startTime;
        private DateTime? _endTime;
        /// <summary>
        /// Holds a stored duration in seconds, but the RunDuration getter overwrites it whenever
        /// both StartTime and EndTime are set.
        /// </summary>
        private double _runDuration;
        /// <summary>
        /// Raw artifact bytes, written as UTF-8 by the target methods. A field is null before a
        /// fetch, after a failed fetch, or when Run drops an Error part. LogQuery_TargetData is
        /// also the input for PhyQuery_Target.
        /// </summary>
        private byte[] _LogQuery_TargetData;
        private byte[] _PhyQuery_TargetData;
        private byte[] _ReportXML_TargetData;
        /// <summary>
        /// These record the outcome of the compare step (No_Differences, Differences_Found or
        /// NotFound; Run resets them to None). They are kept apart from the *_CompareRunStatus
        /// fields, which track the fetch and compare progress.
        /// </summary>
        private EStatus _ReportXML_differences;
        private EStatus _PhyQuery_differences;
        private EStatus _LogQuery_differences;
        private string _message;
        CookieContainer _container;
        private int _testplanRunId;
        #endregion

        #region inner entities
        /// <summary>
        /// Both start as new instances, so they are non-null until a caller assigns something else.
        /// </summary>
        private PhysicalQueryModel _PreRunModel = new PhysicalQueryModel();
        private PhysicalQuerySettings _settings = new PhysicalQuerySettings();
        /// <summary>
        /// PhyQuery_Target regenerates this on every call and passes it along with the physical
        /// query request.
        /// </summary>
        private string _Guid_Val;
        #endregion

        #endregion

        #region properties

        #region primary attributes

        public int TcRunId
        {
            get
            {
                return _tcRunId;
            }
            set
            {
                _tcRunId = value;
                OnPropertyChanged(() => TcRunId);
            }
        }

        public bool run_completed
        {
            get { return _run_completed; }
            set
            {
                _run_completed = value;
                OnPropertyChanged(() => run_completed);
            }
        }

        public string Disposition
        {
            get
            {
                // Null is turned into an empty string and stored, so readers never get null.
                if (String.IsNullOrEmpty(_disposition))
                {
                    _disposition = String.Empty;
                }
                return _disposition;
            }
            set
            {
                _disposition = value;
                OnPropertyChanged(() => Disposition);
            }
        }

        public string Unique_name
        {
            get
            {
                // Generated on first read when empty: a new GUID with its dashes removed, which
                // gives 32 hex digits. It then stays stable until it is set again. Setting null or
                // empty causes a fresh value on the next read. The setter raises no change
                // notification.
                if (String.IsNullOrEmpty(_unique_name))
                {
                    _unique_name = Guid.NewGuid().ToString().Replace("-", String.Empty);
                }
                return _unique_name;
            }
            set
            {
                _unique_name = value;
            }
        }

        public EStatus final_runStatus
        {
            get
            {
                // Only derives a value while the field is None. The three statuses are joined as
                // text and checked by name in this order: Running (only if nothing is Stopped),
                // Stopped, Error, Fail, Warning, None, and otherwise Pass. For example, Pass,
                // Fail, Error gives "Pass,Fail,Error", and the result is Error. The derived value
                // is cached without raising a notification, and it stays until the setter changes
                // it.
                if (_final_runStatus == EStatus.None)
                {
                    string str = ReportXML_CompareRunStatus.ToString() + "," + PhyQuery_CompareRunStatus.ToString() + "," + LogQuery_CompareRunStatus.ToString();
                    if (str.Contains((EStatus.Running).ToString()) && !str.Contains((EStatus.Stopped).ToString()))
                    {
                        _final_runStatus = EStatus.Running;
                    }
                    else if (str.Contains((EStatus.Stopped).ToString()))
                    {
                        _final_runStatus = EStatus.Stopped;
                    }
                    else if (str.Contains((EStatus.Error).ToString()))
                    {
                        _final_runStatus = EStatus.Error;
                    }
                    else if (str.Contains((EStatus.Fail).ToString()))
                    {
                        _final_runStatus = EStatus.Fail;
                    }
                    else if (str.Contains((EStatus.Warning).ToString()))
                    {
                        _final_runStatus = EStatus.Warning;
                    }
                    else if (str.Contains((EStatus.None).ToString()))
                    {
                        _final_runStatus = EStatus.None;
                    }
                    else
                    {
                        _final_runStatus = EStatus.Pass;
                    }
                }
                return _final_runStatus;
            }
            set
            {
                _final_runStatus = value;
                OnPropertyChanged(() => final_runStatus);
            }
        }

        public EStatus ReportXML_CompareRunStatus
        {
            get
            {
                return _ReportXML_CompareRunStatus;
            }
            set
            {
                _ReportXML_CompareRunStatus = value;
                OnPropertyChanged(() => ReportXML_CompareRunStatus);
            }
        }

        public EStatus PhyQuery_CompareRunStatus
        {
            get
            {
                return _PhyQuery_CompareRunStatus;
            }
            set
            {
                _PhyQuery_CompareRunStatus = value;
                OnPropertyChanged(() => PhyQuery_CompareRunStatus);
            }
        }

        public EStatus LogQuery_CompareRunStatus
        {
            get
            {
                return _LogQuery_CompareRunStatus;
            }
            set
            {
                _LogQuery_CompareRunStatus = value;
                OnPropertyChanged(() => LogQuery_CompareRunStatus);
            }
        }

        public DateTime? StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
                OnPropertyChanged(() => StartTime);
            }
        }

        public DateTime? EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
                OnPropertyChanged(() => EndTime);
            }
        }

        public double RunDuration
        {
            get
            {
                // Recomputed from the two times on every read, rounded to two decimals. For
                // example, 10:00:00.000 to 10:00:01.234 gives 1.23. A value set directly only
                // survives while one of the times is null.
                if (this.EndTime!=null&&this.StartTime!=null)
                {
                    TimeSpan timespan = ((DateTime)this.EndTime - (DateTime)this.StartTime);
                    _runDuration = Math.Round(timespan.TotalSeconds, 2);
                }
                return _runDuration;
            }
            set
            {
                _runDuration = value;
                OnPropertyChanged(() => RunDuration);
            }
        }

        public byte[] LogQuery_TargetData
        {
            get
            {
                return _LogQuery_TargetData;
            }
            set
            {
                _LogQuery_TargetData = value;
                OnPropertyChanged(() => LogQuery_TargetData);
            }
        }

        public byte[] PhyQuery_TargetData
        {
            get
            {
                return _PhyQuery_TargetData;
            }
            set
            {
                _PhyQuery_TargetData = value;
                OnPropertyChanged(() => PhyQuery_TargetData);
            }
        }

        public byte[] ReportXML_TargetData
        {
            get
            {
                return _ReportXML_TargetData;
            }
            set
            {
                _ReportXML_TargetData = value;
                OnPropertyChanged(() => ReportXML_TargetData);
            }
        }

        public EStatus ReportXML_Differences
        {
            get
            {
                return _ReportXML_differences;
            }
            set
            {
                _ReportXML_differences = value;
                OnPropertyChanged(() => ReportXML_Differences);
            }
        }

        public EStatus PhyQuery_Differences
        {
            get
            {
                return _PhyQuery_differences;
            }
            set
            {
                _PhyQuery_differences = value;
                OnPropertyChanged(() => PhyQuery_Differences);
            }
        }

        public EStatus LogQuery_Differences
        {
            get
            {
                return _LogQuery_differences;
            }
            set
            {
                _LogQuery_differences = value;
                OnPropertyChanged(() => LogQuery_Differences);
            }
        }

        public PhysicalQueryModel PreRunModel
        {
            get
            {
                return _PreRunModel;
            }
            set
            {
                _PreRunModel = value;
                OnPropertyChanged(() => PreRunModel);
            }
        }

        public string Message
        {
            get
            {
                // Null becomes empty, and any other value is trimmed and stored back. So when a
                // newline is prefixed to an empty message, it disappears on the next read, and
                // text appended without a separator runs straight on.
                if (String.IsNullOrEmpty(_message))
                {
                    _message = String.Empty;
                }
                if (!string.IsNullOrEmpty(_message))
                {
                    _message = _message.Trim();
                }
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged(() => Message);
            }
        }

        public CookieContainer Container
        {
            // The setter raises no change notification, unlike most properties here.
            get
            {
                return _container;
            }
            set
            {
                _container = value;
            }
        }

        public int TestplanRunId
        {
            get
            {
                return _testplanRunId;
            }
            set
            {
                _testplanRunId = value;
                OnPropertyChanged(() => TestplanRunId);
            }
        }

        public PhysicalQuerySettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }

        public string Guid_Val
        {
            get
            {
                if (String.IsNullOrEmpty(_Guid_Val))
                {
                    _Guid_Val = String.Empty;
                }
                return _Guid_Val;
            }
            set
            {
                _Guid_Val = value;
                OnPropertyChanged(() => Guid_Val);
            }
        }
        #endregion

        #endregion

        #region ctor

        public PhysicalQueryRunModel()
        {

        }

        #endregion

        #region methods

        /// <summary>
        /// Fetches the three target artifacts without comparing them. The parts end up Found on
        /// success and Error when their fetch fails, and final_runStatus then reads Running,
        /// meaning the comparison is still pending.
        /// </summary>
        public void Run()
        {
            ReportXML_Differences = EStatus.None;
            LogQuery_Differences = EStatus.None;
            PhyQuery_Differences = EStatus.None;
            ReportXML_CompareRunStatus = EStatus.Running;
            LogQuery_CompareRunStatus = EStatus.Running;
            PhyQuery_CompareRunStatus = EStatus.Running;
            final_runStatus = EStatus.Running;
            // Assigns the same instance back only to raise a change notification for Settings.
            Settings = Settings;
            // Both times are set to the same instant, so RunDuration reads 0 while the fetches are
            // in progress.
            StartTime = DateTime.Now;
            EndTime = DateTime.Now;
            try
            {
                // The order matters: PhyQuery_Target decodes LogQuery_TargetData as its input. If
                // the physical query ran first, it would see null (or data from an earlier run)
                // and record Error.
                ResultXML_Target();
                LogQuery_Target();
                PhyQuery_Target();
                // Each target method catches its own failures and records Pass or Error. These
                // lines replace Pass with Found, and an Error part keeps Error and drops its data.
                if (this.ReportXML_CompareRunStatus != EStatus.Error) this.ReportXML_CompareRunStatus = EStatus.Found; else this.ReportXML_TargetData = null;
                if (this.LogQuery_CompareRunStatus != EStatus.Error) this.LogQuery_CompareRunStatus = EStatus.Found; else this.LogQuery_TargetData = null;
                if (this.PhyQuery_CompareRunStatus != EStatus.Error) this.PhyQuery_CompareRunStatus = EStatus.Found; else this.PhyQuery_TargetData = null;
            }
            catch (Exception ex)
            {
                // This is reached only if something outside the three target methods throws,
                // because each of them catches its own exceptions. All three parts are then marked
                // Error.
                this.ReportXML_CompareRunStatus = EStatus.Error;
                this.LogQuery_CompareRunStatus = EStatus.Error;
                this.PhyQuery_CompareRunStatus = EStatus.Error;
                Message = ex.Message;
            }
            // After the try block, each part is Found or Error. Here Found ranks above Error and
            // maps to Running, meaning the run is waiting for Compare. For example, Found, Found,
            // Error gives Running, and only Error, Error, Error gives Error.
            string str1 = ReportXML_CompareRunStatus.ToString() + "," + PhyQuery_CompareRunStatus.ToString() + "," + LogQuery_CompareRunStatus.ToString();
            if (str1.Contains((EStatus.Running).ToString()) && !str1.Contains((EStatus.Stopped).ToString()))
            {
                final_runStatus = EStatus.Running;
            }
            else if (str1.Contains((EStatus.Stopped).ToString()))
            {
                final_runStatus = EStatus.Stopped;
            }
            else if (str1.Contains((EStatus.Found).ToString()))
            {
                final_runStatus = EStatus.Running;
            }
            else if (str1.Contains((EStatus.Error).ToString()))
            {
                final_runStatus = EStatus.Error;
            }
            else if (str1.Contains((EStatus.Fail).ToString()))
            {
                final_runStatus = EStatus.Fail;
            }
            else if (str1.Contains((EStatus.Warning).ToString()))
            {
                final_runStatus = EStatus.Warning;
            }
            else if (str1.Contains((EStatus.None).ToString()))
            {
                final_runStatus = EStatus.None;
            }
            else
            {
                final_runStatus = EStatus.Pass;
            }
            OnPropertyChanged(() => final_runStatus);
            // RunDuration is assigned the unrounded seconds, but its getter recomputes the rounded
            // value from these same times.
            EndTime = DateTime.Now;
            if (this.EndTime != null && this.StartTime != null)
            {
                TimeSpan timespan = ((DateTime)this.EndTime - (DateTime)this.StartTime);
                RunDuration = timespan.TotalSeconds;
            }
        }

        /// <summary>
        /// Expects Run to have filled the target bytes and PreRunModel to hold the benchmarks. Each
        /// compare method logs and swallows its own exceptions, so this catch only guards the
        /// status fold. If a compare method throws before setting its status, that part keeps Found
        /// and the fold below reports Running.
        /// </summary>
        public void Compare()
        {
            try
            {
                CompareResultXML();
                CompareLogQuery();
                ComparePhyQuery();
                // After comparing, the parts are normally Pass, Fail or Error, so the fold gives
                // Error if any part is Error, otherwise Fail if any part is Fail, otherwise Pass.
                // For example, Pass, Fail, Pass gives Fail.
                string str1 = ReportXML_CompareRunStatus.ToString() + "," + PhyQuery_CompareRunStatus.ToString() + "," + LogQuery_CompareRunStatus.ToString();
                if (str1.Contains((EStatus.Running).ToString()) && !str1.Contains((EStatus.Stopped).ToString()))
                {
                    final_runStatus = EStatus.Running;
                }
                else if (str1.Contains((EStatus.Stopped).ToString()))
                {
                    final_runStatus = EStatus.Stopped;
                }
                else if (str1.Contains((EStatus.Found).ToString()))
                {
                    final_runStatus = EStatus.Running;
                }
                else if (str1.Contains((EStatus.Error).ToString()))
                {
                    final_runStatus = EStatus.Error;
                }
                else if (str1.Contains((EStatus.Fail).ToString()))
                {
                    final_runStatus = EStatus.Fail;
                }
                else if (str1.Contains((EStatus.Warning).ToString()))
                {
                    final_runStatus = EStatus.Warning;
                }
                else if (str1.Contains((EStatus.None).ToString()))
                {
                    final_runStatus = EStatus.None;
                }
                else
                {
                    final_runStatus = EStatus.Pass;
                }
                OnPropertyChanged(() => final_runStatus);
            }
            catch (Exception err)
            {
                Logger4Net.WriteException(err);
            }
        }
        /// <summary>
        /// Decides ReportXML_Differences and ReportXML_CompareRunStatus. A missing benchmark or
        /// missing target sets Error with an explanatory message. When both are present, the texts
        /// are compared: equal gives No_Differences with Pass, and unequal gives Differences_Found
        /// with Fail. Exceptions are logged, and the statuses reached so far are kept.
        /// </summary>
        public void CompareResultXML()
        {
            try
            {
                bool isComparePossible = true;
                string sMessage;
                // The wording depends on the benchmark status recorded in PreRunModel. NotFound
                // there leads to the "Not Found" text and Differences NotFound; any other value
                // counts as a missing benchmark with Differences_Found.
                if (PreRunModel == null || (PreRunModel.ReportXML_benchmarkData == null) || PreRunModel.ReportXML_benchmarkData.Length == 0)
                {
                    sMessage = string.Empty;
                    if (PreRunModel.REPORTXML_BENCHMARK_STATUS == EStatus.NotFound)
                    {
                        sMessage = " Report XML Benchmark Not Found.";
                        ReportXML_Differences = EStatus.NotFound;
                    }
                    else
                    {
                        sMessage = " Report XML Benchmark missing.";
                        ReportXML_Differences = EStatus.Differences_Found;
                    }
                    Message += sMessage;
                    isComparePossible = false;
                    ReportXML_CompareRunStatus = EStatus.Error;
                }
                // The "Not Found" wording is chosen only while the run status still reads
                // NotFound. In other cases, including after the check above has set Error, the
                // "missing" wording and Differences_Found are used.
                if (ReportXML_TargetData == null || (ReportXML_TargetData == null || ReportXML_TargetData.Length == 0))
                {
                    sMessage = string.Empty;
                    if (ReportXML_CompareRunStatus == EStatus.NotFound)
                    {
                        sMessage = " Report XML Result Not Found.";
                        ReportXML_Differences = EStatus.NotFound;
                    }
                    else
                    {
                        sMessage = " Report XML Result missing.";
                        ReportXML_Differences = EStatus.Differences_Found;
                    }
                    Message += sMessage;
                    isComparePossible = false;
                    ReportXML_CompareRunStatus = EStatus.Error;
                }
                // When both the benchmark and the target are absent, Differences ends as NotFound,
                // overriding Differences_Found from the checks above.
                if (PreRunModel == null || PreRunModel.ReportXML_benchmarkData == null || PreRunModel.ReportXML_benchmarkData.Length == 0)
                {
                    if (ReportXML_TargetData == null || ReportXML_TargetData.Length == 0)
                    {
                        ReportXML_Differences = EStatus.NotFound;
                    }
                }
                if (isComparePossible)
                {

                    // Both byte arrays are decoded with the platform default encoding, trimmed,
                    // and compared ordinally. So whitespace at the ends is ignored, but any inner
                    // change, including indentation or attribute order, counts as a difference.
                    // For example, "<a/>\r\n" equals "<a/>".
                    string bencmark_res = Encoding.Default.GetString(PreRunModel.ReportXML_benchmarkData);
                    string target_res = Encoding.Default.GetString(ReportXML_TargetData);
                    if (!bencmark_res.Trim().Equals(target_res.Trim()))
                    {
                        Message += "Found Differences.";
                        ReportXML_Differences = EStatus.Differences_Found;
                        ReportXML_CompareRunStatus = EStatus.Fail;
                    }
                    else
                    {
                        ReportXML_Differences = EStatus.No_Differences;
                        ReportXML_CompareRunStatus = EStatus.Pass;
                        Message = Message ?? "";
                    }
                }
            }
            catch (Exception err)
            {
                Logger4Net.WriteException(err);
            }
        }
        /// <summary>
        /// Follows the same steps and outcomes as CompareResultXML, applied to the physical query
        /// bytes and PHYQUERY_BENCHMARK_STATUS.
        /// </summary>
        public void ComparePhyQuery()
        {
            try
            {
                bool isComparePossible = true;

                string sMessage;
                if (PreRunModel == null || (PreRunModel.PhyQuery_benchmarkData == null) || PreRunModel.PhyQuery_benchmarkData.Length == 0)
                {
                    sMessage = string.Empty;
                    if (PreRunModel.PHYQUERY_BENCHMARK_STATUS == EStatus.NotFound)
                    {
                        sMessage = " Physical Query Benchmark Not Found.";
                        PhyQuery_Differences = EStatus.NotFound;
                    }
                    else
                    {
                        sMessage = " Physical Query Benchmark missing.";
                        PhyQuery_Differences = EStatus.Differences_Found;
                    }
                    Message += sMessage;
                    isComparePossible = false;
                    PhyQuery_CompareRunStatus = EStatus.Error;
                }
                if (PhyQuery_TargetData == null || (PhyQuery_TargetData == null || PhyQuery_TargetData.Length == 0))
                {
                    sMessage = string.Empty;
                    if (PhyQuery_CompareRunStatus == EStatus.NotFound)
                    {
                        sMessage = " Physical Query Result Not Found.";
                        PhyQuery_Differences = EStatus.NotFound;
                    }
                    else
                    {
                        sMessage = " Physical Query Result missing.";
                        PhyQuery_Differences = EStatus.Differences_Found;
                    }
                    Message += sMessage;
                    isComparePossible = false;
                    PhyQuery_CompareRunStatus = EStatus.Error;
                }
                if (PreRunModel == null || PreRunModel.PhyQuery_benchmarkData == null || PreRunModel.PhyQuery_benchmarkData.Length == 0)
                {
                    if (PhyQuery_TargetData == null || PhyQuery_TargetData.Length == 0)
                    {
                        PhyQuery_Differences = EStatus.NotFound;
                    }
                }
                if (isComparePossible)
                {

                    string bencmark_res = Encoding.Default.GetString(PreRunModel.PhyQuery_benchmarkData);
                    string target_res = Encoding.Default.GetString(PhyQuery_TargetData);
                    if (!bencmark_res.Trim().Equals(target_res.Trim()))
                    {
                        Message += "Found Differences.";
                        PhyQuery_Differences = EStatus.Differences_Found;
                        PhyQuery_CompareRunStatus = EStatus.Fail;
                    }
                    else
                    {
                        PhyQuery_Differences = EStatus.No_Differences;
                        PhyQuery_CompareRunStatus = EStatus.Pass;
                        Message = Message ?? "";
                    }
                }
            }
            catch (Exception err)
            {
                Logger4Net.WriteException(err);
            }
        }
        /// <summary>
        /// Follows the same steps and outcomes as CompareResultXML, applied to the logical query
        /// bytes and LOGQUERY_BENCHMARK_STATUS.
        /// </summary>
        public void CompareLogQuery()
        {
            try
            {
                bool isComparePossible = true;

                string sMessage;
                if (PreRunModel == null || (PreRunModel.LogQuery_benchmarkData == null) || PreRunModel.LogQuery_benchmarkData.Length == 0)
                {
                    sMessage = string.Empty;
                    if (PreRunModel.LOGQUERY_BENCHMARK_STATUS == EStatus.NotFound)
                    {
                        sMessage = " Logical Query Benchmark Not Found.";
                        LogQuery_Differences = EStatus.NotFound;
                    }
                    else
                    {
                        sMessage = " Logical Query Benchmark missing.";
                        LogQuery_Differences = EStatus.Differences_Found;
                    }
                    Message += sMessage;
                    isComparePossible = false;
                    LogQuery_CompareRunStatus = EStatus.Error;
                }
                if (LogQuery_TargetData == null || (LogQuery_TargetData == null || LogQuery_TargetData.Length == 0))
                {
                    sMessage = string.Empty;
                    if (LogQuery_CompareRunStatus == EStatus.NotFound)
                    {
                        sMessage = " Logical Query Result Not Found.";
                        LogQuery_Differences = EStatus.NotFound;
                    }
                    else
                    {
                        sMessage = " Logical Query Result missing.";
                        LogQuery_Differences = EStatus.Differences_Found;
                    }
                    Message += sMessage;
                    isComparePossible = false;
                    LogQuery_CompareRunStatus = EStatus.Error;
                }
                if (PreRunModel == null || PreRunModel.LogQuery_benchmarkData == null || PreRunModel.LogQuery_benchmarkData.Length == 0)
                {
                    if (LogQuery_TargetData == null || LogQuery_TargetData.Length == 0)
                    {
                        LogQuery_Differences = EStatus.NotFound;
                    }
                }
                if (isComparePossible)
                {

                    string bencmark_res = Encoding.Default.GetString(PreRunModel.LogQuery_benchmarkData);
                    string target_res = Encoding.Default.GetString(LogQuery_TargetData);
                    if (!bencmark_res.Trim().Equals(target_res.Trim()))
                    {
                        Message += "Found Differences.";
                        LogQuery_Differences = EStatus.Differences_Found;
                        LogQuery_CompareRunStatus = EStatus.Fail;
                    }
                    else
                    {
                        LogQuery_Differences = EStatus.No_Differences;
                        LogQuery_CompareRunStatus = EStatus.Pass;
                        Message = Message ?? "";
                    }
                }
            }
            catch (Exception err)
            {
                Logger4Net.WriteException(err);
            }
        }

        /// <summary>
        /// Fetches the report's catalog object text from the BI service, wraps its body in a
        /// Catalog element, re-indents it, and stores it as UTF-8 bytes. ReportXML_CompareRunStatus
        /// ends as Pass or Error, and on every failure path the message text is looked up by error
        /// code and appended to Message.
        /// </summary>
        public void ResultXML_Target()
        {
            try
            {
                string stringreportresult = string.Empty;
                Selvivik.Data.Service_10G.CatalogObject cobj_10G;
                Selvivik.Data.Service_12C.CatalogObject cobj_12G;
                // The "All" web service version uses the 10G call. Every other version uses the
                // 11G call, which returns a Service_12C catalog object. In both branches a null
                // result ends the method with Error and no data.
                if (PreRunModel.BIModel.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.All)
                {
                    cobj_10G = Selvivik.Data.BIServiceContext.Instance.GetCatalogObjectWithNewSession_10G(PreRunModel.BIModel, PreRunModel.ReportPath);
                    if (cobj_10G != null)
                    {
                        stringreportresult = cobj_10G.catalogObject;
                    }
                    else
                    {
                        ReportXML_CompareRunStatus = EStatus.Error;
                        Message = Message + Environment.NewLine + "Report XML Target :" +
                                    GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216");
                        ReportXML_TargetData = null;
                        return;
                    }
                }
                else
                {
                    cobj_12G = Selvivik.Data.BIServiceContext.Instance.GetCatalogObjectWithNewSession_11G(PreRunModel.BIModel, PreRunModel.ReportPath);
                    if (cobj_12G != null)
                    {
                        stringreportresult = cobj_12G.catalogObject;
                    }
                    else
                    {
                        ReportXML_CompareRunStatus = EStatus.Error;
                        Message = Message + Environment.NewLine + "Report XML Target :" +
                                    GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216");
                        ReportXML_TargetData = null;
                        return;
                    }
                }
                string stringreportresult2 = stringreportresult;
                try
                {
                    // The text is split into non-empty lines and joined with no separators.
                    // "<Catalog>" goes after the first line and "</Catalog>" after the last. For
                    // example, the lines "<?xml ...?>", "<a>" and "</a>" become "<?xml
                    // ...?><Catalog><a></a></Catalog>".
                    string[] stringSeparators = new string[] { "\r\n", "\n", "\n\r" };
                    string[]
                         arraystring = stringreportresult.Split(stringSeparators, StringSplitOptions.RemoveEmptyEntries);
                    string line = "";
                    stringreportresult = "";
                    for (int i = 0; i < arraystring.Length; i++)
                    {
                        if (i == 0)
                        {
                            line = arraystring[i] + "<Catalog>";
                        }
                        else if (i == arraystring.Length - 1)
                        {
                            line = arraystring[i] + "</Catalog>";
                        }
                        else
                        {
                            line = arraystring[i];
                        }
                        stringreportresult = stringreportresult + line;
                    }
                }
                catch
                {
                    // If splitting fails, the unmodified catalog text is used instead.
                    stringreportresult = stringreportresult2;
                }
                // Re-indents the text so that stored targets have consistent layout; unparsable
                // text passes through unchanged.
                stringreportresult = ReAlignxml(stringreportresult);
                ReportXML_TargetData = Encoding.UTF8.GetBytes(stringreportresult);
                if (ReportXML_TargetData != null)
                {
                    try
                    {
                        using (StreamReader contentReader = new StreamReader(new MemoryStream(ReportXML_TargetData), Encoding.UTF8))
                        {
                            string content = contentReader.ReadToEnd();
                            ReportXML_CompareRunStatus = EStatus.Pass;
                            // Text starting with a DOCTYPE declaration is treated as an Error
                            // response rather than catalog XML.
                            if (content.Trim().StartsWith("<!DOCTYPE"))
                            {
                                ReportXML_CompareRunStatus = EStatus.Error;
                                Message = Message + Environment.NewLine + "Report XML Target :" +
                                            GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216");
                            }
                            else
                            {
                                ReportXML_CompareRunStatus = EStatus.Pass;
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        Logger4Net.WriteException(err);
                        ReportXML_CompareRunStatus = EStatus.Error;
                        Message = Message + Environment.NewLine + "Report XML Target :" +
                                    GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216") + err.Message;
                    }
                }
                else
                {
                    // When there is no data, folder objects and objects with no type are recorded
                    // as Pass with a note that their data cannot be viewed. Any other object type
                    // is recorded as Error.
                    if (PreRunModel.ObjectType != null)
                    {
                        if (PreRunModel.ObjectType.Trim().ToUpper() != "FOLDER")
                        {
                            ReportXML_CompareRunStatus = EStatus.Error;
                            Message = Message + Environment.NewLine + "Report XML Target :" +
                                       GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216");
                        }
                        else
                        {
                            ReportXML_CompareRunStatus = EStatus.Pass;
                            Message = Message + Environment.NewLine + "Report XML Target : Cannot view data of this object type.";
                        }

                    }
                    else
                    {
                        ReportXML_CompareRunStatus = EStatus.Pass;
                        Message = Message + Environment.NewLine + "Report XML Target : Cannot view data of this object type.";
                    }
                }
                Logger4Net.Write(LogLevel.Debug, PreRunModel.ReportPath + "Report XML Target data retreiwed.");
            }
            catch (Exception err)
            {
                ReportXML_CompareRunStatus = EStatus.Error;
                Message = Message + Environment.NewLine + "Report XML Target :" +
                            GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216") + err.Message;
                Logger4Net.WriteException(err);
            }
        }

        public void PhyQuery_Target()
        {
            try
            {
                string res = string.Empty;
                string reportquery = string.Empty;
                // The "N" format gives 32 hex digits without dashes, and only the first 30 are
                // kept.
                Guid_Val = Guid.NewGuid().ToString("N").Substring(0, 30);
                // Cleared first, so a failed request cannot leave data from an earlier run behind.
                this.PhyQuery_TargetData = null;
                // The logical query bytes are decoded as the query text. If LogQuery_TargetData is
                // null, GetString throws, and the catch records Error. The reportquery value
                // filled by the call is not used afterwards.
                res = BIServiceContext.Instance.GetPhysicalQuery(PreRunModel.BIModel, System.Text.Encoding.UTF8.GetString(this.LogQuery_TargetData), Guid_Val, Settings.TimeOut, ref reportquery);
                // Only an empty string counts as failure here. A null result gets past this check,
                // GetBytes then throws, and the catch records Error.
                if (res != string.Empty)
                {
                    this.PhyQuery_CompareRunStatus = EStatus.Pass;
                    // Appended with no separator, so successive messages run together in Message.
                    Message=Message +"Physical Query Target Successful.";
                    this.PhyQuery_TargetData = System.Text.Encoding.UTF8.GetBytes(res);
                }
                else
                {
                    this.PhyQuery_CompareRunStatus = EStatus.Error;
                    Message = Message + Environment.NewLine + "Physical Query Target :" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216");
                }
                Logger4Net.Write(LogLevel.Debug, PreRunModel.ReportPath + "Physical Query Target data retriwed.");
            }
            catch (Exception err)
            {
                this.PhyQuery_CompareRunStatus = EStatus.Error;
                Message = Message + Environment.NewLine + "Physical Query Target :" +
                            GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216") + err.Message;
                Logger4Net.WriteException(err);
            }
        }

        /// <summary>
        /// Fetches the logical query for the report path. A non-empty result is stored as UTF-8
        /// bytes with Pass. An empty result or an exception records Error and leaves the data null,
        /// which then also makes PhyQuery_Target fail.
        /// </summary>
        public void LogQuery_Target()
        {
            try
            {
                string res = string.Empty;
                // Cleared first, so a failed fetch leaves null rather than data from an earlier
                // run.
                this.LogQuery_TargetData = null;
                res = BIServiceContext.Instance.GetLogicalQuery(PreRunModel.BIModel, PreRunModel.ReportPath);
                if (res != string.Empty)
                {
                    this.LogQuery_CompareRunStatus = EStatus.Pass;
                    Message = Message + "Logical Query Target Successful.";
                    this.LogQuery_TargetData = System.Text.Encoding.UTF8.GetBytes(res);
                }
                else
                {
                    this.LogQuery_CompareRunStatus = EStatus.Error;
                    Message = Message + Environment.NewLine + "Logical Query Target :" + GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216");
                }
                Logger4Net.Write(LogLevel.Debug, PreRunModel.ReportPath + "Logical Query Target data retriwed.");
            }
            catch (Exception err)
            {
                this.LogQuery_CompareRunStatus = EStatus.Error;
                Message = Message + Environment.NewLine + "Logical Query Target :" +
                            GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV216") + err.Message;
                Logger4Net.WriteException(err);
            }
        }

        /// <summary>
        /// Parses the string as an XML fragment, which allows several top-level nodes, and rewrites
        /// it indented with tabs and CRLF line breaks. For example, "&lt;a&gt;&lt;b/&gt;&lt;/a&gt;"
        /// becomes "&lt;a&gt;", "\t&lt;b /&gt;" and "&lt;/a&gt;" on three lines. Any parse or write
        /// error returns the input unchanged.
        /// </summary>
        public string ReAlignxml(string xmlstring)
        {
            string realigned_Xml = xmlstring;
            try
            {
                StringBuilder sb = new StringBuilder("");
                XmlWriterSettings wSettings = new XmlWriterSettings();

                wSettings.Indent = true;
                wSettings.IndentChars = "\t";
                wSettings.NewLineChars = "\r\n";
                wSettings.NewLineHandling = NewLineHandling.Replace;
                wSettings.ConformanceLevel = ConformanceLevel.Auto;

                using (XmlWriter xWriter = XmlWriter.Create(sb, wSettings))
                {
                    XmlReaderSettings rSettings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment };
                    XmlReader xrdr = XmlReader.Create(new StringReader(xmlstring), rSettings);
                    xWriter.WriteNode(xrdr, true);
                }
                return sb.ToString();
            }
            catch
            {
                return realigned_Xml;
            }
        }

        /// <summary>
        /// Returns 0 for null or for text that does not parse, such as "abc". Otherwise it parses
        /// val.ToString() with the current culture's number format.
        /// </summary>
        public double GetDoubleValue(object val)
        {
            double result = 0;
            if (val != null)
            {
                Double.TryParse(val.ToString(), out result);
            }
            return result;
        }

        /// <summary>
        /// Writes Data to the caller's path after appending an extension, and returns the full name
        /// through filename. Any existing file is deleted first, so the write always replaces it.
        /// It also ensures that a PhyQuery folder exists under the application directory, but that
        /// folder is not combined into the file path. The return value reflects only the write
        /// step.
        /// </summary>
        public bool CreateXmlFile(Byte[] Data, ref string filename)
        {
            string directoryLocation = System.IO.Path.Combine(Selvivik.Common.Configuration.ConfigurationHelper.AppDirectory, "PhyQuery");
            bool retVal = true;
            try
            {
                string ex = ".xml";
                try
                {
                    using (StreamReader contentReader = new StreamReader(new MemoryStream(Data), Encoding.UTF8))
                    {
                        string content = contentReader.ReadToEnd();
                        // Content that starts with "<?xml", ignoring case, gets ".xml"; anything
                        // else gets ".txt". If the data cannot be read, the error is logged and
                        // ".xml" is kept.
                        if (content.ToLower().StartsWith("<?xml"))
                        {
                            ex = ".xml";
                        }
                        else
                        {
                            ex = ".txt";
                        }
                    }
                }
                catch (Exception Ex)
                {
                    Logger4Net.WriteException(Ex);
                }
                filename = filename + ex;
                if (System.IO.File.Exists(filename))
                {
                    System.IO.File.Delete(filename);
                }
                if (!System.IO.File.Exists(filename))
                {
                    if (!System.IO.Directory.Exists(directoryLocation))
                    {
                        System.IO.Directory.CreateDirectory(directoryLocation);
                    }
                    try
                    {
                        using (System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                        {
                            stream.Write(Data, 0, Data.Length);
                            stream.Close();
                        }
                        retVal = true;
                    }
                    catch (Exception Ex)
                    {
                        Logger4Net.WriteException(Ex);
                        retVal = false;
                    }
                }
            }
            catch (Exception Ex)
            {
                Logger4Net.WriteException(Ex);
                // Failures outside the write step, such as deleting the old file, are logged along
                // with a warning looked up by error code, and retVal keeps its earlier value.
                Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV058").ToString());
            }
            return retVal;
        }

        public string RunUser
        {
            get
            {
                // Null is turned into an empty string and stored, in the same way as Disposition.
                if (String.IsNullOrEmpty(_runUser))
                {
                    _runUser = String.Empty;
                }
                return _runUser;
            }
            set
            {
                _runUser = value;
                OnPropertyChanged(() => RunUser);
            }
        }

        #endregion


        #region fields
        private string _runUser;
        #endregion
    }
}
