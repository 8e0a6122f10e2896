/*
 * Runs one security account check and holds its results as bindable properties. Run stores the
 * settings and BI connection, then SecurityRun times AccountRun and Compare in sequence.
 * AccountRun asks the service for the configured BI platform for the account's details, turns them
 * into an XML string with CatalogAccounts and stores its bytes in TargetData. Compare parses the
 * benchmark XML and that target XML into tables, builds per-column settings and diffs them, then
 * sets RunStatus, Differences and Message. SecurityModel_Item must be set before Run, because
 * every step reads the account from it.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Data;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Common.Behaviors;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Common.Data;
using Newtonsoft.Json;


namespace Selvivik.CommonControls.Model.Security
{
    public class SecurityModelRun : SelvivikViewModelBase
    {
        private int _tcRunId;
        public int TcRunId
        {
            get => _tcRunId;
            set
            {
                _tcRunId = value;
                OnPropertyChanged(() => this.TcRunId);
            }
        }
        private string _disposition;
        public string Disposition
        {
            get
            {
                // A null field is replaced with an empty string on first read, so bound views
                // never get null.
                if (string.IsNullOrEmpty(_disposition))
                    _disposition = string.Empty;

                return _disposition;
            }
            set
            {
                _disposition = value;
                OnPropertyChanged(() => this.Disposition);
            }
        }
        private int _tpRunId;
        public int tpRunId
        {
            get => _tpRunId;
            set
            {
                _tpRunId = value;
                OnPropertyChanged(() => this.tpRunId);
            }
        }

        /// <summary>
        /// Run, SecurityRun, AccountRun and Compare all write this, and the last write wins.
        /// Compare runs after AccountRun, so its verdict replaces the Pass that AccountRun sets.
        /// </summary>
        private EStatus _runStatus = EStatus.Running;
        public EStatus RunStatus
        {
            get => _runStatus;
            set
            {
                _runStatus = value;
                OnPropertyChanged(() => this.RunStatus);
            }
        }
        /// <summary>
        /// Only AccountRun sets this to Pass or Error, and Compare never changes it. It reports the
        /// outcome of fetching the account, while RunStatus also covers the comparison.
        /// </summary>
        private EStatus _Status = EStatus.Running;

        public EStatus Status
        {
            get => _Status;
            set
            {
                _Status = value;
                OnPropertyChanged(() => this.Status);
            }
        }

        private DateTime _Benchmark_Time = DateTime.Now;
        public DateTime Benchmark_Time
        {
            get => _Benchmark_Time;
            set
            {
                _Benchmark_Time = value;
                OnPropertyChanged(() => this.Benchmark_Time);
            }
        }
        /// <summary>
        /// Besides direct assignment, this is set by the TargetData setter through GetRowsCount.
        /// </summary>
        private int _Row_Count;
        public int Row_Count
        {
            get => _Row_Count;
            set
            {
                _Row_Count = value;
                OnPropertyChanged(() => this.Row_Count);
            }
        }
        /// <summary>
        /// Holds the result of the last DiffCompareTables call. It stays null when Compare returns
        /// early or fails before the diff.
        /// </summary>
        private CompareResults _csvCompareResults;
        public CompareResults CsvCompareResults
        {
            get => _csvCompareResults;
            set
            {
                _csvCompareResults = value;
                OnPropertyChanged(() => CsvCompareResults);
            }
        }
        private string _Benchmark_Data;
        public string Benchmark_Data
        {
            get
            {
                if (string.IsNullOrEmpty(_Benchmark_Data))
                    _Benchmark_Data = string.Empty;
                return _Benchmark_Data;
            }
            set
            {
                _Benchmark_Data = value;
                OnPropertyChanged(() => Benchmark_Data);
            }
        }
        private bool _run_completed;
        public bool run_completed
        {
            get { return _run_completed; }
            set
            {
                _run_completed = value;
                OnPropertyChanged(() => run_completed);
            }
        }
        private SecurityModel _SecurityModel_Item;

        public SecurityModel SecurityModel_Item
        {
            get { return _SecurityModel_Item; }
            set
            {
                _SecurityModel_Item = value;
                OnPropertyChanged(() => SecurityModel_Item);
            }
        }
        /// <summary>
        /// New runs start selected.
        /// </summary>
        private bool _is_Selected = true;
        public bool Is_Selected
        {
            get { return _is_Selected; }
            set
            {
                _is_Selected = value;
                OnPropertyChanged(() => Is_Selected);
            }
        }

        private DateTime? _startTime;
        public DateTime? StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                OnPropertyChanged(() => StartTime);
            }
        }
        private DateTime? _endTime;
        public DateTime? EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                OnPropertyChanged(() => EndTime);
            }
        }
        private BIModel _bIModel;
        public BIModel BIModel
        {
            get { return _bIModel; }
            set
            {
                _bIModel = value;

                if (UserCollection != null && value != null)
                {
                    // Swaps the assigned object for the matching instance from UserCollection,
                    // matched on actual user name, user name and namespace. If the collection has
                    // no such entry, _bIModel becomes null here, and that is what triggers the
                    // fallback below.
                    _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                }
                
                // Falls back to reloading the collection from the mapping, first matching on
                // actual user name plus user name and then on actual user name alone. If nothing
                // matches, BIModel ends up null even though a non-null value was assigned.
                if (_bIModel == null && value != null && value.Mapping != null)
                {
                    // Replacing UserCollection raises its own change notification before
                    // BIModel's.
                    UserCollection = TreeModelData.Instance.GetUserCollection(value.Mapping);
                    if (UserCollection != null)
                    {
                        _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName).FirstOrDefault();

                        if (_bIModel == null)
                        {
                            _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName).FirstOrDefault();
                        }
                    }
                }

                OnPropertyChanged(() => BIModel);

            }
        }

        /// <summary>
        /// Left out of JSON and XML serialization, because the BIModel setter rebuilds it from the
        /// mapping when needed.
        /// </summary>
        private BIModelCollection _userCollection;
        [JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public BIModelCollection UserCollection
        {
            get => _userCollection;
            set
            {
                _userCollection = value;
                OnPropertyChanged(() => this.UserCollection);
            }
        }
        private double _runDuration;
        public double RunDuration
        {
            get
            {
                // Whenever both times are set, the getter recomputes the value and ignores
                // whatever was assigned. For example, a start of 10:00:00.000 and an end of
                // 10:00:03.456 gives 3.46 seconds. The stored value is returned only while a time
                // is missing.
                if (EndTime != null && StartTime != null)
                {
                    var timeSpan = (TimeSpan)(EndTime - StartTime);
                    _runDuration = Math.Round(timeSpan.TotalSeconds, 2);
                }

                return _runDuration;
            }
            set
            {
                _runDuration = value;
                OnPropertyChanged(() => this.RunDuration);
            }
        }
        /// <summary>
        /// Starts as an empty settings object, and Run replaces it with the caller's settings.
        /// </summary>
        private SecuritySettings _settings = new SecuritySettings();
        public SecuritySettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                OnPropertyChanged(() => Settings);
            }
        }
        private string _Message;
        public string Message
        {
            get
            {
                // Null reads back as empty and other text is trimmed, which also rewrites the
                // field. Text built up with += therefore loses any leading or trailing whitespace
                // on read.
                if (string.IsNullOrEmpty(_Message))
                    _Message = string.Empty;

                if (!string.IsNullOrEmpty(_Message))
                    _Message = _Message.Trim();

                return _Message;
            }
            set
            {
                _Message = value;
                OnPropertyChanged(() => Message);
            }
        }
        private byte[] _targetData;
        public byte[] TargetData
        {
            get
            {
                return _targetData;
            }
            set
            {
                _targetData = value;
                // Every assignment recounts rows before notifying. That includes the null assigned
                // in AccountRun's error path, which gives 0.
                Row_Count = GetRowsCount(_targetData);
                this.OnPropertyChanged(() => this.TargetData);
            }
        }
        private EStatus _differences = EStatus.None;
        public EStatus Differences
        {
            get
            {
                return _differences;
            }
            set
            {
                _differences = value;
                OnPropertyChanged(() => Differences);
            }
        }
        /// <summary>
        /// Decodes the bytes with Encoding.Default, loads them into a DataSet and counts the rows
        /// of the first table only. It returns 0 for null or empty data, for XML that yields no
        /// table, and for any parse error, since all exceptions are swallowed. For example, a root
        /// element holding two repeated account elements gives one table with 2 rows, so the result
        /// is 2.
        /// </summary>
        public int GetRowsCount(byte[] data)
        {
            int count = 0;
            try
            {
                string strxml = "";
                if (data != null)
                    strxml = Encoding.Default.GetString(data);
                DataTable dt = new DataTable();
                DataSet ds = new DataSet();
                if (!string.IsNullOrEmpty(strxml))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // No resolver, so external references are not fetched. DTDs are parsed, and
                    // entity expansion is capped at 1024 characters. Compare uses the same
                    // settings.
                    settings.XmlResolver = null;
                    settings.ProhibitDtd = false;
                    settings.DtdProcessing = DtdProcessing.Parse;
                    settings.MaxCharactersFromEntities = 1024;
                    try
                    {
                        var xmlReader = XmlReader.Create(new StringReader(strxml), settings);
                        ds.ReadXml(xmlReader);
                        if (ds.Tables.Count > 0)
                            dt = ds.Tables[0];

                        count = dt.Rows.Count;
                    }
                    catch
                    {

                    }
                }
            }
            catch (Exception ex)
            {
            }
            return count;
        }

        string _runUser;
        public string RunUser
        {
            get
            {
                if (string.IsNullOrEmpty(_runUser))
                    _runUser = string.Empty;
                return _runUser;
            }
            set
            {
                _runUser = value;
                OnPropertyChanged(() => RunUser);
            }
        }
        /// <summary>
        /// The entry point. Assigning BIModel here runs its setter's lookup against UserCollection.
        /// Any exception, including a null SecurityModel_Item in the log line, is caught below: it
        /// sets RunStatus to Error and appends to Message. The method always returns this same
        /// instance, so the caller reads the outcome from its properties.
        /// </summary>
        public async Task<SecurityModelRun> Run(SecuritySettings settings, string accid)
        {
            try
            {
                RunStatus = EStatus.Running;
                Settings = settings;
                BIModel = Settings.BIModel;
                Message = string.Empty;

                // Both times start equal, so RunDuration reads 0 until the run ends. SecurityRun
                // sets StartTime again.
                StartTime = DateTime.Now;
                EndTime = DateTime.Now;
                try
                {
                    Logger4Net.Write(LogLevel.Info, "Run started for Account: " + SecurityModel_Item.Account_Name);
                    try
                    {
                        await SecurityRun(accid).ConfigureAwait(true);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        EndTime = DateTime.Now;
                        var timeSpan = (TimeSpan)(EndTime - StartTime);
                        // The unrounded seconds are stored here, but the getter still returns the
                        // rounded value worked out from the two times.
                        RunDuration = timeSpan.TotalSeconds;
                    }
                }
                catch (Exception ex)
                {
                    RunStatus = EStatus.Error;
                    Message += ex.Message;
                }
                return this;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Fetches the account and then compares it. AccountRun catches failures from the platform
        /// call itself, so Compare still runs after a failed fetch. It then reports the missing
        /// target data through its own checks.
        /// </summary>
        private async Task SecurityRun(string accid)
        {
            try
            {
                StartTime = DateTime.Now;
                Message = string.Empty;

                RunStatus = EStatus.Running;
                Status = EStatus.Running;

                Logger4Net.Write(LogLevel.Info, "Run started for Account: " + SecurityModel_Item.Account_Name);
                try
                {
                    await AccountRun(accid).ConfigureAwait(true);

                    await Compare().ConfigureAwait(true);

                }
                catch (Exception ex)
                {
                    Message = ex.Message.ToString();
                    RunStatus = EStatus.Error;
                }
                finally
                {
                    // EndTime is set in finally, so the duration is recorded whether the fetch and
                    // compare succeed or throw.
                    EndTime = DateTime.Now;
                    if (EndTime != null && StartTime != null)
                    {
                        var timeSpan = (TimeSpan)(EndTime - StartTime);
                        RunDuration = timeSpan.TotalSeconds;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, string.Format("Unable to run {0} ", SecurityModel_Item.Account_Name));
                RunStatus = EStatus.Error;
                Message += ex.Message;
            }
            finally
            {
                // Raises RunStatus again once everything is done, so listeners see the final
                // value.
                OnPropertyChanged(() => RunStatus);
            }

        }
        /// <summary>
        /// Picks the service by the BI software type and builds the same account request for each
        /// platform. The Tableau branch passes accid as the account ID, while the other branches
        /// use SecurityModel_Item.Account_ID. If no branch matches, str stays empty: TargetData
        /// becomes a zero-length array, Status and RunStatus are set to Pass, and Compare later
        /// reports the empty target.
        /// </summary>
        private async Task AccountRun(string accid)
        {
            try
            {
                Message += string.Empty;

                RunStatus = EStatus.Running;
                Status = EStatus.Running;
                string str = string.Empty;

                try
                {
                    if (Settings.BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    {
                        OBIEEAccounts accounts = new OBIEEAccounts(SecurityModel_Item.Account_Name, SecurityModel_Item.Account_Name, SecurityModel_Item.Account_type.Account_Type.ToString(), SecurityModel_Item.Account_CUID, SecurityModel_Item.Account_ID);
                        OBIEEAccountsCollection res1 = await BIServiceContext.Instance.Populate_OBIEE_Accounts_Async(BIModel, accounts, Settings.TimeOut).ConfigureAwait(true);
                        str = SecurityModel_Item.CatalogAccounts(res1);
                    }
                    else if (Settings.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        OBIEEAccounts accounts = new OBIEEAccounts(SecurityModel_Item.Account_Name, SecurityModel_Item.Account_Name, SecurityModel_Item.Account_type.Account_Type.ToString(), SecurityModel_Item.Account_CUID, SecurityModel_Item.Account_ID);
                        OBIEEAccountsCollection res2 = await SAPBOServiceContext.Instance.LoadAccountDetails(BIModel, accounts, Settings.TimeOut).ConfigureAwait(true);
                        str = SecurityModel_Item.CatalogAccounts(res2);
                    }
                    else if (Settings.BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    {
                        OBIEEAccounts accounts = new OBIEEAccounts(SecurityModel_Item.Account_Name, SecurityModel_Item.Account_Name, SecurityModel_Item.Account_type.Account_Type.ToString(), SecurityModel_Item.Account_CUID, SecurityModel_Item.Account_ID);
                        OBIEEAccountsCollection res3 = await CognosServiceContext.Instance.LoadAccountDetails(BIModel, accounts, Settings.TimeOut).ConfigureAwait(true);
                        str = SecurityModel_Item.CatalogAccounts(res3);
                    }
                    else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    {
                        OBIEEAccounts accounts = new OBIEEAccounts(SecurityModel_Item.Account_Name, SecurityModel_Item.Account_Name, SecurityModel_Item.Account_type.Account_Type.ToString(), SecurityModel_Item.Account_CUID, accid);
                        OBIEEAccountsCollection res4 = await TableauServiceContext.Instance.LoadAccountDetails(BIModel, accounts, Settings.TimeOut).ConfigureAwait(true);
                        str = SecurityModel_Item.CatalogAccounts(res4);
                    }
 

                    // The XML string is stored as UTF-8 bytes, and this assignment also refreshes
                    // Row_Count.
                    TargetData = Encoding.UTF8.GetBytes(str);
                    if (TargetData != null)
                    {
                        Status = EStatus.Pass;
                        RunStatus = EStatus.Pass;
                    }
                }
                catch (Exception ex)
                {
                    // On any failure the target is cleared, so Row_Count drops to 0 and Compare
                    // sees no target data.
                    Status = EStatus.Error;
                    RunStatus = EStatus.Error;
                    Message = ex.Message.ToString();
                    TargetData = null;
                }
            }
            finally
            {
            }
        }
        /// <summary>
        /// Returns 0 for null or text that does not parse. For example, "12.5" gives 12.5 and
        /// "Admin" gives 0. Parsing uses double.TryParse with the current culture.
        /// </summary>
        public double GetDoubleValue(Object val)
        {
            double valD = 0;
            if (val != null)
                double.TryParse(val.ToString(), out valD);
            return valD;
        }
        /// <summary>
        /// Checks both inputs before returning, so a run missing both benchmark and target gets
        /// both looked-up messages added to Message.
        /// </summary>
        public async Task Compare()
        {
            try
            {
                try
                {
                    bool canCompare = true;
                    if (SecurityModel_Item.BenchmarkData == null || SecurityModel_Item.BenchmarkData.Length <= 0)
                    {
                        RunStatus = EStatus.Error;
                        Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV255").ToString();
                        Differences = EStatus.NotFound;
                        canCompare = false;
                    }
                    if (TargetData == null || TargetData.Length <= 0)
                    {
                        RunStatus = EStatus.Error;
                        Message += GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV254").ToString();
                        Differences = EStatus.NotFound;
                        canCompare = false;
                    }
                    if (!canCompare)
                        return;

                    // Both inputs are decoded with Encoding.Default, and only the first table
                    // parsed from each is compared. If a document yields no table, its side stays
                    // an empty DataTable with no columns.
                    string strbeanch = Encoding.Default.GetString(SecurityModel_Item.BenchmarkData);
                    string strtarget = Encoding.Default.GetString(TargetData);

                    DataTable dt1 = new DataTable();
                    DataTable dt2 = new DataTable();
                    DataSet ds = new DataSet();

                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.XmlResolver = null;
                    settings.ProhibitDtd = false;
                    settings.DtdProcessing = DtdProcessing.Parse;
                    settings.MaxCharactersFromEntities = 1024;
                    var xmlReader = XmlReader.Create(new StringReader(strbeanch), settings);
                    ds.ReadXml(xmlReader);
                    if (ds.Tables.Count > 0)
                        dt1 = ds.Tables[0];

                    ds = new DataSet();
                    var xmlReader1 = XmlReader.Create(new StringReader(strtarget), settings);
                    ds.ReadXml(xmlReader1);
                    if (ds.Tables.Count > 0)
                        dt2 = ds.Tables[0];

                    // Builds one RunSettings per benchmark column, with Id in column order and a
                    // variance of 0. Is_Integer is true when the first benchmark row's value is
                    // "0" or "0.0", or parses to a nonzero number. For example, "5" and "0" give
                    // true, and "Admin" gives false. When the benchmark has no rows, every column
                    // gets false.
                    RunSettingsCollection runSettingsCollection = new RunSettingsCollection();
                    int i = 0;
                    foreach (DataColumn col in dt1.Columns)
                    {
                        bool isInteger = false;
                        if (dt1.Rows.Count > 0)
                        {
                            if (dt1.Rows[0][col.ColumnName].ToString().Trim() == "0" || dt1.Rows[0][col.ColumnName].ToString().Trim() == "0.0")
                            {
                                isInteger = true;
                            }
                            if (GetDoubleValue(dt1.Rows[0][col.ColumnName]) != 0 && GetDoubleValue(dt1.Rows[0][col.ColumnName]) != 0)
                            {
                                isInteger = true;
                            }
                        }
                        RunSettings runSettings = new RunSettings { Id = i, Is_Integer = isInteger, Column_Name = col.ColumnName.ToString(), Var_Percentage = 0 };
                        runSettingsCollection.Add(runSettings);
                        i++;
                    }

                    FilterDataTable_Report filterDataTable = new FilterDataTable_Report();
                    // The columns come from the benchmark only, so extra columns in the target get
                    // no RunSettings entry.
                    CsvCompareResults = filterDataTable.DiffCompareTables(dt1, dt2, runSettingsCollection);

                    // A successful comparison maps equal data to Pass with No_Differences, and
                    // unequal data to Fail with Differences_Found. A comparison that could not be
                    // carried out gives Error with the comparer's message.
                    if (CsvCompareResults.SuccessfullyCompared)
                    {
                        if (CsvCompareResults.IsDataEqual == false)
                        {
                            Message += "Found Account Data Differences.";
                            RunStatus = EStatus.Fail;
                            Differences = EStatus.Differences_Found;
                        }
                        else
                        {
                            RunStatus = EStatus.Pass;
                            Differences = EStatus.No_Differences;
                        }
                    }
                    else
                    {
                        RunStatus = EStatus.Error;
                        Message += CsvCompareResults.ErrMsg;
                    }
                }
                catch (Exception ex)
                {
                    // The logging and status updates for an unexpected exception go through the
                    // application dispatcher. Differences is reset to None here, unlike the
                    // NotFound used for missing inputs.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV322").ToString());
                        Logger4Net.WriteException(ex);
                        Message += ex.Message.ToString();
                        RunStatus = EStatus.Error;
                        Differences = EStatus.None;
                    });

                }
            }
            finally
            {
                // Raises RunStatus on every exit path, including the early return when an input is
                // missing.
                OnPropertyChanged(() => RunStatus);
            }
        }
    }
}
