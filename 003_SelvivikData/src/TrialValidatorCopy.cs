/*
 * Decides whether the product may run on its trial by reading the trial row from the selected
 * repository's database, decrypting its stored start and end times with the configured
 * SecurityKey, and comparing the current time with StartTime plus Period days unless the row's
 * licence flag is set. If no row exists yet, it inserts one through INSERT_TRAIL, which starts the
 * trial. Validate routes by database type: Firebird goes through the shared DBManager, Oracle
 * through a DatabaseCollection built from a formatted connection string, and SnowFlake skips the
 * check. The UpdateTrialStatus methods write a licence flag against Id. Because that value comes
 * from an earlier load or insert, a validation or load must run before any update.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Entities;
using FirebirdSql.Data.FirebirdClient;
using Snowflake.Data.Client;
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace Selvivik.Data
{
    public class TrialValidatorCopy : SelvivikViewModelBase
    {
        /// <summary>
        /// Shadows any base singleton with a lazily created instance; note that the field and
        /// Instance are typed as TrialValidator, so callers of TrialValidatorCopy.Instance get that
        /// type, not this one.
        /// </summary>
        private static new TrialValidator instance = null;       

        public static new TrialValidator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TrialValidator();
                }
                return instance;
            }
        }

        int _id;
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }

        string _displayText = string.Empty;
        /// <summary>
        /// The new modifier hides a base member of the same name, so code holding this object as
        /// SelvivikViewModelBase reads the base DisplayText, not this field.
        /// </summary>
        public new string DisplayText
        {
            get
            {
                return _displayText;
            }
            set
            {
                _displayText = value;
                OnPropertyChanged(() => DisplayText);
            }
        }


        bool _isValid;
        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                _isValid = value;
                OnPropertyChanged(() => IsValid);
            }
        }

        bool _hasLicKey;
        public bool HasLicKey
        {
            get
            {
                return _hasLicKey;
            }
            set
            {
                _hasLicKey = value;
                OnPropertyChanged(() => HasLicKey);
            }
        }


        string _name;
        public string Name
        {
            get
            {
                // A null or empty name is replaced by and stored as string.Empty, so the getter
                // never returns null.
                if (String.IsNullOrEmpty(_name))
                {
                    _name = string.Empty;
                }
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }

        DateTime? _startTime;
        public DateTime? StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
                OnPropertyChanged(() => StartTime); ;
            }
        }

        DateTime? _endTime;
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


        /// <summary>
        /// Trial length in days; every validity check adds it to StartTime at check time, so
        /// changing it moves the expiry of an existing trial too.
        /// </summary>
        private int _period = 15;
        public int Period
        {
            get
            {
                return _period;
            }
            set
            {
                _period = value;
                OnPropertyChanged(() => Period);
            }
        }

        private int _TrialRemaining = 0;
        public int TrialRemaining
        {
            get
            {
                return _TrialRemaining;
            }
            set
            {
                _TrialRemaining = value;
                OnPropertyChanged(() => TrialRemaining);
            }
        }

        private URegData _Local_LicData;

        public URegData Local_LicData
        {
            get { return _Local_LicData; }
            set { _Local_LicData = value; }
        }

        private URegData _Repository_LicData;

        public URegData Repository_LicData
        {
            get { return _Repository_LicData; }
            set { _Repository_LicData = value; }
        }

        /// <summary>
        /// Firebird path. A licence flag on the loaded row makes the result true with no date
        /// check. A missing StartTime creates the trial row and reports the full Period. Otherwise
        /// the result depends on the current time against StartTime plus Period. Any exception,
        /// including one from the load or insert, returns false with the 0xBIV083 message.
        /// </summary>
        public bool Validatefb()
        {
            try
            {
                LoadTrialDetails(TreeModelData.Instance.SelectedRepository);

                if (!HasLicKey)
                {
                    if (StartTime != null)
                    {
                        if (DateTime.Now < StartTime)
                        {
                            DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                            IsValid = false;
                        }
                        // Expiry is computed from StartTime and the current Period, not from the
                        // stored EndTime loaded into EndTime.
                        DateTime endTime = StartTime.Value.AddDays(this.Period);

                        if (DateTime.Now > endTime)
                        {
                            DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                            IsValid = false;
                        }
                        else
                        {
                            // TimeSpan.Days truncates. With StartTime on day 1 at 10:00 and Period
                            // 15, endTime is day 16 at 10:00; at day 10 16:00 the gap is 5 days 18
                            // hours, so 5 is shown.
                            int daysRemain = (endTime - DateTime.Now).Days;
                            // Writes the backing field directly, so no PropertyChanged is raised
                            // for TrialRemaining.
                            _TrialRemaining = Convert.ToInt32(daysRemain);
                            DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), daysRemain.ToString());
                            this.IsValid = true;
                        }
                    }
                    else
                    {                        
                        //if start time is null that means first entry we need to save start time and period
                        CreateTrailEntry(TreeModelData.Instance.SelectedRepository);
                        DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), this.Period.ToString());
                        IsValid = true;
                    }
                }
                else
                {
                    IsValid = true;
                }
                return IsValid;
            }
            catch (Exception)
            {

                DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                IsValid = false;
                return false;
            }
        }

        /// <summary>
        /// Starts a trial: registers the repository with DBManager, then stores a name tag, the
        /// current time and the current time plus Period, both encrypted with the SecurityKey
        /// setting, along with Period and the licence flag. It reads the new row's id back from
        /// V_ID.
        /// </summary>
        private void CreateTrailEntry(Repository repository)
        {
            DBManager.AddDatabase(repository);
            Database database = DBManager.Databases[repository.Display_name];           
            using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_TRAIL"))
            {
                cmd.SetParameter("V_NAME", "Firebird");
                // DateTime.ToString uses the current culture's format, and LoadTrialDetails turns
                // the decrypted text back into a date through ParseRequestDate. Both sides must
                // agree on that format.
                string encryptedStartTime = SecurityCryptography.Crypt(DateTime.Now.ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                cmd.SetParameter("V_START_TIME", encryptedStartTime);
                string encryptedEndTime = SecurityCryptography.Crypt(DateTime.Now.AddDays(this.Period).ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                cmd.SetParameter("V_END_TIME", encryptedEndTime);
                cmd.SetParameter("V_PERIOD", Period);
                cmd.SetParameter("V_HASLICKEY", HasLicKey ? 1 : 0);
                // V_ID is sent as 0 and read back after execution. The procedure's returned value
                // becomes Id, which later status updates target.
                cmd.SetParameter("V_ID", 0);
                cmd.ExecuteNonQuery();

                Id = int.Parse(cmd.GetParameterValue("V_ID").ToString());

                DB.Close(cmd);
            }
        }

        /// <summary>
        /// Loads at most one trial row. The loop breaks after the first row, so with several rows
        /// only the first counts, and with no rows Id, Name, StartTime, EndTime and HasLicKey keep
        /// whatever values they held before.
        /// </summary>
        private void LoadTrialDetails(Repository repository)
        {
            DBManager.AddDatabase(repository);
            Database database = DBManager.Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_T_TRAIL"))
            {
                DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        Id = int.Parse(dr["ID"].ToString());
                        Name = dr["Name"].ToString();
                        string decryptedStartTime = SecurityCryptography.Crypt(dr["START_TIME"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                        StartTime = TreeModelData.Instance.ParseRequestDate(decryptedStartTime);
                        string decryptedENDTime = SecurityCryptography.Crypt(dr["END_TIME"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                        EndTime = TreeModelData.Instance.ParseRequestDate(decryptedENDTime);
                        // Any nonzero HASLICKEY counts as licensed; an empty or non-numeric value
                        // makes int.Parse throw, which the callers' handlers turn into a failed
                        // validation.
                        HasLicKey = int.Parse(dr["HASLICKEY"].ToString()) == 0 ? false : true;
                        break;
                    }
                }
                DB.Close(cmd);

            }
        }

        /// <summary>
        /// Both Oracle templates are read from configuration once, when the type's static fields
        /// are initialised, so later edits to those settings are not seen by
        /// GetOrclConnectionString.
        /// </summary>
        private static string connectionTemplate_SID = ConfigSharedData.Instance.ConfigSettings["OracleConnectionString_SID"].ToString();
        private static string connectionTemplate_Service = ConfigSharedData.Instance.ConfigSettings["OracleConnectionString_Service"].ToString();

        /// <summary>
        /// Oracle path. Unlike the Firebird path, it builds its own DatabaseCollection from
        /// GetOrclConnectionString instead of registering with DBManager. It returns as soon as a
        /// decision is reached, and it inserts the trial row inline. The exception is logged before
        /// the failure message is set.
        /// </summary>
        public bool ValidateOrcl()
        {                        
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;
                string connectionString = GetOrclConnectionString();
                DatabaseCollection databases = new DatabaseCollection();
                databases.Add(repository.Display_name, connectionString, repository.DBType, 3600, 3600, 1000);
                var database = databases[repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(database, "GET_T_TRAIL"))
                {                    
                    DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            Id = int.Parse(dr["ID"].ToString());
                            Name = dr["Name"].ToString();;
                            string decryptedStartTime = SecurityCryptography.Crypt(dr["START_TIME"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                            StartTime = TreeModelData.Instance.ParseRequestDate(decryptedStartTime);
                            string decryptedENDTime = SecurityCryptography.Crypt(dr["END_TIME"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                            EndTime = TreeModelData.Instance.ParseRequestDate(decryptedENDTime);
                            try
                            {
                                // An empty HASLICKEY is read as 0, and any parse failure falls to
                                // the catch, which treats the row as unlicensed; both branches
                                // still stop after the first row.
                                HasLicKey = int.Parse(dr["HASLICKEY"].ToString() == string.Empty ? "0" : dr["HASLICKEY"].ToString()) == 0 ? false : true;
                                break;
                            }
                            catch
                            {
                                HasLicKey = false;
                                break;
                            }
                        }
                    }

                    DB.Close(cmd);
                    

                }
                if (!HasLicKey)
                {
                    if (StartTime != null)
                    {
                        // A StartTime in the future ends the check at once as invalid, so a later
                        // date cannot pass the expiry test below.
                        if (DateTime.Now < StartTime)
                        {
                            DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                            IsValid = false;
                            return false;
                        }
                    }

                    if (StartTime != null)
                    {
                        DateTime endTime = StartTime.Value.AddDays(this.Period);

                        if (DateTime.Now > endTime)
                        {
                            DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                            IsValid = false;
                            return false;
                        }
                        else
                        {
                            int daysRemain = (endTime - DateTime.Now).Days;
                            _TrialRemaining = Convert.ToInt32(daysRemain);
                            DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), daysRemain.ToString());
                            this.IsValid = true;
                            return true;
                        }
                    }   
                    
                    //if start time is null that means first entry we need to save start time and period
                    DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), this.Period.ToString());
                    // DisplayText and IsValid are set before the insert runs. If INSERT_TRAIL
                    // throws, the outer catch overwrites them with the failure message and false.
                    IsValid = true;
                    
                    // Reuses the same database object as the read above, and records the row with
                    // the Oracle name tag.
                    using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_TRAIL"))
                    {
                        cmd.SetParameter("V_NAME", "Oracle");
                        string encryptedStartTime = SecurityCryptography.Crypt(DateTime.Now.ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                        cmd.SetParameter("V_START_TIME", encryptedStartTime);
                        string encryptedEndTime = SecurityCryptography.Crypt(DateTime.Now.AddDays(this.Period).ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                        cmd.SetParameter("V_END_TIME", encryptedEndTime);
                        cmd.SetParameter("V_PERIOD", Period);
                        cmd.SetParameter("V_HASLICKEY", HasLicKey ? 1 : 0);
                        cmd.SetParameter("V_ID", 0);
                        cmd.ExecuteNonQuery();

                        Id = int.Parse(cmd.GetParameterValue("V_ID").ToString());
                        DB.Close(cmd);
                    }



                
                }
                else
                    IsValid = true;
                return IsValid;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                IsValid = false;
                return false;
            }
           
        }

        /// <summary>
        /// Loads the trial row for the given repository and, when it is unlicensed, either checks
        /// the period or creates the first trial row. A licensed row leaves IsValid and DisplayText
        /// as they were. Exceptions are not caught here and reach the caller.
        /// </summary>
        public void LoadLicenceDetails(Repository repository)
        {
            LoadTrialDetails(repository);

            if (!HasLicKey)
            {
                if (StartTime != null)
                {
                    ValidateTrailPeriod();
                }
                else
                {
                    //if start time is null that means first entry we need to save start time and period
                    CreateTrailEntry(repository);
                    DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), this.Period.ToString());
                    IsValid = true;
                }
            }
        }

        /// <summary>
        /// Same date rules as the Validate methods, but the outcome is collected in a local flag
        /// and written to IsValid once at the end. A future StartTime therefore skips the expiry
        /// check, and a null StartTime leaves the result true.
        /// </summary>
        private void ValidateTrailPeriod()
        {
            bool isValid = true;

            if (StartTime != null)
            {
                if (DateTime.Now < StartTime)
                {
                    DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                    isValid = false;
                }
            }

            if (isValid)
            {
                if (StartTime != null)
                {
                    DateTime endTime = StartTime.Value.AddDays(this.Period);

                    if (DateTime.Now > endTime)
                    {
                        DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                        isValid = false;
                    }
                    else
                    {
                        int daysRemain = (endTime - DateTime.Now).Days;
                        _TrialRemaining = Convert.ToInt32(daysRemain);
                        DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), daysRemain.ToString());
                        isValid = true;
                    }
                }
            }
            IsValid = isValid;
        }
        /// <summary>
        /// Database types other than the three listed fall through and return false; SnowFlake is
        /// reported valid without reading any trial data.
        /// </summary>
        public bool Validate()
        {
            bool valid = false;
            Repository repository = TreeModelData.Instance.SelectedRepository;

            switch (repository.DBType)
            {
                case SupportedDBType.Firebird:
                    valid = Validatefb();
                    break;
                case SupportedDBType.Oracle:
                    valid = ValidateOrcl();
                    break;
                case SupportedDBType.SnowFlake:
                    valid = true;
                    break;
            }
            return valid;
        }
        /// <summary>
        /// Writes a licence flag of 0 for the current Id through a new Oracle DatabaseCollection.
        /// Any exception is swallowed and reported only as a false return.
        /// </summary>
        public bool UpdateTrialStatusInitialOracle()
        {
            bool retStatus = false;
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;
                string connectionString = GetOrclConnectionString();
                DatabaseCollection databases = new DatabaseCollection();
                // This Add uses the shorter overload, without the three numeric arguments passed
                // in ValidateOrcl.
                databases.Add(repository.Display_name, connectionString, repository.DBType);

                var database = databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_TRIALSTATUS_DATA"))
                {
                    cmd.SetParameter("V_ID", this.Id);
                    cmd.SetParameter("V_HASLICKEY", 0);

                    cmd.ExecuteNonQuery();

                    DB.Close(cmd);
                    retStatus = true;
                }
            }
            catch
            {
                retStatus = false;
            }
            return retStatus;
        }

        /// <summary>
        /// Marks the current Id as licensed (flag 1) in the selected repository through DBManager;
        /// it returns false on any exception rather than throwing.
        /// </summary>
        public bool UpdateTrialStatus()
        {
            bool retStatus = false;
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;

                DBManager.AddDatabase(repository);
                Database database = DBManager.Databases[repository.Display_name ];
                using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_TRIALSTATUS_DATA"))
                {
                    cmd.SetParameter("V_ID", this.Id);
                    cmd.SetParameter("V_HASLICKEY", 1);

                    cmd.ExecuteNonQuery();

                    DB.Close(cmd);
                    retStatus = true;
                }
            }
            catch
            {
                retStatus = false;
            }
            return retStatus;
        }

        /// <summary>
        /// Does the same thing as UpdateTrialStatus, but against SELVIVIK.FDB in the executable's
        /// directory, using the current Id, which refers to a row in the selected repository.
        /// </summary>
        public bool UpdateTrialStatusExecutableDirectory()
        {
            bool retStatus = false;
            try
            {

                string localDBPath = Path.Combine(ConfigurationHelper.ExecutingDirectory, "SELVIVIK.FDB");
                string connectionString = GetFbConnectionString(localDBPath);
                DatabaseCollection databases = new DatabaseCollection();
                // The collection key sysdba is only a lookup name here, and it is read back on the
                // next line to get the same database.
                databases.Add("sysdba", connectionString, DatabaseType.Firebird);

                var database = databases["sysdba"];
                using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_TRIALSTATUS_DATA"))
                {
                    cmd.SetParameter("V_ID", this.Id);
                    cmd.SetParameter("V_HASLICKEY", 1);

                    cmd.ExecuteNonQuery();

                    DB.Close(cmd);
                    retStatus = true;
                }
            }
            catch
            {
                retStatus = false;
            }
            return retStatus;
        }

        /// <summary>
        /// Builds a Firebird connection string for the given file path with UTF8 charset and the
        /// embedded server type, which opens the file in-process without a separate server.
        /// </summary>
        public static string GetFbConnectionString(string path)
        {           
            FbConnectionStringBuilder csb = new FbConnectionStringBuilder();                               
           
            csb.Database = path;
            csb.UserID = "sysdba";
            csb.Password = "masterkey";
            csb.Charset = "UTF8";
            csb.ServerType = FbServerType.Embedded;
            return csb.ToString();
        }

        /// <summary>
        /// Fills the chosen template in argument order: user name, password, host, then SID or
        /// service name, then port. Each template must place its placeholders 0 to 4 to match. When
        /// neither SID nor Service is selected, the SID template is used.
        /// </summary>
        public static string GetOrclConnectionString()
        {
            Repository repository = TreeModelData.Instance.SelectedRepository;
            var connectionString = string.Empty;
            if (repository.SID_IsSelected == true)
            {
                connectionString = string.Format(connectionTemplate_SID, repository.UserName, repository.Password, repository.Host, repository.SID, repository.Port);
            }
            else if (repository.Service_IsSelected == true)
            {
                connectionString = string.Format(connectionTemplate_Service, repository.UserName, repository.Password, repository.Host, repository.Service_Name, repository.Port);
            }
            else
            {
                connectionString = string.Format(connectionTemplate_SID, repository.UserName, repository.Password, repository.Host, repository.SID, repository.Port);
            }
            return connectionString.ToString();
        }

    }
}
