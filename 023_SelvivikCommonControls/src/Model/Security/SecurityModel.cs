/*
 * Holds one account's security check as a bindable view model: the chosen BI connection, the
 * account's name, identifiers and type, and the result of fetching that account's details.
 * Benchmark starts a run by stamping the start time and awaiting AccountBenchmark. That method
 * picks a service context by the BI model's software type, turns the returned accounts into XML
 * through CatalogAccounts, and stores the XML as bytes in BenchmarkData. Setting BenchmarkData
 * recounts rows through GetRowsCount, and the end time set when the run finishes drives
 * BenchmarkRunDuration. Status, result text and Message report progress and errors through
 * property-change notifications.
 */
using Selvivik.CommonControls.Model.Security;
using Selvivik.Common;using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace Selvivik.CommonControls.Model.Security
{
    /// <summary>
    /// View model for one benchmark row; each setter raises a change notification so bound views
    /// refresh.
    /// </summary>
    public class SecurityModel : SelvivikViewModelBase
    {
        #region Properties

        private int _tc_Id;
        private string _description;
        private string _Account_Name;
        private string _Account_ID;
        private string _Account_CUID;
        private BIModel _bIModel;
        private BIModelCollection _userCollection;
        /// <summary>
        /// Rows start selected.
        /// </summary>
        private bool _isSelected = true;
        private EStatus _access;
        private bool _isDirty;
        private int _Row_Count;
        private bool _isSaved;
        private byte[] _benchmarkData;
        /// <summary>
        /// Caches the last computed or assigned duration; the getter overwrites it whenever both
        /// times are set.
        /// </summary>
        private double _benchmarkRunDuration;
        private DateTime? _benchmarkStartTime;
        private DateTime? _benchmarkEndTime;
        private string _benchmarkResult;
        private string _benchmarkUpdate;
        private string _message;
        /// <summary>
        /// Created up front so Settings.TimeOut can be read before any Settings assignment.
        /// </summary>
        private SecuritySettings _settings = new SecuritySettings();
        private OBIEEAccountsCollection _AccountTypeCollection;
        private OBIEEAccounts _account_type;
        private EStatus _dataLoadStatus;

        #endregion Properties

        #region C'tors

        /// <summary>
        /// Fills the account-type list with six fixed entries and selects the first. Each entry
        /// uses the same text as name and description, with the matching OBIEEAccountType name as
        /// its type; the "Groups" entry maps to CatalogGroups.
        /// </summary>
        public SecurityModel() : base()
        {
            AccountTypeCollection.Clear();
            AccountTypeCollection.Add(new OBIEEAccounts("Users", "Users", OBIEEAccountType.Users.ToString(), string.Empty, string.Empty));
            AccountTypeCollection.Add(new OBIEEAccounts("Roles", "Roles", OBIEEAccountType.Roles.ToString(), string.Empty, string.Empty));
            AccountTypeCollection.Add(new OBIEEAccounts("Groups", "Groups", OBIEEAccountType.CatalogGroups.ToString(), string.Empty, string.Empty));
            AccountTypeCollection.Add(new OBIEEAccounts("Privileges", "Privileges", OBIEEAccountType.Privileges.ToString(), string.Empty, string.Empty));
            AccountTypeCollection.Add(new OBIEEAccounts("Projects", "Projects", OBIEEAccountType.Projects.ToString(), string.Empty, string.Empty));
            AccountTypeCollection.Add(new OBIEEAccounts("DataSources", "DataSources", OBIEEAccountType.DataSources.ToString(), string.Empty, string.Empty));
            // A new model therefore starts with the Users type.
            Account_type = AccountTypeCollection.FirstOrDefault();
            
        }

        #endregion C'tors

        public int Tc_Id
        {
            get { return _tc_Id; }
            set { _tc_Id = value; OnPropertyChanged(() => Tc_Id); }
        }

        /// <summary>
        /// Never returns null: a null or empty backing value is replaced by string.Empty and kept.
        /// </summary>
        public string Description
        {
            get
            {
                if (string.IsNullOrEmpty(_description))
                {
                    _description = string.Empty;

                }

                return _description;
            }

            set { _description = value; OnPropertyChanged(() => Description); }
        }

        /// <summary>
        /// Same null-to-empty rule as Description, so the OBIEEAccounts built in AccountBenchmark
        /// never receive a null name.
        /// </summary>
        public string Account_Name
        {
            get
            {
                if (string.IsNullOrEmpty(_Account_Name))
                {
                    _Account_Name = string.Empty;

                }

                return _Account_Name;
            }

            set
            {
                _Account_Name = value;
                OnPropertyChanged(() => Account_Name);
            }
        }

        public string Account_ID
        {
            get
            {
                if (string.IsNullOrEmpty(_Account_ID))
                {
                    _Account_ID = string.Empty;

                }

                return _Account_ID;
            }

            set { _Account_ID = value; OnPropertyChanged(() => Account_ID); }
        }

        public string Account_CUID
        {
            get
            {
                if (string.IsNullOrEmpty(_Account_CUID))
                {
                    _Account_CUID = string.Empty;

                }

                return _Account_CUID;
            }

            set { _Account_CUID = value; OnPropertyChanged(() => Account_CUID); }
        }



        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value; OnPropertyChanged(() => IsSelected);
            }
        }

        /// <summary>
        /// Null assignments are ignored and the previous model stays. A non-null value is swapped
        /// for the UserCollection entry with the same actual user name, user name and namespace. If
        /// no entry matches, the value itself is not kept and _bIModel can end up null.
        /// </summary>
        public BIModel BIModel
        {
            get
            {
                return _bIModel;
            }
            set
            {
                if (value != null)
                {
                    _bIModel = value;
                    // With no list loaded the value is kept as given and the reload below is
                    // skipped, because _bIModel is then non-null.
                    if (UserCollection != null && value != null)
                    {
                        _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName && u.Bi_namespace == value.Bi_namespace).FirstOrDefault();
                    }
                    // Reached when the list has no match; without a mapping, _bIModel stays null.
                    if (_bIModel == null && value != null && value.Mapping != null)
                    {
                        // Reloads the user list for the model's mapping. The first lookup matches
                        // on actual user name and user name; actual user name alone is only a
                        // second attempt when that finds nothing.
                        UserCollection = TreeModelData.Instance.GetUserCollection(value.Mapping);
                        if (UserCollection != null)
                        {
                            _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName && u.UserName == value.UserName).FirstOrDefault();
                            if (_bIModel == null)
                            {
                                _bIModel = UserCollection.Where(u => u.ActualUserName == value.ActualUserName).FirstOrDefault();
                            }
                            IsDirty = true;
                        }
                    }
                    // Every non-null assignment marks the row dirty, whether or not a match was
                    // found.
                    OnPropertyChanged(() => BIModel); IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Not serialized to JSON or XML; the BIModel setter reloads it from the model's mapping
        /// when it needs a match.
        /// </summary>
        [JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public BIModelCollection UserCollection
        {
            get
            {
                return _userCollection;
            }

            set
            {
                _userCollection = value;
                OnPropertyChanged(() => UserCollection);
            }
        }
        
        /// <summary>
        /// Run status: Running during a benchmark, then Pass or Error; not written to JSON.
        /// </summary>
        [JsonIgnore]
        public EStatus Access
        {
            get
            {
                return _access;
            }
            set
            {
                _access = value;
                OnPropertyChanged(() => Access);
            }
        }

        /// <summary>
        /// Set true by BIModel changes and at the start of each benchmark; nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                _isDirty = value;
                OnPropertyChanged(() => IsDirty);

            }
        }
        /// <summary>
        /// Number of rows parsed from BenchmarkData, kept in step by that property's setter.
        /// </summary>
        public int Row_Count
        {
            get
            {
                return _Row_Count;
            }
            set
            {
                _Row_Count = value;
                OnPropertyChanged(() => Row_Count);
            }
        }
        public bool IsSaved
        {
            get
            {
                return _isSaved;
            }

            set
            {
                _isSaved = value;
                OnPropertyChanged(() => IsSaved);
            }
        }

        /// <summary>
        /// Row_Count is recomputed before BenchmarkData's own notification, so listeners see a
        /// matching count; a null array gives 0.
        /// </summary>
        public byte[] BenchmarkData
        {
            get { return _benchmarkData; }
            set
            {
                _benchmarkData = value;
                Row_Count = GetRowsCount(_benchmarkData);
                OnPropertyChanged(() => BenchmarkData);
            }
        }

        /// <summary>
        /// When both times are set, the getter recomputes the value from them, rounded to two
        /// decimals, and caches it. For example, start 10:00:00.000 and end 10:00:03.456 give 3.46.
        /// Otherwise the cached value is returned.
        /// </summary>
        [JsonIgnore]
        public double BenchmarkRunDuration
        {
            get
            {
                TimeSpan result;
                if(BenchmarkEndTime!=null && BenchmarkStartTime != null)
                {
                    result = (DateTime)BenchmarkEndTime - (DateTime)BenchmarkStartTime;
                    _benchmarkRunDuration = Math.Round(result.TotalSeconds,2);
                }
                
                return _benchmarkRunDuration;

            }

            // Assigning a duration moves the end time to start plus that many seconds, so
            // BenchmarkStartTime must already hold a value.
            set 
            {
                _benchmarkRunDuration = value;
                BenchmarkEndTime = ((DateTime)BenchmarkStartTime).AddSeconds(value);
                OnPropertyChanged(() => BenchmarkRunDuration);
            }
        }

        [JsonIgnore]
        public DateTime? BenchmarkStartTime
        {
            get
            {
                return _benchmarkStartTime;
            }

            set
            {
                _benchmarkStartTime = value;
                OnPropertyChanged(() => BenchmarkStartTime);
            }
        }

        /// <summary>
        /// Raises BenchmarkRunDuration too, since the duration getter derives its value from this
        /// time.
        /// </summary>
        [JsonIgnore]
        public DateTime? BenchmarkEndTime
        {
            get
            {
                return _benchmarkEndTime;
            }

            set
            {
                _benchmarkEndTime = value;
                OnPropertyChanged(() => BenchmarkEndTime);
                OnPropertyChanged(() => BenchmarkRunDuration);
            }
        }

        public string BenchmarkResult
        {
            get { return _benchmarkResult; }
            set { _benchmarkResult = value; OnPropertyChanged(() => BenchmarkResult); }
        }

        public string BenchmarkUpdate
        {
            get
            {
                return _benchmarkUpdate;
            }
            set
            {
                _benchmarkUpdate = value;

                OnPropertyChanged(() => BenchmarkUpdate);

            }
        }

        public SecuritySettings Settings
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

        /// <summary>
        /// Returns empty for null and otherwise the trimmed text, storing the trimmed form back
        /// into the field.
        /// </summary>
        public string Message
        {
            get
            {
                if (string.IsNullOrEmpty(_message))
                {
                    _message = string.Empty;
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

        /// <summary>
        /// Created on first read, so the constructor can add to it without a prior assignment.
        /// </summary>
        public OBIEEAccountsCollection AccountTypeCollection
        {
            get
            {
                if (_AccountTypeCollection == null)
                {
                    _AccountTypeCollection = new OBIEEAccountsCollection();

                }
                return _AccountTypeCollection;
            }

            set
            {
                _AccountTypeCollection = value;
                OnPropertyChanged(() => AccountTypeCollection);

            }
        }

        /// <summary>
        /// Falls back to the first entry of the type list when unset, so it is null only if that
        /// list is empty.
        /// </summary>
        public OBIEEAccounts Account_type
        {
            get
            {
                if (_account_type == null)
                {
                    _account_type = AccountTypeCollection.FirstOrDefault();
                }

                return _account_type;
            }

            set
            {
                _account_type = value;
                OnPropertyChanged(() => Account_type);
            }
        }

        /// <summary>
        /// Decodes the bytes with the system default encoding, reads them into a DataSet, and
        /// returns the row count of its first table. Null, empty or unparsable input gives 0,
        /// because both try blocks swallow every exception and leave count unchanged.
        /// </summary>
        public int GetRowsCount(byte[] data)
        {
            int count = 0;
            try
            {
                string xmlcontent = "";

                if (data != null)
                    xmlcontent = Encoding.Default.GetString(data);

                DataTable userTable = new DataTable();
                DataSet userSet = new DataSet();


                if (!String.IsNullOrEmpty(xmlcontent))
                {
                    // DTDs are parsed, but the null resolver stops external resources from being
                    // fetched, and entity expansion is capped at 1024 characters.
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.XmlResolver = null;
                    settings.ProhibitDtd = false;
                    settings.DtdProcessing = DtdProcessing.Parse;
                    settings.MaxCharactersFromEntities = 1024;

                    try
                    {
                        var reader = XmlReader.Create(new System.IO.StringReader(xmlcontent), settings);
                        userSet.ReadXml(reader);


                        // A document that yields no tables leaves the fresh empty table in place,
                        // so the count stays 0.
                        if (userSet.Tables.Count > 0)
                            userTable = userSet.Tables[0];
                        count = userTable.Rows.Count;
                    }
                    catch
                    {
                    }
                }

            }

            catch (Exception)
            {

            }
            return count;


        }
        /// <summary>
        /// Writes each account as a row of an "Account" table inside an "Accounts" DataSet and
        /// returns the XML text. For two accounts the output holds two Account elements, each with
        /// AccountName, AccountDescription and AccountType children. An empty collection produces
        /// the dataset with no Account rows.
        /// </summary>
        public string CatalogAccounts(OBIEEAccountsCollection catalog)
        {
            var sw = (System.IO.StringWriter)null;
            var outputData = new DataSet("Accounts");
            var accountsTable = new DataTable("Account");

            accountsTable.Columns.Add(new DataColumn("AccountName"));

            accountsTable.Columns.Add(new DataColumn("AccountDescription"));
            accountsTable.Columns.Add(new DataColumn("AccountType"));

            DataRow row = null;

            foreach (var account in catalog)
            {
                row = accountsTable.NewRow();
                row["AccountName"] = account.Account_Name;
                row["AccountDescription"] = account.Account_Desc;
                row["AccountType"] = account.Account_Type;
                accountsTable.Rows.Add(row);
            }

            sw = new System.IO.StringWriter();
            outputData.Tables.Add(accountsTable);
            outputData.WriteXml(sw);
            return sw.ToString();
        }

        /// <summary>
        /// Fetches the account's details from the service matching BIModel's software type, using
        /// Settings.TimeOut, and stores them as XML bytes. For a software type outside the four
        /// handled, outxml stays empty. BenchmarkData then becomes an empty array with 0 rows, and
        /// the run still reaches Pass.
        /// </summary>
        private async Task AccountBenchmark(string acc_id)
        {
            // Leaves the text as it is, apart from trimming through the getter, but raises
            // Message's change notification.
            Message += string.Empty;
            IsDirty = true;
            Access = EStatus.Running;
            BenchmarkResult = "Creating....";
            // Status texts come from the shared message-code table by code.
            BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
            string outxml = string.Empty;
            try
            {
                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                {
                    var oldAccount = new OBIEEAccounts(Account_Name, Account_Name, Account_type.Account_Type.ToString(), Account_CUID, Account_ID);
                    var inputDocument = await BIServiceContext.Instance.Populate_OBIEE_Accounts_Async(BIModel, oldAccount, Settings.TimeOut);
                    outxml = CatalogAccounts(inputDocument);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                {
                    var reportlView = new OBIEEAccounts(Account_Name, Account_Name, Account_type.Account_Type.ToString(), Account_CUID, Account_ID);
                    var inputDocument = await SAPBOServiceContext.Instance.LoadAccountDetails(BIModel, reportlView, Settings.TimeOut);
                    outxml = CatalogAccounts(inputDocument);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                {
                    var reportlView = new OBIEEAccounts(Account_Name, Account_Name, Account_type.Account_Type.ToString(), Account_CUID, Account_ID);
                    var inputDocument = await CognosServiceContext.Instance.LoadAccountDetails(BIModel, reportlView, Settings.TimeOut);
                    outxml = CatalogAccounts(inputDocument);
                }
                else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                    // This branch passes the acc_id argument as the account ID; the other three
                    // branches pass Account_ID.
                    var reportlView = new OBIEEAccounts(Account_Name, Account_Name, Account_type.Account_Type.ToString(), Account_CUID, acc_id);
                    
                    var inputDocument = await TableauServiceContext.Instance.LoadAccountDetails(BIModel, reportlView, Settings.TimeOut);
                    outxml = CatalogAccounts(inputDocument);
                }
                // GetBytes does not return null, so every branch that completes without an
                // exception reaches Pass.
                BenchmarkData = Encoding.UTF8.GetBytes(outxml);
                if (BenchmarkData != null)
                {
                    Access = EStatus.Pass;
                    BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();

                }
            }
            catch(Exception ex)
            {
                // Any exception from building the request, the service call or the XML conversion
                // lands here. Clearing BenchmarkData also resets Row_Count to 0 through its
                // setter.
                Access = EStatus.Error;
                BenchmarkResult = string.Empty;
                Message = ex.Message.ToString();
                BenchmarkData = null;
            }

        }

        /// <summary>
        /// A load status separate from Access; not written to JSON.
        /// </summary>
        [JsonIgnore]
        public EStatus DataLoadStatus
        {
            get
            {
                return _dataLoadStatus;
            }
            set
            {
                _dataLoadStatus = value;
                OnPropertyChanged(() => DataLoadStatus);
            }
        }

        /// <summary>
        /// Entry point for a run. It records the start time, marks the row Running and dirty, and
        /// awaits AccountBenchmark. The finally block then always stamps the end time, even after a
        /// failure. Being async void, the method cannot be awaited by its caller, so progress shows
        /// only through property notifications.
        /// </summary>
        public async void Benchmark(string acc_id)
        {
            BenchmarkStartTime = DateTime.Now;
            Message = string.Empty;
            Access = EStatus.Running;
            IsDirty = true;
            try
            {
                try
                {
                    Logger4Net.Write(LogLevel.Info, "Benchmark started for Account: " + Account_Name);
                    try
                    {
                        await AccountBenchmark(acc_id);
                    }
                    catch (Exception ex)
                    {
                        Message = ex.Message;
                        BenchmarkResult = string.Empty;
                        Access = EStatus.Error;
                    }
                    finally
                    {
                        // Setting the end time notifies BenchmarkRunDuration, so the duration
                        // display refreshes even if the assignment below is skipped.
                        BenchmarkEndTime = DateTime.Now;
                        if (BenchmarkEndTime != null && BenchmarkStartTime != null)
                        {
                            var result = (DateTime)BenchmarkEndTime - (DateTime)BenchmarkStartTime;
                            // The setter recomputes the end time as start plus this value, which
                            // gives back the time just stored.
                            BenchmarkRunDuration = result.TotalSeconds;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached only if logging or the finally block throws; the error text is
                    // appended to whatever Message already holds.
                    Logger4Net.Write(LogLevel.Error, string.Format("Unable to benchmark {0} ", Account_Name));
                    Access = EStatus.Error;
                    Message = Message + ex.Message;
                }
            }
            finally
            {
                // Raises Access once more after every run, whichever path was taken.
                OnPropertyChanged(() => Access);
            }
        }

    }

}
