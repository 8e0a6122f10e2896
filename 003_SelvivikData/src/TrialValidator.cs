/*
 * Decides whether the selected repository may be used, either because its stored trial row carries
 * a license flag or because its trial window is still open, and writes a trial row when none has a
 * start time yet. Each validation path reads the first row from the GET_T_TRAIL procedure and
 * decrypts its start and end times with the configured SecurityKey. It then fills Id, Name,
 * StartTime, EndTime and HasLicKey on this object and compares the current time against StartTime
 * plus Period days to set IsValid and DisplayText. Validate picks the path by database type. The
 * UpdateTrialStatus methods write a license flag for the Id loaded earlier, so a load must run
 * first. State lives on the shared instance, so values from an earlier load remain when a later
 * query returns no rows.
 */
using System;
using Selvivik.Common.Data;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using System.Data.Common;
using Selvivik.Common.Security;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using System.Data;
using Devart.Data.Oracle;
using System.IO;
namespace Selvivik.Data
{
    /// <summary>
    /// Bindable view model holding the trial and license state of one repository; every setter
    /// except the two URegData properties raises PropertyChanged so bound views refresh.
    /// </summary>
    public class TrialValidator : SelvivikViewModelBase
    {
        #region Data Members
        /// <summary>
        /// Backing field for Instance; filled on first read and reused after that.
        /// </summary>
        static TrialValidator instance;
        /// <summary>
        /// Row key returned by GET_T_TRAIL or by the V_ID parameter of INSERT_TRAIL; the
        /// UpdateTrialStatus methods send it back as V_ID.
        /// </summary>
        private int _id;
        private bool _isValid;
        /// <summary>
        /// True when the stored HASLICKEY column parses to a nonzero integer; a true value makes
        /// every validation path skip the date check.
        /// </summary>
        private bool _hasLicKey;
        private string _name;
        /// <summary>
        /// Starts empty, so bindings show nothing until a validation path writes a message.
        /// </summary>
        private string _displayText = string.Empty;
        /// <summary>
        /// Nullable because a repository with no trial row, or an unparsable stored time, has no
        /// start; a null start is what sends the validation paths into creating a trial entry.
        /// </summary>
        private DateTime? _startTime;
        private DateTime? _endTime;
        /// <summary>
        /// Trial length in days, 15 by default; it is added to StartTime to find the end of the
        /// window and to the current time when a new entry is written.
        /// </summary>
        private int _period = 15;
        /// <summary>
        /// Whole days left in the trial; the validation paths write this field directly rather than
        /// through TrialRemaining, so no change notification is raised for it there.
        /// </summary>
        int _TrialRemaining;
        private URegData _Local_LicData;
        private URegData _Repository_LicData;
        #endregion
        #region Bindable Properties
        /// <summary>
        /// Lazily created shared instance; the constructor is public too, so separate instances can
        /// still be built and will not share state with this one.
        /// </summary>
        public static TrialValidator Instance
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

        public int Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged(() => this.Id); }
        }


        public string DisplayText
        {
            get { return _displayText; }
            set { _displayText = value; OnPropertyChanged(() => this.DisplayText); }
        }


        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; OnPropertyChanged(() => this.IsValid); }
        }

        public bool HasLicKey
        {
            get { return this._hasLicKey; }
            set { this._hasLicKey = value; OnPropertyChanged(() => this.HasLicKey); }
        }

        /// <summary>
        /// The getter turns a null name into an empty string and stores it, so readers never
        /// receive null.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(this._name))
                    this._name = string.Empty;
                return this._name;
            }
            set { this._name = value; OnPropertyChanged(() => this.Name); }
        }


        public DateTime? StartTime
        {
            get { return this._startTime; }
            set { this._startTime = value; OnPropertyChanged(() => this.StartTime); }
        }

        public DateTime? EndTime
        {
            get { return this._endTime; }
            set { this._endTime = value; OnPropertyChanged(() => this.EndTime); }
        }

        public int Period
        {
            get { return this._period; }
            set { this._period = value; OnPropertyChanged(() => this.Period); }
        }

        public int TrialRemaining
        {
            get
            {
                return this._TrialRemaining;
            }
            set
            {
                this._TrialRemaining = value;
                OnPropertyChanged(() => this.TrialRemaining);
            }
        }
        /// <summary>
        /// Unlike the other properties, this setter and the one below raise no PropertyChanged.
        /// </summary>
        public URegData Local_LicData
        {
            get
            {
                return _Local_LicData;
            }
            set
            {
                _Local_LicData = value;
            }
        }
        public URegData Repository_LicData
        {
            get
            {
                return _Repository_LicData;
            }
            set
            {
                _Repository_LicData = value;
            }
        }
        #endregion
        #region Methods
        public TrialValidator() { }
        /// <summary>
        /// Firebird path: loads the trial row through DBManager, then applies the date rules
        /// inline. For example, with Period 15 and a start 10 days and 2 hours ago, the end lies 4
        /// days 22 hours ahead, so TrialRemaining becomes 4 and IsValid true. Returns IsValid, or
        /// false after any exception.
        /// </summary>
        public bool Validatefb()
        {
            try
            {
                // LoadTrialDetails runs against the repository currently selected in the tree
                // model, so the result depends on what that selection is when this is called.
                LoadTrialDetails(TreeModelData.Instance.SelectedRepository);
                if (HasLicKey == false)
                {
                    if (StartTime != null)
                    {
                        // A stored start later than the current time is treated as invalid, with
                        // the message under code 0xBIV083.
                        if (DateTime.Now < StartTime)
                        {
                            DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                            IsValid = false;
                        }
                        else
                        {
                            DateTime end = StartTime.Value.AddDays(Period);
                            // The comparison is strict, so the exact moment of the end still
                            // counts as inside the trial.
                            if (DateTime.Now > end)
                            {
                                DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                                IsValid = false;
                            }

                            else
                            {
                                TimeSpan remainingTime = end - DateTime.Now;
                                // TimeSpan.Days keeps only the whole-day part, so on the final day
                                // of the trial the message shows 0 days while IsValid is still
                                // true.
                                int remainingDays = remainingTime.Days;
                                _TrialRemaining = Convert.ToInt32(remainingDays);
                                // Message 0xBIV084 is a format string; the whole-day count fills
                                // its first placeholder.
                                DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), remainingDays.ToString());
                                IsValid = true;
                            }
                        }
                    }
                    else
                    {
                        // No start time means no trial row was found, so one is inserted and the
                        // message reports the full Period as remaining.
                        CreateTrailEntry(TreeModelData.Instance.SelectedRepository);
                        DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), Period.ToString());
                        IsValid = true;
                    }
                }
                else
                {
                    // With a license flag the dates are ignored and DisplayText keeps whatever it
                    // held before.
                    IsValid = true;
                }

                return IsValid;
            }
            catch (Exception)
            {
                // Any exception, including a database or parse failure inside the load or insert,
                // ends as invalid with message 0xBIV083.
                DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                IsValid = false;
                return false;
            }

        }
        /// <summary>
        /// Writes a new trial row through INSERT_TRAIL on the database that DBManager registers for
        /// the repository. The row's start is now and its end is now plus Period, both encrypted as
        /// text, and the generated key comes back into Id.
        /// </summary>
        private void CreateTrailEntry(Repository repository)
        {
            DBManager.AddDatabase(repository);
            // The lookup uses Display_name, the same key the preceding AddDatabase call registers
            // under, so the two must stay in step.
            Database database = DBManager.Databases[repository.Display_name];

            using (DbCommand command = DB.CreateProcedure(database, "INSERT_TRAIL"))
            {
                // The repository's database type name goes into V_NAME.
                command.SetParameter("V_NAME", repository.DBType.ToString());
                string startTime, endTime;
                // The time is formatted with DateTime.ToString() under the current culture and
                // then encrypted; the load side decrypts it and hands the text to
                // ParseRequestDate, which therefore has to accept this format.
                startTime = SecurityCryptography.Crypt(DateTime.Now.ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                command.SetParameter("V_START_TIME", startTime);
                endTime = SecurityCryptography.Crypt(DateTime.Now.AddDays(Period).ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                command.SetParameter("V_END_TIME", endTime);
                command.SetParameter("V_PERIOD", Period);
                command.SetParameter("V_HASLICKEY", HasLicKey ? 1 : 0);
                // V_ID is seeded with 0 and read back after execution; a value that is not an
                // integer makes int.Parse throw and the caller's catch decides the outcome.
                command.SetParameter("V_ID", 0);

                command.ExecuteNonQuery();
                Id = int.Parse(command.GetParameterValue("V_ID").ToString());

                DB.Close(command);
            }
        }
        /// <summary>
        /// Reads the trial row for the repository and copies it into the properties. Only the first
        /// row is used because of the break; with no rows nothing is assigned and earlier values
        /// stay. Exceptions are not caught here and reach the caller.
        /// </summary>
        private void LoadTrialDetails(Repository repository)
        {
            DBManager.AddDatabase(repository);
            Database database = DBManager.Databases[repository.Display_name];

            using (DbCommand command = DB.CreateProcedure(database, "GET_T_TRAIL"))
            {
                DataTable resultTable = DB.CreateCachedDataSet(command, "Result").Tables[0];
                // The null test covers a missing table object only; an empty table simply skips
                // the loop.
                if (resultTable != null)
                {
                    foreach (DataRow row in resultTable.Rows)
                    {
                        Id = int.Parse(row["ID"].ToString());
                        Name = row["Name"].ToString();
                        string tempStartTime;
                        // The final false argument asks Crypt to decrypt, matching the true used
                        // when the value was written.
                        tempStartTime = SecurityCryptography.Crypt(row["START_TIME"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                        StartTime = TreeModelData.Instance.ParseRequestDate(tempStartTime);
                        string tempEndTime;
                        tempEndTime = SecurityCryptography.Crypt(row["END_TIME"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                        EndTime = TreeModelData.Instance.ParseRequestDate(tempEndTime);
                        try
                        {
                            // An empty column, which is also what DBNull.ToString() yields, is
                            // read as 0 and so as no license; "1" or any other nonzero integer
                            // sets true, and non-numeric text lands in the catch below as false.
                            HasLicKey = int.Parse(row["HASLICKEY"].ToString() == string.Empty ? "0" : row["HASLICKEY"].ToString()) == 0 ? false : true;
                        }
                        catch
                        {
                            HasLicKey = false;
                        }
                        break;
                    }
                }
                DB.Close(command);
            }
        }
        /// <summary>
        /// SQL Server path: builds a private DatabaseCollection from GetSqlConnectionString instead
        /// of registering the repository with DBManager. It then repeats the load and date rules
        /// inline, inserting a trial row when no start time was read. Every branch returns
        /// directly.
        /// </summary>
        public bool ValidateSQLServer()
        {
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;

                string connectionString = GetSqlConnectionString(repository);
                DatabaseCollection _databases = new DatabaseCollection();
                // The collection is local to this call, so the connection entry is discarded when
                // the method returns.
                _databases.Add(repository.Display_name, connectionString, repository.DBType);
                Database _db = _databases[repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(_db, "GET_T_TRAIL"))
                {
                    // Same row handling as LoadTrialDetails: first row only, decrypted times,
                    // HASLICKEY read as a nonzero integer.
                    DataTable resultTable = DB.CreateCachedDataSet(command, "Result").Tables[0];
                    if (resultTable != null)
                    {
                        foreach (DataRow row in resultTable.Rows)
                        {
                            Id = int.Parse(row["ID"].ToString());
                            Name = row["Name"].ToString();
                            string tempStartTime;
                            tempStartTime = SecurityCryptography.Crypt(row["START_TIME"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                            StartTime = TreeModelData.Instance.ParseRequestDate(tempStartTime);
                            string tempEndTime;
                            tempEndTime = SecurityCryptography.Crypt(row["END_TIME"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                            EndTime = TreeModelData.Instance.ParseRequestDate(tempEndTime);
                            try
                            {
                                HasLicKey = int.Parse(row["HASLICKEY"].ToString() == string.Empty ? "0" : row["HASLICKEY"].ToString()) == 0 ? false : true;
                            }
                            catch
                            {
                                HasLicKey = false;
                            }
                            break;
                        }
                    }
                    DB.Close(command);
                }
                if (HasLicKey == false)
                {
                    if (StartTime != null)
                    {
                        if (DateTime.Now < StartTime)
                        {
                            DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                            IsValid = false;
                            return IsValid;
                        }
                        else
                        {
                            DateTime end = StartTime.Value.AddDays(Period);
                            if (DateTime.Now > end)
                            {
                                DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                                IsValid = false;
                                return IsValid;
                            }


                            else
                            {
                                TimeSpan remainingTime = end - DateTime.Now;
                                int remainingDays = remainingTime.Days;
                                _TrialRemaining = Convert.ToInt32(remainingDays);
                                DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), remainingDays.ToString());
                                IsValid = true;
                                return IsValid;
                            }
                        }
                    }
                    else
                    {
                        // DisplayText and IsValid are set before the insert; if the insert throws,
                        // the catch replaces them with the 0xBIV083 message and false.
                        DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), Period.ToString());
                        IsValid = true;
                        using (DbCommand command = DB.CreateProcedure(_db, "INSERT_TRAIL"))
                        {
                            // V_NAME is a fixed text here rather than the repository's database
                            // type as in CreateTrailEntry.
                            command.SetParameter("V_NAME", "Oracle");
                            string startTime, endTime;
                            startTime = SecurityCryptography.Crypt(DateTime.Now.ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                            command.SetParameter("V_START_TIME", startTime);
                            endTime = SecurityCryptography.Crypt(DateTime.Now.AddDays(Period).ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                            command.SetParameter("V_END_TIME", endTime);
                            command.SetParameter("V_PERIOD", Period);
                            command.SetParameter("V_HASLICKEY", HasLicKey ? 1 : 0);
                            command.SetParameter("V_ID", 0);

                            command.ExecuteNonQuery();
                            // The generated row key comes back through V_ID, as in
                            // CreateTrailEntry.
                            Id = int.Parse(command.GetParameterValue("V_ID").ToString());
                            DB.Close(command);
                        }
                        return IsValid;
                    }
                }
                else
                {
                    IsValid = true;
                }

                return IsValid;
            }
            catch (Exception ex)
            {
                // Unlike Validatefb, this path logs the exception before reporting failure.
                Logger4Net.WriteException(ex);
                DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                IsValid = false;
                return false;
            }

        }
        /// <summary>
        /// Oracle path: same sequence as ValidateSQLServer, but the connection string comes from
        /// GetOrclConnectionString, which reads the selected repository itself. Returns the
        /// resulting IsValid, or false after a logged exception.
        /// </summary>
        public bool ValidateOrcl()
        {
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;

                string connectionString = GetOrclConnectionString();

                DatabaseCollection _databases = new DatabaseCollection();
                _databases.Add(repository.Display_name, connectionString, repository.DBType);
                Database _db = _databases[repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(_db, "GET_T_TRAIL"))
                {
                    // First row only, as in the other load blocks; an empty result leaves the
                    // earlier property values in place.
                    DataTable resultTable = DB.CreateCachedDataSet(command, "Result").Tables[0];
                    if (resultTable != null)
                    {
                        foreach (DataRow row in resultTable.Rows)
                        {
                            Id = int.Parse(row["ID"].ToString());
                            Name = row["Name"].ToString();
                            string tempStartTime;
                            tempStartTime = SecurityCryptography.Crypt(row["START_TIME"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                            StartTime = TreeModelData.Instance.ParseRequestDate(tempStartTime);
                            string tempEndTime;
                            tempEndTime = SecurityCryptography.Crypt(row["END_TIME"].ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false);
                            EndTime = TreeModelData.Instance.ParseRequestDate(tempEndTime);
                            try
                            {
                                HasLicKey = int.Parse(row["HASLICKEY"].ToString() == string.Empty ? "0" : row["HASLICKEY"].ToString()) == 0 ? false : true;
                            }
                            catch
                            {
                                HasLicKey = false;
                            }

                            break;
                        }
                    }
                    DB.Close(command);
                }
                if (HasLicKey == false)
                {
                    if (StartTime != null)
                    {

                        // Same date rules as the other paths: a start in the future or a current
                        // time past StartTime plus Period gives 0xBIV083 and false.
                        if (DateTime.Now < StartTime)
                        {
                            DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                            IsValid = false;
                            return IsValid;
                        }
                        else
                        {
                            DateTime end = StartTime.Value.AddDays(Period);
                            if (DateTime.Now > end)
                            {
                                DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                                IsValid = false;
                                return IsValid;
                            }


                            else
                            {
                                TimeSpan remainingTime = end - DateTime.Now;
                                int remainingDays = remainingTime.Days;
                                _TrialRemaining = Convert.ToInt32(remainingDays);
                                DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), remainingDays.ToString());
                                IsValid = true;
                                return IsValid;
                            }
                        }
                    }
                    else
                    {

                        // Message and validity are set before the insert runs, so an insert
                        // failure is overridden by the catch.
                        DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), Period.ToString());
                        IsValid = true;
                        using (DbCommand command = DB.CreateProcedure(_db, "INSERT_TRAIL"))
                        {
                            // V_NAME receives a fixed text here, as in the SQL Server path.
                            command.SetParameter("V_NAME", "Oracle");
                            string startTime, endTime;
                            startTime = SecurityCryptography.Crypt(DateTime.Now.ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                            command.SetParameter("V_START_TIME", startTime);
                            endTime = SecurityCryptography.Crypt(DateTime.Now.AddDays(Period).ToString(), ConfigSharedData.Instance.ConfigSettings["SecurityKey"], true);
                            command.SetParameter("V_END_TIME", endTime);
                            command.SetParameter("V_PERIOD", Period);
                            command.SetParameter("V_HASLICKEY", HasLicKey ? 1 : 0);
                            command.SetParameter("V_ID", 0);

                            command.ExecuteNonQuery();
                            Id = int.Parse(command.GetParameterValue("V_ID").ToString());
                            DB.Close(command);
                        }
                        return IsValid;
                    }
                }
                else
                {
                    IsValid = true;
                }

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
        /// PostgreSQL path, reached only through Validate. It formats a connection string from the
        /// configured template. It then loads the trial row through DBManager and consults
        /// CheckTrailPeriodValidity for the date rules.
        /// </summary>
        private bool ValidatePostgressTrail()
        {
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;

                string connectionString = string.Empty;

                string connidForamt = ConfigSharedData.Instance.ConfigSettings["Postgres_ConnectionString_Template"].ToString();
                // Template arguments in order: host, port, database, user name, password.
                connectionString = string.Format(connidForamt, repository.Host, repository.Port, repository.Database, repository.UserName, repository.Password);
                if (repository.SSLMode != DBSSLMode.Disable)
                {
                    var sslModeValue = EnumHelper.GetEnumDescription(repository.SSLMode);
                    // The enum's description text becomes the SSL Mode value, and
                    // AdditionalParameters is appended right after its semicolon.
                    var sslModeText = string.Format("SSL Mode={0};{1}", sslModeValue, repository.AdditionalParameters);
                    connectionString += sslModeText;
                }
                var databaseCollection = new DatabaseCollection();
                databaseCollection.Add(repository.Display_name, connectionString, repository.DBType);

                var database = databaseCollection[repository.Display_name];
                // The row is read through LoadTrialDetails, which looks the database up in
                // DBManager by the same Display_name.
                LoadTrialDetails(repository);
                if (!this.HasLicKey)
                {
                    // CheckTrailPeriodValidity has already set IsValid, DisplayText and the
                    // remaining days when it returns; a false result returns straight away with
                    // those values.
                    if (this.CheckTrailPeriodValidity())
                    {
                        DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), Period.ToString());
                        IsValid = true;
                        this.CreateTrailEntry(repository);
                    }
                    else {
                        return false;
                    }
                }
                else
                {
                    // With a license flag the dates are not checked and DisplayText keeps its
                    // previous text.
                    IsValid = true;
                }
                return IsValid;
            }
            catch (Exception ex)
            {
                // Exceptions are logged, then reported as 0xBIV083 and false.
                Logger4Net.WriteException(ex);
                DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                IsValid = false;
                return false;
            }

        }
        /// <summary>
        /// Applies the date window to StartTime and returns true only when the current time lies
        /// between StartTime and StartTime plus Period, both ends included. A null StartTime
        /// returns false and leaves IsValid and DisplayText untouched.
        /// </summary>
        private bool CheckTrailPeriodValidity()
        {
            bool valid = false;
            if (this.StartTime != null)
            {
                if (DateTime.Now < StartTime)
                {
                    DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                    IsValid = false;
                }
                else
                {
                    DateTime end = StartTime.Value.AddDays(Period);
                    if (DateTime.Now > end)
                    {
                        DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                        IsValid = false;
                    }
                    else
                    {
                        TimeSpan remainingTime = end - DateTime.Now;
                        int remainingDays = remainingTime.Days;
                        // Whole days left, truncated: 2 days 23 hours remaining stores 2.
                        _TrialRemaining = Convert.ToInt32(remainingDays);
                        DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), remainingDays.ToString());
                        IsValid = true;

                        valid = true;
                    }
                }
            }
            return valid;

        }


        /// <summary>
        /// Same load and decision as Validatefb, but for the repository passed in rather than the
        /// selected one. Returns an empty string on success and the exception message on failure,
        /// so callers test the string instead of a bool; the outcome itself is left in IsValid.
        /// </summary>
        public string LoadLicenceDetails(Repository repository)
        {
            string ExceptionMesssage = string.Empty;
            try
            {
                LoadTrialDetails(repository);
                if (HasLicKey == false)
                {
                    if (StartTime != null)
                    {
                        // Reached only with a non-null StartTime, which ValidateTrailPeriod needs
                        // because it reads StartTime.Value.
                        ValidateTrailPeriod();
                    }
                    else
                    {
                        // No start time, so a new row is written and the full Period is shown as
                        // remaining.
                        CreateTrailEntry(repository);
                        DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), Period.ToString());
                        IsValid = true;
                    }
                }
                else
                {
                    IsValid = true;
                }
            }
            catch (Exception ex)
            {
                DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                IsValid = false;
                // Only the message text is kept; the exception is not logged here.
                ExceptionMesssage = ex.Message.ToString();
                return ExceptionMesssage;
            }
            return ExceptionMesssage;
        }

        /// <summary>
        /// Applies the date window to StartTime and stores the outcome in IsValid once at the end.
        /// The caller must ensure StartTime is not null, or StartTime.Value throws.
        /// </summary>
        private void ValidateTrailPeriod()
        {
            bool valid = true;
            // Comparing a DateTime with a nullable one is false when the nullable is null, so the
            // null case falls through to StartTime.Value.
            if (DateTime.Now < StartTime)
            {
                DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                valid = false;
            }
            else
            {
                DateTime end = StartTime.Value.AddDays(Period);
                if (DateTime.Now > end)
                {
                    DisplayText = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV083").ToString();
                    valid = false;
                }
                else
                {
                    // Example: StartTime 3 days ago and Period 15 gives an end 12 days ahead, so
                    // the message shows 12, or 11 once a few seconds have passed since the start's
                    // time of day.
                    TimeSpan remainingTime = end - DateTime.Now;
                    int remainingDays = remainingTime.Days;
                    _TrialRemaining = Convert.ToInt32(remainingDays);
                    DisplayText = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV084").ToString(), remainingDays.ToString());
                    valid = true;
                }
            }
            IsValid = valid;
        }
        /// <summary>
        /// Dispatches on the selected repository's database type; any type without a case returns
        /// false and changes no state.
        /// </summary>
        public bool Validate()
        {
            bool isValid = false;
            Repository repository = TreeModelData.Instance.SelectedRepository;
            switch (repository.DBType)
            {
                case SupportedDBType.Firebird:
                    isValid = Validatefb();
                    break;
                case SupportedDBType.Oracle:
                    isValid = this.ValidateOrcl();
                    break;
                case SupportedDBType.SqlServer:
                    isValid = this.ValidateSQLServer();
                    break;
                case SupportedDBType.PostgreSql:
                    isValid = this.ValidatePostgressTrail();
                    break;
            }

            return isValid;
        }
        /// <summary>
        /// Writes 0 into the license flag for the current Id through UPDATE_TRIALSTATUS_DATA on an
        /// Oracle connection built from GetOrclConnectionString. Id must come from an earlier load
        /// or insert. Any exception is swallowed and returns false.
        /// </summary>
        public bool UpdateTrialStatusInitialOracle()
        {
            bool update = false;
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;

                string connectionString = GetOrclConnectionString();

                DatabaseCollection _databases = new DatabaseCollection();
                _databases.Add(repository.Display_name, connectionString, repository.DBType);
                Database _db = _databases[repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(_db, "UPDATE_TRIALSTATUS_DATA"))
                {
                    // Id is sent as it stands; if nothing was loaded it is still 0 or a value from
                    // an earlier repository.
                    command.SetParameter("V_ID", Id);
                    command.SetParameter("V_HASLICKEY", 0);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                    update = true;
                }
            }
            catch
            {
                update = false;
            }
            return update;
        }
        /// <summary>
        /// Writes 1 into the license flag for the current Id through the DBManager entry of the
        /// selected repository. Exceptions are swallowed and reported as false.
        /// </summary>
        public bool UpdateTrialStatus()
        {
            bool update = false;
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;
                DBManager.AddDatabase(repository);
                Database database = DBManager.Databases[repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "UPDATE_TRIALSTATUS_DATA"))
                {
                    command.SetParameter("V_ID", Id);
                    command.SetParameter("V_HASLICKEY", 1);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                    update = true;
                }
            }
            catch
            {
                update = false;
            }
            return update;
        }
        /// <summary>
        /// Writes 1 into the license flag for the current Id in the embedded Firebird file
        /// SELVIVIK.FDB beside the running program. The repository selection plays no part.
        /// Exceptions are swallowed and return false.
        /// </summary>
        public bool UpdateTrialStatusExecutableDirectory()
        {
            bool update = false;
            try
            {
                var path = Path.Combine(ConfigurationHelper.ExecutingDirectory, "SELVIVIK.FDB");
                string connectionString = GetFbConnectionString(path);
                DatabaseCollection _databases = new DatabaseCollection();
                // The connection is registered in a private collection under the key "sysdba",
                // which the next line must use for the lookup.
                _databases.Add("sysdba", connectionString, DatabaseType.Firebird);
                Database _db = _databases["sysdba"];
                using (DbCommand command = DB.CreateProcedure(_db, "UPDATE_TRIALSTATUS_DATA"))
                {
                    command.SetParameter("V_ID", Id);
                    command.SetParameter("V_HASLICKEY", 1);
                    command.ExecuteNonQuery();
                    DB.Close(command);
                    update = true;
                }
            }
            catch
            {
                update = false;
            }
            return update;
        }
        #endregion

        #region Constants
        /// <summary>
        /// These templates are read from configuration once, when the class is first used, and
        /// shared by every call to GetOrclConnectionString.
        /// </summary>
        static string connectionTemplate_SID = ConfigSharedData.Instance.ConfigSettings["OracleConnectionString_SID"].ToString();
        static string connectionTemplate_Service = ConfigSharedData.Instance.ConfigSettings["OracleConnectionString_Service"].ToString();
        static string connectionTemplate_OCI_SID = ConfigSharedData.Instance.ConfigSettings["Oracle_OCI_ConnectionString_SID"].ToString();
        static string connectionTemplate_OCI_Service = ConfigSharedData.Instance.ConfigSettings["Oracle_OCI_ConnectionString_Service"].ToString();
        #endregion
        /// <summary>
        /// Builds an embedded-server Firebird connection string for the given file path, with fixed
        /// credentials and the UTF8 character set.
        /// </summary>
        public static string GetFbConnectionString(string path)
        {

            var FbBuilder = new FirebirdSql.Data.FirebirdClient.FbConnectionStringBuilder("");
            FbBuilder.Database = path;
            FbBuilder.UserID = "sysdba";
            FbBuilder.Password = "masterkey";
            FbBuilder.Charset = "UTF8";
            FbBuilder.ServerType = FirebirdSql.Data.FirebirdClient.FbServerType.Embedded;

            return FbBuilder.ToString();
        }
        /// <summary>
        /// Builds the Oracle connection string for the selected repository. SID_IsSelected takes
        /// precedence over Service_IsSelected; inside each, the driver type picks the OCI,
        /// Autonomous or default template. With neither flag set, the default SID template is used.
        /// </summary>
        public static string GetOrclConnectionString()
        {
            Repository repository = TreeModelData.Instance.SelectedRepository;
            string connectionString = string.Empty;


            if (repository.SID_IsSelected)
            {
                if (repository.OracleDriverType == OracleDriverType.Oracle_Call_Interface)
                {

                    // Template arguments are user, password, host, SID and port in that order; the
                    // service templates below take the service name in the SID's place.
                    connectionString = String.Format(connectionTemplate_OCI_SID, repository.UserName, repository.Password, repository.Host, repository.SID, repository.Port);

                }
                else if (repository.OracleDriverType == OracleDriverType.Autonomous)
                {
                    // The Autonomous case reads the same configuration key whether SID or service
                    // is selected and supplies only user, password and the SID or service name.
                    string TNSName = ConfigSharedData.Instance.ConfigSettings["Oracle_Autonomous_ConnectionString_Service"].ToString();
                    connectionString = String.Format(TNSName, repository.UserName, repository.Password, repository.SID);

                }
                else
                {
                    connectionString = String.Format(connectionTemplate_SID, repository.UserName, repository.Password, repository.Host, repository.SID, repository.Port);
                }
            }
            else
            {
                if (repository.Service_IsSelected)
                {
                    if (repository.OracleDriverType == OracleDriverType.Oracle_Call_Interface)
                    {
                        connectionString = String.Format(connectionTemplate_OCI_Service, repository.UserName, repository.Password, repository.Host, repository.Service_Name, repository.Port);

                    }
                    else if (repository.OracleDriverType == OracleDriverType.Autonomous)
                    {
                        string TNSName = ConfigSharedData.Instance.ConfigSettings["Oracle_Autonomous_ConnectionString_Service"].ToString();
                        connectionString = String.Format(TNSName, repository.UserName, repository.Password, repository.Service_Name);

                    }
                    else
                    {
                        connectionString = String.Format(connectionTemplate_Service, repository.UserName, repository.Password, repository.Host, repository.Service_Name, repository.Port);
                    }
                }
                else
                {
                    // Neither SID nor service selected falls back to the default SID template.
                    connectionString = String.Format(connectionTemplate_SID, repository.UserName, repository.Password, repository.Host, repository.SID, repository.Port);
                }
            }

            return connectionString.ToString();
        }
        /// <summary>
        /// Builds a SQL Server connection string by concatenation. With Windows authentication,
        /// host "db1", port 1433 and database "main", it yields
        /// "Server=db1,1433;Database=main;Integrated Security=SSPI;". UID and PWD are appended only
        /// when a user name is set. Any other auth type always appends UID and PWD.
        /// </summary>
        public static string GetSqlConnectionString(Repository repository)
        {
            string connectionString = string.Empty;
            // sqlserverAuthType is an int, so it is compared against the enum value cast to int.
            if (repository.sqlserverAuthType == (int)SupportedSQLServerAuthType.WindowsAuthentication)
            {
                connectionString = "Server=" + repository.Host + "," + repository.Port + ";Database=" + repository.Database.ToString() + ";" + "Integrated Security=SSPI;";
                if (!string.IsNullOrEmpty(repository.UserName))
                    connectionString += "UID=" + repository.UserName + ";PWD=" + repository.Password + ";";
            }
            else
            {
                connectionString = "Server=" + repository.Host + "," + repository.Port + ";Database=" + repository.Database.ToString() + ";" + "UID=" + repository.UserName + ";PWD=" + repository.Password + ";";
            }
            return connectionString;
        }
    }
}
