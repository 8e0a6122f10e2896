/*
 * Handles license checking, report PDF output, DataTable preparation for XML, first-run copying of
 * seed files, tree loading and ODBC DSN collection for the view model. License checks read the
 * repository key data through RegManager, refresh trial state through TrialValidator, and parse
 * the bytes with LicenseFileParser. Each parsed field is passed through SecurityCryptography.Crypt
 * with the configured SecurityKey, and the results are read as plain values such as names and
 * dates. The parsed details are published to LicenseModelData.Instance. Tree loads run on
 * ApplicationDispatcher and end by clearing IsBusy and raising a TreeDataInitialized notification.
 * Shared state read or written here includes SelectedRepository, TestPlans, TestPlanCollection,
 * VersionInfo, IsBusy and ODBC_DSNS.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using ODBCMngr;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.Entities;
using System.Linq;
using Selvivik.Common;
using Configuration = Selvivik.Common.Configuration;

namespace Selvivik.Data
{
    public partial class TreeModelData : SelvivikViewModelBase
    {
        #region Public Methods

        /// <summary>
        /// Writes the bytes to a new GUID-named .pdf file under AppDirectory\Report, creating the
        /// folder if needed, and returns the full path. Any exception from the write is logged and
        /// the method returns an empty string instead. A null array is one such case, because
        /// data.Length then throws inside the try.
        /// </summary>
        public string CreatePdfFile(Byte[] data)
        {
            string folderPath = Path.Combine(Configuration.ConfigurationHelper.AppDirectory, "Report");
            string filePath = Path.Combine(folderPath, Guid.NewGuid().ToString() + ".pdf");

            if (!File.Exists(filePath))
            {
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                try
                {
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        fileStream.Write(data, 0, data.Length);
                        fileStream.Close();
                    }

                    return filePath;
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns a copy of the table in which every column is a string and every DBNull cell is
        /// an empty string. Null cells therefore reach the XML output as empty values rather than
        /// as absent ones. The source table is not modified.
        /// </summary>
        public DataTable GetNullFilledDataTableForXML(DataTable dtSource)
        {
            // Clone copies only the schema, so the new table has no rows yet. That is what allows
            // the column DataType changes below, which are refused once a table holds data.
            DataTable dtTreatedSource = dtSource.Clone();

            foreach (DataColumn column in dtTreatedSource.Columns)
            {
                column.DataType = typeof(string);
            }

            int colCount = dtTreatedSource.Columns.Count;

            foreach (DataRow row in dtSource.Rows)
            {
                DataRow dr = dtTreatedSource.NewRow();
                // The source row's values are copied into the string-typed columns of the new row.
                // DBNull values stay DBNull until the loop below replaces them.
                dr.ItemArray = row.ItemArray;

                // Example: a row holding (5, DBNull) leaves this loop as a row whose second cell
                // is an empty string.
                for (int i = 0; i < colCount; i++)
                {
                    if (dr[i] == System.DBNull.Value)
                    {
                        dr[i] = string.Empty;
                    }
                }

                dtTreatedSource.Rows.Add(dr);
            }

            return dtTreatedSource;
        }

        /// <summary>
        /// Parses both license blobs, one from the executable directory and one from the
        /// repository, and compares their field 4 dates. On equal dates the first branch wins, so
        /// the executable-directory data goes to RegManager.UpdateKeyFileData. If the repository
        /// date is later, the repository data goes to UpdateKeyFileDataExecutableDirectory. Any
        /// exception is logged, and the method always returns a fresh read of the repository data
        /// rather than either input array.
        /// </summary>
        private byte[] CompareExecDirectoryAndRepositoryLicense(byte[] fileDataExecDirectory, byte[] fileData)
        {
            try
            {
                URegData urData = new URegData();
                urData.URDATA = fileDataExecDirectory;

                URegData urDataRepository = new URegData();
                urDataRepository.URDATA = fileData;

                LicenseFileParser licenseFileParserforExecDirectory = new LicenseFileParser(fileDataExecDirectory);
                licenseFileParserforExecDirectory.PositionOffSet = 100;
                List<string> reselt = licenseFileParserforExecDirectory.Process();
                // Each parser is disposed as soon as Process has returned its field list.
                licenseFileParserforExecDirectory.Dispose();
                List<string> licResultExecDir = new List<string>();
                foreach (string item in reselt)
                {
                    // Every field is run through Crypt with the shared SecurityKey setting. Index
                    // 4 of the result is then read as a date below.
                    licResultExecDir.Add(SecurityCryptography.Crypt(item, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false));
                }

                LicenseFileParser licenseFileParserforRepositoryDir = new LicenseFileParser(fileData);
                licenseFileParserforRepositoryDir.PositionOffSet = 100;
                List<string> resultRepoDir = licenseFileParserforRepositoryDir.Process();
                licenseFileParserforRepositoryDir.Dispose();
                List<string> licResultRepoDir = new List<string>();
                foreach (string item in resultRepoDir)
                {
                    licResultRepoDir.Add(SecurityCryptography.Crypt(item, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false));
                }

                TimeSpan adjustDate = new TimeSpan(23, 59, 59);
                // Both sides get the same 23:59:59 added, so the comparison orders the two field 4
                // dates directly. An exception from fewer than five fields or from an unparsable
                // date is caught below.
                if (ParseRequestDate(Convert.ToString(licResultExecDir[4])).Add(adjustDate) >= ParseRequestDate(Convert.ToString(licResultRepoDir[4])).Add(adjustDate))
                {
                    RegManager.UpdateKeyFileData(SelectedRepository, urData);
                }
                else if (ParseRequestDate(Convert.ToString(licResultRepoDir[4])).Add(adjustDate) >= ParseRequestDate(Convert.ToString(licResultExecDir[4])).Add(adjustDate))
                {
                    RegManager.UpdateKeyFileDataExecutableDirectory(SelectedRepository, urDataRepository);
                }

              
            }
            catch(Exception ex)    
            {
                Logger4Net.WriteException(ex);
            }
           
            fileData = RegManager.GetRegFileData(SelectedRepository);
            return fileData;
        }

        /// <summary>
        /// Returns true when the repository license is usable and false otherwise. If no repository
        /// data can be read, the result is RegManager.CheckRegData alone and no parsing happens.
        /// When data exists, the result is true only if the field 4 date plus 23:59:59 is at or
        /// after now. Any failure in parsing or mapping yields false and leaves LicenseModelData
        /// untouched.
        /// </summary>
        public bool CheckLicenseDataAndValidate()
        {            
            bool blnRes = false;
            try
            {
                Logger4Net.Write(LogLevel.Verbose, "Loading Executable directory licence data");
                // Culture settings are applied here, before any license date strings are parsed
                // further down.
                Configuration.ConfigurationHelper.SetCultureSettings();

                Logger4Net.Write(LogLevel.Verbose, "Loading Repository licence data");
                byte[] data = null;
                try
                {
                    data = RegManager.GetRegFileData(SelectedRepository);
                    if (data != null)
                    {
                        // The trial status is refreshed only when repository data was actually
                        // returned.
                        TrialValidator.Instance.UpdateTrialStatus();
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    // A read failure is treated the same as no data, so control falls to the
                    // CheckRegData path.
                    data = null;
                }

                if (data == null)
                {
                    bool blnResult = RegManager.CheckRegData(SelectedRepository);
                    if (blnResult)
                    {
                        blnRes = true;
                    }
                    else
                    {
                        // If CheckRegData is false, the method exits at once with false. If it is
                        // true, blnRes is set to true and the block below is skipped because data
                        // is still null.
                        return blnRes;
                    }
                }

                if (data != null)
                {
                    Logger4Net.Write(LogLevel.Verbose, "Compared licence data available both in executable directory and repository");
                    try
                    {
                        Logger4Net.Write(LogLevel.Verbose, "Checking trial and  licence data available");
                        // The message returned from this call is not used here. The call is made
                        // only for its effects on TrialValidator, VersionInfo and the
                        // re-initialize event.
                        CheckTrialDataAndLicenseAvalability();
                        LicenseFileParser licenseFileParser = new LicenseFileParser(data);

                        licenseFileParser.PositionOffSet = 100;
                        List<string> licResult = licenseFileParser.Process();
                        licenseFileParser.Dispose();
                        List<string> licKeyValues = new List<string>();
                        // The parsed fields are expected in this order: company, email, license
                        // type, start date, end date and user count. An optional software list and
                        // an optional rep-user count may follow.
                        foreach (string item in licResult)
                        {
                            licKeyValues.Add(SecurityCryptography.Crypt(item, ConfigSharedData.Instance.ConfigSettings["SecurityKey"], false));
                        }

                        Logger4Net.Write(LogLevel.Verbose, "Validating trial and  licence data available");

                        TimeSpan adjustDate = new TimeSpan(23, 59, 59);

                        bool trailPeriod = false;
                        bool isLicensed = false;

                        // trailPeriod is true while now is still before the field 3 start date.
                        trailPeriod = (DateTime.Now < ParseRequestDate(Convert.ToString(licKeyValues[3]))) ? true : false;
                        // Adding 23:59:59 to the end date keeps a license valid through the last
                        // second of that day, assuming the parsed date falls at midnight.
                        isLicensed = (ParseRequestDate(Convert.ToString(licKeyValues[4])).Add(adjustDate) >= DateTime.Now) ? true : false;

                        // blnRes only becomes true through isLicensed. A trial period on its own
                        // never returns true.
                        if (trailPeriod && !isLicensed)
                        {
                            blnRes = false;
                        }

                        if (isLicensed)
                        {
                            blnRes = true;
                        }

                        Logger4Net.Write(LogLevel.Verbose, "Loading licence data available into application");
                        LicenceDetails licDetails = new LicenceDetails();
                        licDetails.CompanyName = Convert.ToString(licKeyValues[0]);
                        licDetails.ContactEmail = Convert.ToString(licKeyValues[1]);
                        licDetails.LicenseType = Convert.ToString(licKeyValues[2]);
                        licDetails.LicenseStartDate = Convert.ToString(licKeyValues[3]);
                        licDetails.LicenseEndDate = Convert.ToString(licKeyValues[4]);
                        licDetails.NoOfUsers = Convert.ToString(licKeyValues[5]);
                        // Field 6 is a comma-separated software list. RemoveEmptyEntries drops
                        // empty pieces, so "A,,B" gives ["A","B"].
                        if (licKeyValues.Count > 6)
                        {
                            licDetails.Soft_type = Convert.ToString(licKeyValues[6]);
                            string software_types = licDetails.Soft_type;
                            string[] softwares = software_types.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);

                            // All selections are cleared first, so only the types named in the key
                            // end up selected.
                            foreach (var item in licDetails.BISoftwareTypes)
                                item.IsSelected = false;

                            if (softwares != null && softwares.Length > 0)
                            {
                                foreach (string software in softwares)
                                {
                                    // Matching trims and upper-cases both sides and compares
                                    // against either the description or the type code. Example: "
                                    // cognos" selects an entry whose description is "Cognos".
                                    // Names that match nothing are skipped.
                                    var bi = licDetails.BISoftwareTypes.Where(r => (r.softwareType_description.ToString().ToUpper().Trim() == software.ToUpper().Trim()) || (r.softwareType.ToString().ToUpper().Trim() == software.ToUpper().Trim())).FirstOrDefault();
                                    if (bi != null)
                                        bi.IsSelected = true;
                                }
                            }
                            else
                            {
                                //for supporting old keys 
                                var bi = licDetails.BISoftwareTypes.Where(r => (r.softwareType_description.ToString().ToUpper().Trim() == BISoftware.COGNOS.ToString().ToUpper().Trim()) || (r.softwareType.ToString().ToUpper().Trim() == BISoftware.COGNOS.ToString().ToUpper().Trim())).FirstOrDefault();
                                if (bi != null)
                                    bi.IsSelected = true;
                            }
                        }
                        else
                        {
                            // Keys with six fields or fewer are treated as a COGNOS license, and
                            // COGNOS is selected.
                            licDetails.Soft_type = BISoftware.COGNOS.ToString();
                            var bi = licDetails.BISoftwareTypes.Where(r => (r.softwareType_description.ToString().ToUpper().Trim() == BISoftware.COGNOS.ToString().ToUpper().Trim()) || (r.softwareType.ToString().ToUpper().Trim() == BISoftware.COGNOS.ToString().ToUpper().Trim())).FirstOrDefault();
                            if (bi != null)
                                bi.IsSelected = true;
                        }

                        if (licKeyValues.Count > 7)
                        {
                            // The rep-user count is set only when an eighth field exists.
                            // Otherwise it keeps whatever LicenceDetails starts with.
                            licDetails.NoOfRepUsers = licKeyValues[7];
                        }
                        // The details are published only after every field has mapped without an
                        // exception.
                        LicenseModelData.Instance.LICENSEDATA = licDetails;

                        Logger4Net.Write(LogLevel.Verbose, "Loaded licence data available into application");
                    }
                    catch (Exception)
                    {
                        blnRes = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.Write(LogLevel.Error, "Exception while Loading licence data available into application");
                Logger4Net.WriteException(ex);
                blnRes = false;
            }
            return blnRes;
        }

        /// <summary>
        /// Returns the message from TrialValidator.LoadLicenceDetails, or the exception text if
        /// loading throws. When a license key is present, the display text is cleared and copied
        /// into VersionInfo. An initialize event then carries that value so listening controls
        /// re-initialize.
        /// </summary>
        public string CheckTrialDataAndLicenseAvalability()
        {
            string strMessage = string.Empty;
            try
            {
                strMessage = TrialValidator.Instance.LoadLicenceDetails(SelectedRepository);

                if (TrialValidator.Instance.HasLicKey)
                {
                    TrialValidator.Instance.DisplayText = "";

                    VersionInfo = TrialValidator.Instance.DisplayText;
                    //Re-Initialize controls
                    EventsHandler.RaiseOnInitalize(this, new CommonEventArgs() { IsInitialize = true, Data = VersionInfo });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                strMessage = ex.ToString();
            }

            return strMessage;
        }

        /// <summary>
        /// Registers the repository with DBManager and reads the connection string stored under its
        /// Display_name. Any failure, including a missing entry, returns an empty string.
        /// </summary>
        public string GetRepositoryConnectionString(Repository repository)
        {
            string strRes = string.Empty;
            try
            {
                DBManager.AddDatabase(repository);
                Database Database = DBManager.Databases[repository.Display_name];
                strRes = Database.ConnectionStringBuilder.ConnectionString;
            }
            catch
            {
                strRes = string.Empty;
            }
            return strRes;
        }

        #endregion        

        #region Private Methods

        /// <summary>
        /// Seeds AppDirectory with the Firebird database, the SQLite database and Repository.xml,
        /// copied from the executing directory. Each copy happens only when the destination file is
        /// missing, so existing copies are never overwritten. The two database copies are skipped
        /// if their source is absent. The Repository.xml copy has no such check, so a missing
        /// source throws out of this method.
        /// </summary>
        void MoveFilesToAppData()
        {
            string storagePath = Path.Combine(Configuration.ConfigurationHelper.AppDirectory, "Database");
            if (!Directory.Exists(storagePath))
            {
                Directory.CreateDirectory(storagePath);
            };

            string destFilePath = Path.Combine(storagePath, "SELVIVIK.FDB");
            if (!File.Exists(destFilePath))
            {
                string srcFilePath = Path.Combine(Configuration.ConfigurationHelper.ExecutingDirectory, "SELVIVIK.FDB");
                if (File.Exists(srcFilePath))
                {
                    File.Copy(srcFilePath, destFilePath);
                }
            }

            string storagePathSqlLite = Path.Combine(Configuration.ConfigurationHelper.AppDirectory, "Database");
            if (!Directory.Exists(storagePathSqlLite))
            {
                Directory.CreateDirectory(storagePathSqlLite);
            }

            string destFilePathSqlLite = Path.Combine(storagePathSqlLite, "SELVIVIKSQLLite.db");
            if (!File.Exists(destFilePathSqlLite))
            {
                string srcFilePath = Path.Combine(Configuration.ConfigurationHelper.ExecutingDirectory, "SELVIVIKSQLLite.db");
                if (File.Exists(srcFilePath))
                {
                    File.Copy(srcFilePath, destFilePathSqlLite);
                }
            }

            string storagePathRepo = Path.Combine(Configuration.ConfigurationHelper.AppDirectory, "Repository");
            if (!Directory.Exists(storagePathRepo))
            {
                Directory.CreateDirectory(storagePathRepo);
            }

            string destFilePathRepo = Path.Combine(storagePathRepo, "Repository.xml");
            if (!File.Exists(destFilePathRepo))
            {
                File.Copy(Path.Combine(Configuration.ConfigurationHelper.ExecutingDirectory, "Repository", "Repository.xml"), destFilePathRepo);
            }
        }

        /// <summary>
        /// Loads only the connection tree, inside one dispatched action. IsBusy is cleared and
        /// TreeDataInitialized is raised after the load, so listeners see the finished tree. A null
        /// repository only skips the log line here.
        /// </summary>
        public void LoadBIConnectionsTreeData(Repository repository)
        {
            if (repository != null)
            {
                Logger4Net.Write(LogLevel.Verbose, "Selected repository - " + repository.Name);
            }

            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                LoadConnectionTree(repository);
                IsBusy = false;

                EventsHandler.RaiseOnInitalize(this, new CommonEventArgs() { TypeId = EventArgType.Notification, Name = "TreeDataInitialized", IsInitialize = true });
            });
        }

        public void LoadTreeData(Repository repository)
        {
            if (repository != null)
            {
                Logger4Net.Write(LogLevel.Verbose, "Selected repository - " + repository.Name);
            }

            // The three trees load in order inside one dispatched action, and the notification
            // follows all of them. Because LoadTestPlansTree reads repository.Name, the repository
            // must not be null on this path.
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                LoadConnectionTree(repository);
                LoadTestPlansTree(repository);
                LoadDBConnectionTree(repository);
                IsBusy = false;

                EventsHandler.RaiseOnInitalize(this, new CommonEventArgs() { TypeId = EventArgType.Notification, Name = "TreeDataInitialized", IsInitialize = true });
            });
        }

        /// <summary>
        /// Sorts each test plan's children newest first by CreatedDate. It then keeps only the
        /// plans whose Tag, cast to Repository, has the same Name as the given repository.
        /// </summary>
        private void LoadTestPlansTree(Repository repository)
        {
            IEnumerable<TestPlan> children = new TestPlan_Collection();
            foreach (TestPlan _testPlan in TestPlans)
            {
                if (_testPlan.Children != null)
                {
                    children = _testPlan.Children
                                        .OrderByDescending(r => r.CreatedDate)
                                        .AsEnumerable();
                }

                // Children is replaced with a new collection rather than re-sorted in place.
                _testPlan.Children = new TestPlan_Collection(children);
            }

            TestPlanCollection = new TestPlan_Collection(TestPlans.Where(t => ((Repository)t.Tag).Name == repository.Name).ToList());
            // A change notification is raised for RecentTestPlansCollection after
            // TestPlanCollection has been replaced.
            OnPropertyChanged(() => RecentTestPlansCollection);

            // The logged count is the total number of children across the kept plans. Example:
            // plans with 3 and 2 children log 5.
            Logger4Net.Write(LogLevel.Verbose, string.Format("Available TestPlans({0}) for repository - {1}", TestPlanCollection.Select(t => t.Children.Count).Sum(), repository.Name));
        }

        /// <summary>
        /// Collects ODBC data sources in this order: system, user, 64-bit system and 64-bit user.
        /// Each source has its own empty catch, so a failure skips only that source and the rest
        /// still load.
        /// </summary>
        public void LoadODBCDSN()
        {
            List<ODBCDSN> odbcDsns = new List<ODBCDSN>();
            try
            {
                // The driver loops call GetODBCDriver for each driver name, but their results are
                // not stored in the DSN list.
                ODBCDriver[] odbcDrivers = ODBCManager.GetODBCDrivers();

                foreach (var odbcDriver in odbcDrivers)
                {
                    ODBCManager.GetODBCDriver(odbcDriver.GetODBCDriverName());
                }
            }
            catch
            { }

            try
            {
                ODBCDSN[] systemDSNArray = ODBCManager.GetSystemDSNList();
                foreach (var systemDSN in systemDSNArray)
                {
                    odbcDsns.Add(systemDSN);
                }
            }
            catch
            { }

            try
            {
                ODBCDSN[] userDSNArray = ODBCManager.GetUserDSNList();
                foreach (var userDSN in userDSNArray)
                {
                    odbcDsns.Add(userDSN);
                }
            }
            catch
            { }


            try
            {
                ODBCDriver[] odbcDrivers = ODBCManager.GetODBCDrivers_64();

                foreach (var odbcDriver in odbcDrivers)
                {
                    ODBCManager.GetODBCDriver_64(odbcDriver.GetODBCDriverName());
                }
            }
            catch
            { }

            try
            {
                ODBCDSN[] systemDSNArray = ODBCManager.GetSystemDSNList_64();
                foreach (var systemDSN in systemDSNArray)
                {
                    odbcDsns.Add(systemDSN);
                }
            }
            catch
            { }

            try
            {
                ODBCDSN[] userDSNArray = ODBCManager.GetUserDSNList_64();
                foreach (var userDSN in userDSNArray)
                {
                    odbcDsns.Add(userDSN);
                }
            }
            catch
            { }

            // ODBC_DSNS is assigned once, after all sources are read. Entries are not
            // deduplicated, so a DSN returned by more than one list appears more than once.
            ODBC_DSNS = new List<ODBCDSN>(odbcDsns.AsEnumerable());
        }
        #endregion


    }
}
