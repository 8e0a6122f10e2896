/*
 * Moves licence key-file blobs, trial registration details and a trial status flag between two
 * kinds of database: a repository the caller passes in (or, in one case, the one selected in
 * TreeModelData) and a local Firebird repository named ExecutableDir, built inline with fixed
 * connection settings. Each database step follows the same path: register the repository with
 * DBManager.AddDatabase, look it up in DBManager.Databases by Display_name, run one stored
 * procedure through DB, and turn any exception into a false or null result. The single-argument
 * Insert overloads copy a record from one side to the other with a read followed by a write, and
 * skip the write when the read produces nothing. CurrentDateTime and GetNistTime supply the
 * current time from a network time server, falling back to the local clock.
 */
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
namespace Selvivik.Data
{
    public static class RegManager
    {
        /// <summary>
        /// Holds the last time read through CurrentDateTime or written through its setter; each get
        /// overwrites it with a fresh GetNistTime result before returning, so a value stored by the
        /// setter is never returned by the getter.
        /// </summary>
        private static DateTime _CurrentDateTime;
        public static DateTime CurrentDateTime
        {
            get
            {
                // Every read opens a network connection through GetNistTime, so each access costs
                // a round trip to the time server, or yields the local clock when the server
                // cannot be reached.
                _CurrentDateTime = GetNistTime();
                return _CurrentDateTime;
            }
            set
            {
                _CurrentDateTime = value;
            }
        }
        /// <summary>
        /// Writes the given key-file blob into the caller's repository through INSERT_REGFILE_DATA;
        /// returns true only when the procedure ran without an exception, and otherwise logs the
        /// exception and returns false.
        /// </summary>
        public static bool InsertKeyFileData(Repository repository,URegData model)
        {
            bool result = false;
            try
            {
                // Registration comes first because the next line looks the repository up in
                // DBManager.Databases by its Display_name.
                DBManager.AddDatabase(repository);
                Database db = DBManager.Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_REGFILE_DATA"))
                {
                    cmd.SetParameter("V_DATA", model.URDATA);
                    cmd.SetParameter("V_ID", 0);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                    // result becomes true only after ExecuteNonQuery and Close return, so an
                    // exception at any earlier step leaves it false.
                    result = true;
                }
            }
            catch (Exception ex)
            {
                result = false;
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Unable to insert licence data into selected Repository");
            }
            return result;
        }
        /// <summary>
        /// Copies the key-file blob from the local ExecutableDir repository into the caller's
        /// repository: GET_REGFILE_DATA reads it locally, then INSERT_REGFILE_DATA writes it to the
        /// target. Returns false when the local read fails or finds no row, or when the write
        /// fails; both kinds of failure are logged.
        /// </summary>
        public static bool InsertKeyFileData(Repository repository)
        {
            bool result = false;
            URegData model = null;
            try
            {
                // The local repository is rebuilt with the same fixed host, port, database type
                // and credentials in every ExecutableDir method of this class, so a change to
                // these settings has to be repeated in each copy.
                Repository TrialRepository = new Repository();
                TrialRepository.Name = "ExecutableDir";
                TrialRepository.UserName = "sysdba";
                TrialRepository.DBType = SupportedDBType.Firebird;
                TrialRepository.Host = "localhost";
                TrialRepository.Port = 3091;
                TrialRepository.Password = "masterkey";

                // The extra true argument is passed only when registering this local repository,
                // never for a caller-supplied one.
                DBManager.AddDatabase(TrialRepository, true);
                Database db = DBManager.Databases[TrialRepository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_REGFILE_DATA"))
                {
                    // Only the first column of the first row is used, cast straight to byte[]; a
                    // DBNull value there throws InvalidCastException, which the catch below logs
                    // while model stays null.
                    DataSet dsScripts = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dtScripts = dsScripts.Tables[0];
                    if (dtScripts != null && dtScripts.Rows.Count > 0)
                    {
                        model = new URegData();
                        model.URDATA = (byte[])dtScripts.Rows[0][0];
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Unable to insert licence data into executable Repository");
            }
            // The write runs only when the read built a model, so an empty local table gives false
            // without touching the target repository.
            if (model != null)
            {
                try
                {
                    DBManager.AddDatabase(repository);
                    Database db = DBManager.Databases[repository.Display_name];
                    using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_REGFILE_DATA"))
                    {
                        cmd.SetParameter("V_DATA", model.URDATA);
                        cmd.SetParameter("V_ID", 0);
                        cmd.ExecuteNonQuery();
                        DB.Close(cmd);
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    Logger4Net.Write(LogLevel.Error, "Unable to insert licence data into selected Repository");
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Writes the given blob into the local ExecutableDir repository through
        /// INSERT_REGFILE_DATA; the target is always the fixed local repository, and the result is
        /// true only if the procedure completed.
        /// </summary>
        public static bool InsertKeyFileDataExecutableDirectory(Repository repository, URegData model)
        {
            bool result = false;
            try
            {
                Repository TrialRepository = new Repository();
                TrialRepository.Name = "ExecutableDir";
                TrialRepository.UserName = "sysdba";
                TrialRepository.DBType = SupportedDBType.Firebird;
                TrialRepository.Host = "localhost";
                TrialRepository.Port = 3091;
                TrialRepository.Password = "masterkey";

                DBManager.AddDatabase(TrialRepository, true);
                Database db = DBManager.Databases[TrialRepository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_REGFILE_DATA"))
                {
                    cmd.SetParameter("V_DATA", model.URDATA);
                    cmd.SetParameter("V_ID", 0);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                result = false;
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Unable to insert licence data into executable Repository");
            }
            return result;
        }
        /// <summary>
        /// Reverse of the single-argument InsertKeyFileData: reads the key-file blob from the
        /// repository currently selected in TreeModelData.Instance and writes it into the local
        /// ExecutableDir repository. A read failure or an empty result leaves model null, so the
        /// write is skipped and false is returned.
        /// </summary>
        public static bool InsertKeyFileDataExecutableDirectory(Repository repository)
        {
            bool result = false;
            URegData model = null;
            try
            {
                // The source is whatever repository is selected at call time; with no selection,
                // using repo throws inside this try, and the method returns false after logging.
                Repository repo = TreeModelData.Instance.SelectedRepository;

                DBManager.AddDatabase(repo);
                Database db = DBManager.Databases[repo.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_REGFILE_DATA"))
                {
                    DataSet dsScripts = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dtScripts = dsScripts.Tables[0];
                    if (dtScripts != null && dtScripts.Rows.Count > 0)
                    {
                        model = new URegData();
                        model.URDATA = (byte[])dtScripts.Rows[0][0];
                    }
                    // Closes the command's connection before the command itself; no other read in
                    // this class closes the connection this way.
                    DB.Close(cmd.Connection);
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Unable to insert licence data into selected Repository");
            }
            if (model != null)
            {
                try
                {
                    Repository TrialRepository = new Repository();
                    TrialRepository.Name = "ExecutableDir";
                    TrialRepository.UserName = "sysdba";
                    TrialRepository.DBType = SupportedDBType.Firebird;
                    TrialRepository.Host = "localhost";
                    TrialRepository.Port = 3091;
                    TrialRepository.Password = "masterkey";

                    DBManager.AddDatabase(TrialRepository, true);
                    Database db = DBManager.Databases[TrialRepository.Display_name];
                    using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_REGFILE_DATA"))
                    {
                        // The blob read from the selected repository is written unchanged; V_ID is
                        // sent as 0, as in every insert in this class.
                        cmd.SetParameter("V_DATA", model.URDATA);
                        cmd.SetParameter("V_ID", 0);
                        cmd.ExecuteNonQuery();
                        DB.Close(cmd);
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    result = false;
                    Logger4Net.WriteException(ex);
                    Logger4Net.Write(LogLevel.Error, "Unable to insert licence data into executable Repository");
                }
            }

            return result;
        }
        /// <summary>
        /// Overwrites the key-file blob in the caller's repository through UPDATE_REGFILE_DATA,
        /// which receives only V_DATA. Exceptions are caught without logging, so a false result
        /// leaves no recorded cause.
        /// </summary>
        public static bool UpdateKeyFileData(Repository repository, URegData model)
        {
            bool result = false;
            try
            {
                DBManager.AddDatabase(repository);
                Database db = DBManager.Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "UPDATE_REGFILE_DATA"))
                {
                    cmd.SetParameter("V_DATA", model.URDATA);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Local ExecutableDir counterpart of UpdateKeyFileData: same procedure and parameter, same
        /// unlogged false on any exception.
        /// </summary>
        public static bool UpdateKeyFileDataExecutableDirectory(Repository repository, URegData model)
        {
            bool result = false;
            try
            {
                Repository TrialRepository = new Repository();
                TrialRepository.Name = "ExecutableDir";
                TrialRepository.UserName = "sysdba";
                TrialRepository.DBType = SupportedDBType.Firebird;
                TrialRepository.Host = "localhost";
                TrialRepository.Port = 3091;
                TrialRepository.Password = "masterkey";
                DBManager.AddDatabase(TrialRepository, true);
                Database db = DBManager.Databases[TrialRepository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "UPDATE_REGFILE_DATA"))
                {
                    cmd.SetParameter("V_DATA", model.URDATA);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Sends the fixed value 0 as V_STAT to UPDATE_TRIALSTATUS_DATA in the caller's repository;
        /// since the value is hard-coded, this method can only ever set that one status. Failures
        /// return false without logging.
        /// </summary>
        public static bool UpdateTrialStatus(Repository repository)
        {
            bool result = false;
            try
            {
                DBManager.AddDatabase(repository);
                Database db = DBManager.Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "UPDATE_TRIALSTATUS_DATA"))
                {
                    cmd.SetParameter("V_STAT", 0);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Same status update as UpdateTrialStatus, applied to the local ExecutableDir repository
        /// instead.
        /// </summary>
        public static bool UpdateTrialStatusExecutableDirecoty(Repository repository)
        {
            bool result = false;
            try
            {
                Repository TrialRepository = new Repository();
                TrialRepository.Name = "ExecutableDir";
                TrialRepository.UserName = "sysdba";
                TrialRepository.DBType = SupportedDBType.Firebird;
                TrialRepository.Host = "localhost";
                TrialRepository.Port = 3091;
                TrialRepository.Password = "masterkey";

                DBManager.AddDatabase(TrialRepository, true);
                Database db = DBManager.Databases[TrialRepository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "UPDATE_TRIALSTATUS_DATA"))
                {
                    cmd.SetParameter("V_STAT", 0);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Inserts the five text fields of model (first name, last name, company, email, contact
        /// number) into the caller's repository via INSERT_REGR_DATA. A null model throws on the
        /// first property read inside the try, which is logged and yields false.
        /// </summary>
        public static bool InsertRegData(Repository repository, URegData model)
        {
            bool result = false;
            try
            {
                DBManager.AddDatabase(repository);
                Database db = DBManager.Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_REGR_DATA"))
                {
                    cmd.SetParameter("V_UTD_FNAME", model.FIRSTNAME);
                    cmd.SetParameter("V_UTD_LNAME", model.LASTNAME);
                    cmd.SetParameter("V_UTD_CNAME", model.COMPANYNAME);
                    cmd.SetParameter("V_UTD_EMAIL", model.EMAIL);
                    cmd.SetParameter("V_UTD_CNUM", model.CONTACTNUMBER);
                    cmd.SetParameter("V_UTD_ID", 0);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Unable to insert registration data into selected Repository");
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Reads the registration row from GET_REGTRAIL_DATA in the caller's repository and maps
        /// the first row into a new URegData; returns null when the table has no rows or on any
        /// error, and errors are not logged.
        /// </summary>
        public static URegData GetRegistrationData(Repository repository)
        {
            URegData model = null;
            try
            {
                DBManager.AddDatabase(repository);
                Database db = DBManager.Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_REGTRAIL_DATA"))
                {
                    DataSet dsScripts = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dtScripts = dsScripts.Tables[0];
                    if (dtScripts != null && dtScripts.Rows.Count > 0)
                    {
                        model = new URegData();
                        // Calling ToString on a DBNull column yields an empty string, so a missing
                        // text field arrives as "" rather than null.
                        model.FIRSTNAME = dtScripts.Rows[0]["UTD_FNAME"].ToString();
                        model.LASTNAME = dtScripts.Rows[0]["UTD_LNAME"].ToString();
                        model.COMPANYNAME = dtScripts.Rows[0]["UTD_CNAME"].ToString();
                        model.EMAIL = dtScripts.Rows[0]["UTD_EMAIL"].ToString();
                        model.CONTACTNUMBER = dtScripts.Rows[0]["UTD_CONTACTNUM"].ToString();
                        // Dates arrive as strings and go through
                        // TreeModelData.Instance.ParseRequestDate; an exception from that call
                        // makes the whole method return null.
                        model.CREATEDDATE = TreeModelData.Instance.ParseRequestDate(dtScripts.Rows[0]["CREATED_DATE"].ToString());
                        model.UPDATEDATE = TreeModelData.Instance.ParseRequestDate(dtScripts.Rows[0]["UPDATED_DATE"].ToString());

                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                model = null;
            }
            return model;
        }
        /// <summary>
        /// Copies the registration record from the local ExecutableDir repository into the caller's
        /// repository: GET_REGTRAIL_DATA on the local side, then INSERT_REGR_DATA on the target
        /// with the five text fields. The two dates that are read are not sent, because the insert
        /// takes no date parameters.
        /// </summary>
        public static bool InsertRegData(Repository repository)
        {
            URegData model = null;
            bool result = false;
            try
            {
                Repository TrialRepository = new Repository();
                TrialRepository.Name = "ExecutableDir";
                TrialRepository.UserName = "sysdba";
                TrialRepository.DBType = SupportedDBType.Firebird;
                TrialRepository.Host = "localhost";
                TrialRepository.Port = 3091;
                TrialRepository.Password = "masterkey";

                DBManager.AddDatabase(TrialRepository, true);
                Database db = DBManager.Databases[TrialRepository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_REGTRAIL_DATA"))
                {
                    DataSet dsScripts = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dtScripts = dsScripts.Tables[0];
                    // The gate here is the first column of the first row converted to an integer,
                    // not the row count used in GetRegistrationData: a value of 0 or below skips
                    // the copy, and a table with no rows throws on Rows[0], which the catch logs
                    // before the method returns false.
                    if (dtScripts != null && Convert.ToInt32(dtScripts.Rows[0][0]) > 0)
                    {
                        model = new URegData();
                        model.FIRSTNAME = dtScripts.Rows[0]["UTD_FNAME"].ToString();
                        model.LASTNAME = dtScripts.Rows[0]["UTD_LNAME"].ToString();
                        model.COMPANYNAME = dtScripts.Rows[0]["UTD_CNAME"].ToString();
                        model.EMAIL = dtScripts.Rows[0]["UTD_EMAIL"].ToString();
                        model.CONTACTNUMBER = dtScripts.Rows[0]["UTD_CONTACTNUM"].ToString();
                        model.CREATEDDATE = TreeModelData.Instance.ParseRequestDate(dtScripts.Rows[0]["CREATED_DATE"].ToString());
                        model.UPDATEDATE = TreeModelData.Instance.ParseRequestDate(dtScripts.Rows[0]["UPDATED_DATE"].ToString());
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Unable to insert registration trial data into Executable Repository");
                model = null;
            }
            // The target insert runs only when the local read produced a model, so an empty or
            // failed read returns false with nothing written.
            if (model != null)
            {
                try
                {
                    DBManager.AddDatabase(repository);
                    Database db = DBManager.Databases[repository.Display_name];
                    using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_REGR_DATA"))
                    {
                        cmd.SetParameter("V_UTD_FNAME", model.FIRSTNAME);
                        cmd.SetParameter("V_UTD_LNAME", model.LASTNAME);
                        cmd.SetParameter("V_UTD_CNAME", model.COMPANYNAME);
                        cmd.SetParameter("V_UTD_EMAIL", model.EMAIL);
                        cmd.SetParameter("V_UTD_CNUM", model.CONTACTNUMBER);
                        cmd.SetParameter("V_UTD_ID", 0);
                        cmd.ExecuteNonQuery();
                        DB.Close(cmd);
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    Logger4Net.Write(LogLevel.Error, "Unable to insert registration trial data into selected Repository");
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Inserts the five registration text fields of model into the local ExecutableDir
        /// repository via INSERT_REGR_DATA; returns true only when the procedure completed,
        /// otherwise logs and returns false.
        /// </summary>
        public static bool InsertRegDataExecutableDirectory(Repository repository, URegData model)
        {
            bool result = false;
            try
            {
                Repository TrialRepository = new Repository();
                TrialRepository.Name = "ExecutableDir";
                TrialRepository.UserName = "sysdba";
                TrialRepository.DBType = SupportedDBType.Firebird;
                TrialRepository.Host = "localhost";
                TrialRepository.Port = 3091;
                TrialRepository.Password = "masterkey";
                DBManager.AddDatabase(TrialRepository, true);
                Database db = DBManager.Databases[TrialRepository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "INSERT_REGR_DATA"))
                {
                    cmd.SetParameter("V_UTD_FNAME", model.FIRSTNAME);
                    cmd.SetParameter("V_UTD_LNAME", model.LASTNAME);
                    cmd.SetParameter("V_UTD_CNAME", model.COMPANYNAME);
                    cmd.SetParameter("V_UTD_EMAIL", model.EMAIL);
                    cmd.SetParameter("V_UTD_CNUM", model.CONTACTNUMBER);
                    cmd.SetParameter("V_UTD_ID", 0);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Unable to insert registration trial data into Executable directory Repository");
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Reverse of the single-argument InsertRegData: reads the registration row from the
        /// caller's repository and writes its five text fields into the local ExecutableDir
        /// repository. The same integer gate on the first column decides whether anything is
        /// copied.
        /// </summary>
        public static bool InsertRegDataExecutableDirectory(Repository repository)
        {
            URegData model = null;
            bool result = false;
            try
            {
                DBManager.AddDatabase(repository);
                Database db = DBManager.Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_REGTRAIL_DATA"))
                {
                    DataSet dsScripts = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dtScripts = dsScripts.Tables[0];
                    if (dtScripts != null && Convert.ToInt32(dtScripts.Rows[0][0]) > 0)
                    {
                        model = new URegData();
                        model.FIRSTNAME = dtScripts.Rows[0]["UTD_FNAME"].ToString();
                        model.LASTNAME = dtScripts.Rows[0]["UTD_LNAME"].ToString();
                        model.COMPANYNAME = dtScripts.Rows[0]["UTD_CNAME"].ToString();
                        model.EMAIL = dtScripts.Rows[0]["UTD_EMAIL"].ToString();
                        model.CONTACTNUMBER = dtScripts.Rows[0]["UTD_CONTACTNUM"].ToString();
                        model.CREATEDDATE = TreeModelData.Instance.ParseRequestDate(dtScripts.Rows[0]["CREATED_DATE"].ToString());
                        model.UPDATEDATE = TreeModelData.Instance.ParseRequestDate(dtScripts.Rows[0]["UPDATED_DATE"].ToString());
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, "Unable to insert registration trail data into selected Repository");
                model = null;
            }
            if (model != null)
            {
                try
                {
                    Repository TrialRepository = new Repository();
                    TrialRepository.Name = "ExecutableDir";
                    TrialRepository.UserName = "sysdba";
                    TrialRepository.DBType = SupportedDBType.Firebird;
                    TrialRepository.Host = "localhost";
                    TrialRepository.Port = 3091;
                    TrialRepository.Password = "masterkey";

                    DBManager.AddDatabase(TrialRepository, true);
                    // The local database gets its own name here; the lookup below must use it so
                    // the insert goes to the local repository, not the source.
                    Database db1 = DBManager.Databases[TrialRepository.Display_name];
                    using (DbCommand cmd = DB.CreateProcedure(db1, "INSERT_REGR_DATA"))
                    {
                        cmd.SetParameter("V_UTD_FNAME", model.FIRSTNAME);
                        cmd.SetParameter("V_UTD_LNAME", model.LASTNAME);
                        cmd.SetParameter("V_UTD_CNAME", model.COMPANYNAME);
                        cmd.SetParameter("V_UTD_EMAIL", model.EMAIL);
                        cmd.SetParameter("V_UTD_CNUM", model.CONTACTNUMBER);
                        cmd.SetParameter("V_UTD_ID", 0);
                        cmd.ExecuteNonQuery();
                        DB.Close(cmd);
                        result = true;
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                    Logger4Net.Write(LogLevel.Error, "Unable to insert registration trail data into Executable Repository");
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Reports whether the caller's repository holds key-file data: the first column of the
        /// first row from GET_REGFILE_COUNT is converted to an integer, and only a value above zero
        /// gives true (for example 1 gives true, 0 gives false). Any error, including a result
        /// table with no rows, gives false without logging.
        /// </summary>
        public static bool CheckRegFileData(Repository repository)
        {
            bool result = false;
            try
            {
                DBManager.AddDatabase(repository);
                Database db = DBManager.Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_REGFILE_COUNT"))
                {
                    DataSet dsScripts = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dtScripts = dsScripts.Tables[0];
                    if (dtScripts != null)
                    {
                        if (Convert.ToInt32(dtScripts.Rows[0][0]) > 0)
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }

                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Same count check as CheckRegFileData, run against the local ExecutableDir repository.
        /// </summary>
        public static bool CheckRegFileDataExecutableDirectory(Repository repository)
        {
            bool result = false;
            try
            {
                Repository TrialRepository = new Repository();
                TrialRepository.Name = "ExecutableDir";
                TrialRepository.UserName = "sysdba";
                TrialRepository.DBType = SupportedDBType.Firebird;
                TrialRepository.Host = "localhost";
                TrialRepository.Port = 3091;
                TrialRepository.Password = "masterkey";
                DBManager.AddDatabase(TrialRepository, true);
                Database db = DBManager.Databases[TrialRepository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_REGFILE_COUNT"))
                {
                    DataSet dsScripts = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dtScripts = dsScripts.Tables[0];
                    if (dtScripts != null)
                    {
                        if (Convert.ToInt32(dtScripts.Rows[0][0]) > 0)
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }

                    }
                    DB.Close(cmd);
                }

            }
            catch (Exception ex)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Same count check as CheckRegFileData, but against GET_REG_COUNT, so it reports
        /// registration records rather than key-file data; the command is disposed by the using
        /// block without a DB.Close call.
        /// </summary>
        public static bool CheckRegData(Repository repository)
        {
            bool result = false;
            try
            {
                DBManager.AddDatabase(repository);
                Database db = DBManager.Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_REG_COUNT"))
                {
                    DataSet dsScripts = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dtScripts = dsScripts.Tables[0];
                    if (dtScripts != null)
                    {
                        if (Convert.ToInt32(dtScripts.Rows[0][0]) > 0)
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Local ExecutableDir counterpart of CheckRegData, with the same above-zero rule and the
        /// same false on any error.
        /// </summary>
        public static bool CheckRegDataExecDirectory(Repository repository)
        {
            bool result = false;
            try
            {
                Repository TrialRepository = new Repository();
                TrialRepository.Name = "ExecutableDir";
                TrialRepository.UserName = "sysdba";
                TrialRepository.DBType = SupportedDBType.Firebird;
                TrialRepository.Host = "localhost";
                TrialRepository.Port = 3091;
                TrialRepository.Password = "masterkey";
                DBManager.AddDatabase(TrialRepository, true);
                Database db = DBManager.Databases[TrialRepository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_REG_COUNT"))
                {
                    DataSet dsScripts = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dtScripts = dsScripts.Tables[0];
                    if (dtScripts != null)
                    {
                        if (Convert.ToInt32(dtScripts.Rows[0][0]) > 0)
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Encodes str as UTF-8 without a byte-order mark; for example "é" becomes the two bytes
        /// 0xC3 0xA9, so the byte length can exceed the character count. A null str throws
        /// ArgumentNullException.
        /// </summary>
        public static byte[] StringToByteArray(string str)
        {
            System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
            return enc.GetBytes(str);
        }
        /// <summary>
        /// Decodes input as UTF-8, the inverse of StringToByteArray; because the encoding is
        /// created without error detection, invalid byte sequences become the replacement character
        /// U+FFFD instead of throwing.
        /// </summary>
        public static string ByteArrayToString(byte[] input)
        {
            System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();

            string s = enc.GetString(input);

            return s;
        }
        /// <summary>
        /// Returns the raw key-file blob from the caller's repository, or null when there is no
        /// row, the value is not a byte array, or any other error occurs; errors are logged, and
        /// callers must handle null.
        /// </summary>
        public static byte[] GetRegFileData(Repository repository)
        {
            byte[] Respath = null;
            try
            {
                DBManager.AddDatabase(repository);
                Database db = DBManager.Databases[repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_REGFILE_DATA"))
                {
                    DataSet dsScripts = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dtScripts = dsScripts.Tables[0];
                    if (dtScripts != null && dtScripts.Rows.Count > 0)
                    {
                        Respath = (byte[])dtScripts.Rows[0][0];
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return Respath;

        }
        /// <summary>
        /// Same read as GetRegFileData, taken from the local ExecutableDir repository.
        /// </summary>
        public static byte[] GetRegFileDataExecutableDirectory(Repository repository)
        {
            byte[] Respath = null;
            try
            {
                Repository TrialRepository = new Repository();
                TrialRepository.Name = "ExecutableDir";
                TrialRepository.UserName = "sysdba";
                TrialRepository.DBType = SupportedDBType.Firebird;
                TrialRepository.Host = "localhost";
                TrialRepository.Port = 3091;
                TrialRepository.Password = "masterkey";
                DBManager.AddDatabase(TrialRepository, true);
                Database db = DBManager.Databases[TrialRepository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(db, "GET_REGFILE_DATA"))
                {
                    DataSet dsScripts = DB.CreateCachedDataSet(cmd, "Result");
                    DataTable dtScripts = dsScripts.Tables[0];
                    if (dtScripts != null && dtScripts.Rows.Count > 0)
                    {
                        Respath = (byte[])dtScripts.Rows[0][0];
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            return Respath;
        }
        /// <summary>
        /// Asks a network time server for the current time over TCP and returns it as local time;
        /// on any failure it returns DateTime.Now, so a caller cannot tell a server reading from a
        /// local-clock fallback.
        /// </summary>
        public static DateTime GetNistTime()
        {
            try
            {
                DateTime ntpTime = DateTime.Now;
                // This constructor connects at once and blocks until the connection succeeds or
                // throws; a throw here lands in the catch and returns the local clock.
                TcpClient client = new TcpClient("64.90.182.55", 13);
                // Disposing the reader also closes the network stream; ReadToEnd returns only once
                // the remote end closes the connection.
                using (StreamReader reader = new StreamReader(client.GetStream()))
                {
                    string response = reader.ReadToEnd();
                    // Takes the 17 characters starting at index 7, which must match the format on
                    // the next line exactly: yy-MM-dd HH:mm:ss is 2+1+2+1+2+1+2+1+2+1+2 = 17
                    // characters. A reply shorter than 24 characters (7 + 17) throws
                    // ArgumentOutOfRangeException and falls back to the local clock.
                    string dtnow = response.Substring(7, 17);
                    // AssumeUniversal treats the parsed text as UTC, and without AdjustToUniversal
                    // ParseExact converts it to local time, so the result has the same kind as the
                    // DateTime.Now fallback. The invariant culture's calendar expands the
                    // two-digit year.
                    ntpTime = DateTime.ParseExact(dtnow, "yy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                }
                return ntpTime;
            }
            catch (Exception ex)
            {
                // Any failure, whether in connecting, reading, slicing or parsing, ends here, and
                // the local clock is returned.
                return DateTime.Now;
            }
        }
    }
}
