/*
 * Data access for the ETL side. Every method that touches the database registers the given
 * ETLDBModel with DBManager.AddDatabase (second argument true) and looks it up by display name. It
 * then either calls a stored procedure or runs a SQL string built in code, and returns the first
 * table of the result. Login encrypts the client password with a fixed key before passing it to
 * the login procedure, and logs the connection string with its password masked. Test-case queries
 * pick their SQL text by whether the connection type is Oracle. Query errors propagate to the
 * caller, while Encrypt and Decrypt return their input unchanged on error.
 */
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Selvivik.Common.Data;
using Selvivik.Entities;

namespace Selvivik.Data
{
    public static class EtlDBManager
    {
        #region Encrypt Decrypt
        /// <summary>
        /// Encodes the text as UTF-8, encrypts it with the algorithm returned by
        /// SymmetricAlgorithm.Create, using a key and IV built from fixed ASCII strings, and
        /// returns Base64. Because key and IV never change, a given cleartext always produces the
        /// same output. On any exception, such as a null argument, the cleartext itself is
        /// returned, so the result is not guaranteed to be encrypted.
        /// </summary>
        public static string Encrypt(string ClearText)
        {
            try
            {                
                byte[] clearTextBytes = System.Text.Encoding.UTF8.GetBytes(ClearText);
                SymmetricAlgorithm rijn = SymmetricAlgorithm.Create();
                MemoryStream ms = new MemoryStream();
                byte[] rgbIV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");
                byte[] key = Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER_32CHR");
                CryptoStream cs = new CryptoStream(ms, rijn.CreateEncryptor(key, rgbIV), CryptoStreamMode.Write);
                cs.Write(clearTextBytes, 0, clearTextBytes.Length);
                // Closing the CryptoStream flushes the final padded block into the memory stream;
                // reading ms before this would miss it.
                cs.Close();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch (Exception ex)
            {
                return ClearText;
            }
        }

        /// <summary>
        /// Reverses Encrypt with the same fixed key and IV. If the input is not valid Base64 or
        /// fails to decrypt, it is returned unchanged, so callers cannot tell a passed-through
        /// value from a decrypted one.
        /// </summary>
        public static string Decrypt(string EncryptedText)
        {
            try
            {
                byte[] encryptedTextBytes = Convert.FromBase64String(EncryptedText);
                MemoryStream ms = new MemoryStream();
                SymmetricAlgorithm rijn = SymmetricAlgorithm.Create();
                byte[] rgbIV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER16");
                byte[] key = Encoding.ASCII.GetBytes("ENCRYPTION_KEY_PLACEHOLDER_32CHR");
                CryptoStream cs = new CryptoStream(ms, rijn.CreateDecryptor(key, rgbIV), CryptoStreamMode.Write);
                cs.Write(encryptedTextBytes, 0, encryptedTextBytes.Length);
                // Close flushes the last block and strips the padding before the bytes are decoded
                // as UTF-8.
                cs.Close();
                return Encoding.UTF8.GetString(ms.ToArray());
            
            }
            catch (Exception ex)
            {    
                return EncryptedText;
            }
        }
        #endregion
        #region Authentication

        /// <summary>
        /// Calls proc_userlogin with the lower-cased user name and the encrypted password. It
        /// returns the first result table, or null when the procedure returns no tables. Procedure
        /// errors propagate, and the finally block closes the command either way.
        /// </summary>
        public static System.Data.DataTable ValidateUserLogin(ETLDBModel etlRepositoryModel)
        {
            System.Data.DataTable CloudResult = null;
            DBManager.AddDatabase(etlRepositoryModel, true);
            Database etlDatabase = DBManager.Databases[etlRepositoryModel.Display_name];
            // A null ClientPassword makes Encrypt return null, and the Replace calls below then
            // throw.
            string encryptPassword = Encrypt(etlRepositoryModel.ClientPassword);
            Logger4Net.Write(LogLevel.Info, MaskConnectionPassword(etlDatabase.ConnectionString));
            using (DbCommand cmd = DB.CreateProcedure(etlDatabase, "proc_userlogin"))
            {
                try
                {
                    cmd.SetParameter("par_user_name", etlRepositoryModel.ClientUser.ToLower());
                    // Single quotes and backslashes are doubled. Base64 output contains neither
                    // character, so this only changes the value when Encrypt fell back to
                    // returning the cleartext.
                    cmd.SetParameter("par_password", encryptPassword.Replace("'", "''").Replace("\\", "\\\\"));
                   // Setting actual_password is wrapped on its own, so any exception it raises is
                   // ignored and the login call still runs with the other two parameters.
                   try{
                    cmd.SetParameter("actual_password", etlRepositoryModel.ClientPassword);
                   }catch(Exception ex)
                   {
                   }
                    DataSet dtResult = DB.CreateCachedDataSet(cmd, "Results");
                    if(dtResult !=null && dtResult.Tables.Count>0)
                    {
                        CloudResult = dtResult.Tables[0];
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    DB.Close(cmd);
                }
            }
            return CloudResult;
        }

        /// <summary>
        /// Replaces the value after a password= or pwd= key, matched case-insensitively with
        /// optional spaces around the equals sign, up to the next semicolon. For example
        /// "Server=db;Pwd = abc;User=a" becomes "Server=db;Pwd=*****;User=a": $1 keeps the key as
        /// written, and the spaces are dropped. A null input yields an empty string.
        /// </summary>
        private static string MaskConnectionPassword(string connectionString)
        {
            return Regex.Replace(connectionString ?? string.Empty, @"(password|pwd)\s*=\s*[^;]*", "$1=*****", RegexOptions.IgnoreCase);
        }

        #endregion

        #region Containers
        /// <summary>
        /// Lists the distinct containers a user reaches through group membership, joining user,
        /// user-group, group, container-group and container. A user whose IS_DELETED is other than
        /// 0 or null gets no rows. UserID is an int, so only digits and possibly a minus sign enter
        /// the SQL text. There is no try block, so database errors propagate as they are.
        /// </summary>
        public static System.Data.DataTable GetContainers(ETLDBModel etlModel, int UserID)
        {
            DBManager.AddDatabase(etlModel,true);
            Database DBETL = DBManager.Databases[etlModel.Display_name];
            DataSet containers= DB.CreateDataSet(DBETL,"Select Distinct c.NAME,u.USER_NAME,u.USER_ID,c.CONTAINER_ID from T_USERS u,T_USER_GROUP ug,T_CONTAINER_GROUP cg,T_GROUPS g,T_CONTAINERS c where u.USER_ID=ug.USER_ID and ug.GROUP_ID=g.GROUP_ID and cg.GROUP_ID=g.GROUP_ID and cg.CONTAINER_ID=c.CONTAINER_ID and u.USER_ID=" + UserID + " and (u.IS_DELETED=0 or u.IS_DELETED is null) order by CONTAINER_ID","UserPref");
            DataTable result = containers.Tables[0];
            return result;
        }

        #endregion
        #region Single Input

        /// <summary>
        /// Calls PROC_SELECT_SINGLEINPUT with the input ID, the enum value and the model's
        /// ContainerId, and returns the first table. Errors are rethrown after the finally block
        /// has closed the command.
        /// </summary>
        public static DataTable ExecuteSingleInput(ETLDBModel etlConnection, int ID, SP_SelectSingleInput inputType)
        {
            DataTable ids=null;
            try
            {
                DBManager.AddDatabase(etlConnection, true);
                Database DBETL = DBManager.Databases[etlConnection.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(DBETL, "PROC_SELECT_SINGLEINPUT"))
                {
                    try
                    {
                        cmd.SetParameter("par_INPUT", ID);
                        // The enum is cast to int so the procedure receives its underlying number.
                        cmd.SetParameter("par_TYPEID", (int)inputType);
                        cmd.SetParameter("p_ContainerId", etlConnection.ContainerId);
                        ids = (DataTable)DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                         
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        DB.Close(cmd);
                    }
                }
            }
            catch
            {
                throw;
            }
            return (ids);
        }
        #endregion
       

        #region Test Cases

        /// <summary>
        /// Returns the connection's container's test cases that have TC_TYPE 1, are not marked
        /// deleted and have no XML file map, most recently updated first. A tcId of 0 returns all
        /// of them; any other value narrows the list to that TC_ID, which can give an empty table.
        /// </summary>
        public static System.Data.DataTable GetAllComponentTestCases(ETLDBModel etlConnection, int tcId)
        {
            DataTable result=null;
           try
            {
                String cmdStr = String.Empty;
                // Both branches select the same columns and differ only in how IS_DELETED is
                // compared: as the string '1' for Oracle and as the number 1 otherwise. Every join
                // is an inner join, so a test case with no matching creator, updater, work-schema
                // connection or priority row is left out.
                if ((int)etlConnection.DBType_Connection == (int)SupportedDBType_Connection.Oracle)
                {
                    if (tcId == 0)
                        cmdStr = "Select NAME,SA_ID,TC.Description,tc.TC_ID,tc.VERIFY_STATUS,tc.TC_TYPE,tc.ws_id,db.conn_name as Workschema,tc.CREATED_BY,TO_CHAR(tc.CREATION_DT,'YYYY/MM/DD HH24:MI:SS') as CREATION_DT,U.USER_NAME,NOTES,TC.EXPORT_GUID,TC.COMPARISION_TYPE,U1.USER_NAME as Updatedby,TO_CHAR(tc.Update_DT,'YYYY/MM/DD HH24:MI:SS') as Update_DT,TC.CREATED_BY,TC.ALM_CONN_ID,TC.ALM_Test_case_Path,TC.ALM_Run_Info,priority,is_readonly,designxmldata,tc.purge_date,tc.use_copy_cmd,TP.VALUE as Priority,TP.PRIORITY_ID from T_TEST_CASE TC,T_USERS U,T_USERS U1,t_db_conn db,T_PRIORITY TP where CONTAINER_ID=" + etlConnection.ContainerId + " AND TC.CREATED_BY=U.USER_ID AND TC.Updated_by=U1.USER_ID  and ( TC.IS_DELETED <> '1' or TC.IS_DELETED is Null) and db.conn_id=TC.WS_ID and xml_file_map_id is null and TP.PRIORITY_ID=TC.PRIORITY and TC.TC_TYPE=1 order by Update_DT desc";
                    else
                        cmdStr = "Select NAME,SA_ID,TC.Description,tc.TC_ID,tc.VERIFY_STATUS,tc.TC_TYPE,tc.ws_id,db.conn_name as Workschema,tc.CREATED_BY,TO_CHAR(tc.CREATION_DT,'YYYY/MM/DD HH24:MI:SS') as CREATION_DT,U.USER_NAME,NOTES,TC.EXPORT_GUID,TC.COMPARISION_TYPE,U1.USER_NAME as Updatedby,TO_CHAR(tc.Update_DT,'YYYY/MM/DD HH24:MI:SS') as Update_DT,TC.CREATED_BY,TC.ALM_CONN_ID,TC.ALM_Test_case_Path,TC.ALM_Run_Info,priority,is_readonly,designxmldata,tc.purge_date,tc.use_copy_cmd,TP.VALUE as Priority,TP.PRIORITY_ID from T_TEST_CASE TC,T_USERS U,T_USERS U1,t_db_conn db,T_PRIORITY TP where CONTAINER_ID=" + etlConnection.ContainerId + " and TC.TC_ID = " + tcId + " AND TC.CREATED_BY=U.USER_ID AND TC.Updated_by=U1.USER_ID  and ( TC.IS_DELETED <> '1' or TC.IS_DELETED is Null) and db.conn_id=TC.WS_ID and xml_file_map_id is null and TP.PRIORITY_ID=TC.PRIORITY and TC.TC_TYPE=1 order by Update_DT desc";
                }
                else
                {
                    if(tcId == 0)
                        cmdStr = "Select NAME,SA_ID,TC.Description,tc.TC_ID,tc.VERIFY_STATUS,tc.TC_TYPE,tc.ws_id,db.conn_name as Workschema,tc.CREATED_BY,TO_CHAR(tc.CREATION_DT,'YYYY/MM/DD HH24:MI:SS') as CREATION_DT,U.USER_NAME,NOTES,TC.EXPORT_GUID,TC.COMPARISION_TYPE,U1.USER_NAME as Updatedby,TO_CHAR(tc.Update_DT,'YYYY/MM/DD HH24:MI:SS') as Update_DT,TC.CREATED_BY,TC.ALM_CONN_ID,TC.ALM_Test_case_Path,TC.ALM_Run_Info,priority,is_readonly,designxmldata,tc.purge_date,tc.use_copy_cmd,TP.VALUE as Priority,TP.PRIORITY_ID  from T_TEST_CASE TC,T_USERS U,T_USERS U1,t_db_conn db,T_PRIORITY TP where CONTAINER_ID=" + etlConnection.ContainerId + " AND TC.CREATED_BY=U.USER_ID AND TC.Updated_by=U1.USER_ID and ( TC.IS_DELETED != 1 or TC.IS_DELETED is Null) and db.conn_id=TC.WS_ID and xml_file_map_id is null and TP.PRIORITY_ID=TC.PRIORITY and TC.TC_TYPE=1 order by Update_DT desc ";
                    else
                        cmdStr = "Select NAME,SA_ID,TC.Description,tc.TC_ID,tc.VERIFY_STATUS,tc.TC_TYPE,tc.ws_id,db.conn_name as Workschema,tc.CREATED_BY,TO_CHAR(tc.CREATION_DT,'YYYY/MM/DD HH24:MI:SS') as CREATION_DT,U.USER_NAME,NOTES,TC.EXPORT_GUID,TC.COMPARISION_TYPE,U1.USER_NAME as Updatedby,TO_CHAR(tc.Update_DT,'YYYY/MM/DD HH24:MI:SS') as Update_DT,TC.CREATED_BY,TC.ALM_CONN_ID,TC.ALM_Test_case_Path,TC.ALM_Run_Info,priority,is_readonly,designxmldata,tc.purge_date,tc.use_copy_cmd,TP.VALUE as Priority,TP.PRIORITY_ID  from T_TEST_CASE TC,T_USERS U,T_USERS U1,t_db_conn db,T_PRIORITY TP where CONTAINER_ID=" + etlConnection.ContainerId + " and TC.TC_ID =" + tcId + " AND TC.CREATED_BY=U.USER_ID AND TC.Updated_by=U1.USER_ID and ( TC.IS_DELETED != 1 or TC.IS_DELETED is Null) and db.conn_id=TC.WS_ID and xml_file_map_id is null and TP.PRIORITY_ID=TC.PRIORITY and TC.TC_TYPE=1 order by Update_DT desc ";
                }                
                
                DBManager.AddDatabase(etlConnection, true);
                Database DBETL = DBManager.Databases[etlConnection.Display_name];

                result = (DataTable)DB.CreateDataSet(DBETL, cmdStr, "TestCases").Tables[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Works like GetAllComponentTestCases but takes a list of ids. Null or empty means all
        /// test cases of the container; otherwise the ids go through ToSafeIdList into an IN
        /// clause. Ids that are not integers are dropped rather than reported.
        /// </summary>
        public static System.Data.DataTable GetFilteredComponentTestCases(ETLDBModel etlConnection, string[] tcIds)
        {
            DataTable result = null;
            try
            {
                String cmdStr = String.Empty;
                if ((int)etlConnection.DBType_Connection == (int)SupportedDBType_Connection.Oracle)
                {
                    if (tcIds == null || (tcIds != null && tcIds.Length == 0))
                        cmdStr = "Select NAME,SA_ID,TC.Description,tc.TC_ID,tc.VERIFY_STATUS,tc.TC_TYPE,tc.ws_id,db.conn_name as Workschema,tc.CREATED_BY,TO_CHAR(tc.CREATION_DT,'YYYY/MM/DD HH24:MI:SS') as CREATION_DT,U.USER_NAME,NOTES,TC.EXPORT_GUID,TC.COMPARISION_TYPE,U1.USER_NAME as Updatedby,TO_CHAR(tc.Update_DT,'YYYY/MM/DD HH24:MI:SS') as Update_DT,TC.CREATED_BY,TC.ALM_CONN_ID,TC.ALM_Test_case_Path,TC.ALM_Run_Info,priority,is_readonly,designxmldata,tc.purge_date,tc.use_copy_cmd,TP.VALUE as Priority,TP.PRIORITY_ID from T_TEST_CASE TC,T_USERS U,T_USERS U1,t_db_conn db,T_PRIORITY TP where CONTAINER_ID=" + etlConnection.ContainerId + " AND TC.CREATED_BY=U.USER_ID AND TC.Updated_by=U1.USER_ID  and ( TC.IS_DELETED <> '1' or TC.IS_DELETED is Null) and db.conn_id=TC.WS_ID and xml_file_map_id is null and TP.PRIORITY_ID=TC.PRIORITY and TC.TC_TYPE=1 order by Update_DT desc";                    
                    else
                        cmdStr = "Select NAME,SA_ID,TC.Description,tc.TC_ID,tc.VERIFY_STATUS,tc.TC_TYPE,tc.ws_id,db.conn_name as Workschema,tc.CREATED_BY,TO_CHAR(tc.CREATION_DT,'YYYY/MM/DD HH24:MI:SS') as CREATION_DT,U.USER_NAME,NOTES,TC.EXPORT_GUID,TC.COMPARISION_TYPE,U1.USER_NAME as Updatedby,TO_CHAR(tc.Update_DT,'YYYY/MM/DD HH24:MI:SS') as Update_DT,TC.CREATED_BY,TC.ALM_CONN_ID,TC.ALM_Test_case_Path,TC.ALM_Run_Info,priority,is_readonly,designxmldata,tc.purge_date,tc.use_copy_cmd,TP.VALUE as Priority,TP.PRIORITY_ID from T_TEST_CASE TC,T_USERS U,T_USERS U1,t_db_conn db,T_PRIORITY TP where CONTAINER_ID=" + etlConnection.ContainerId + " and TC.TC_ID in ("+ToSafeIdList(tcIds) +") AND TC.CREATED_BY=U.USER_ID AND TC.Updated_by=U1.USER_ID  and ( TC.IS_DELETED <> '1' or TC.IS_DELETED is Null) and db.conn_id=TC.WS_ID and xml_file_map_id is null and TP.PRIORITY_ID=TC.PRIORITY and TC.TC_TYPE=1 order by Update_DT desc";
                }
                else
                {
                    if (tcIds == null || (tcIds != null && tcIds.Length == 0))
                        cmdStr = "Select NAME,SA_ID,TC.Description,tc.TC_ID,tc.VERIFY_STATUS,tc.TC_TYPE,tc.ws_id,db.conn_name as Workschema,tc.CREATED_BY,TO_CHAR(tc.CREATION_DT,'YYYY/MM/DD HH24:MI:SS') as CREATION_DT,U.USER_NAME,NOTES,TC.EXPORT_GUID,TC.COMPARISION_TYPE,U1.USER_NAME as Updatedby,TO_CHAR(tc.Update_DT,'YYYY/MM/DD HH24:MI:SS') as Update_DT,TC.CREATED_BY,TC.ALM_CONN_ID,TC.ALM_Test_case_Path,TC.ALM_Run_Info,priority,is_readonly,designxmldata,tc.purge_date,tc.use_copy_cmd,TP.VALUE as Priority,TP.PRIORITY_ID  from T_TEST_CASE TC,T_USERS U,T_USERS U1,t_db_conn db,T_PRIORITY TP where CONTAINER_ID=" + etlConnection.ContainerId + " AND TC.CREATED_BY=U.USER_ID AND TC.Updated_by=U1.USER_ID and ( TC.IS_DELETED != 1 or TC.IS_DELETED is Null) and db.conn_id=TC.WS_ID and xml_file_map_id is null and TP.PRIORITY_ID=TC.PRIORITY and TC.TC_TYPE=1 order by Update_DT desc ";
                    else
                        cmdStr = "Select NAME,SA_ID,TC.Description,tc.TC_ID,tc.VERIFY_STATUS,tc.TC_TYPE,tc.ws_id,db.conn_name as Workschema,tc.CREATED_BY,TO_CHAR(tc.CREATION_DT,'YYYY/MM/DD HH24:MI:SS') as CREATION_DT,U.USER_NAME,NOTES,TC.EXPORT_GUID,TC.COMPARISION_TYPE,U1.USER_NAME as Updatedby,TO_CHAR(tc.Update_DT,'YYYY/MM/DD HH24:MI:SS') as Update_DT,TC.CREATED_BY,TC.ALM_CONN_ID,TC.ALM_Test_case_Path,TC.ALM_Run_Info,priority,is_readonly,designxmldata,tc.purge_date,tc.use_copy_cmd,TP.VALUE as Priority,TP.PRIORITY_ID  from T_TEST_CASE TC,T_USERS U,T_USERS U1,t_db_conn db,T_PRIORITY TP where CONTAINER_ID=" + etlConnection.ContainerId + " and TC.TC_ID in (" + ToSafeIdList(tcIds) + ") AND TC.CREATED_BY=U.USER_ID AND TC.Updated_by=U1.USER_ID and ( TC.IS_DELETED != 1 or TC.IS_DELETED is Null) and db.conn_id=TC.WS_ID and xml_file_map_id is null and TP.PRIORITY_ID=TC.PRIORITY and TC.TC_TYPE=1 order by Update_DT desc ";
                }
                DBManager.AddDatabase(etlConnection, true);
                Database DBETL = DBManager.Databases[etlConnection.Display_name];

                result = (DataTable)DB.CreateDataSet(DBETL, cmdStr, "TestCases").Tables[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Keeps only the entries that parse as 32-bit integers (NumberStyles.Integer allows
        /// surrounding whitespace and a leading sign) and rewrites each in invariant form, joined
        /// by commas. For example ["12", " 7", "x", "-3", "99999999999"] gives "12,7,-3"; the last
        /// entry overflows and is dropped. A null array, or one with no parsable entries, yields an
        /// empty string.
        /// </summary>
        private static string ToSafeIdList(string[] ids)
        {
            List<string> safeIds = new List<string>();
            if (ids != null)
            {
                foreach (string id in ids)
                {
                    int value;
                    if (int.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                        safeIds.Add(value.ToString(CultureInfo.InvariantCulture));
                }
            }
            return string.Join(",", safeIds);
        }

        #endregion


        #region Test Case RunHistory

        /// <summary>
        /// Calls GET_RUN_HISTORY for a test case with type id 0 and directquery set to "Y", and
        /// returns the first table. On success the table created up front is replaced; on failure
        /// the exception is rethrown, so that empty table is never returned.
        /// </summary>
        private static DataTable GetTestCaseRunHistoryData(ETLDBModel etlConnection, int testCaseId)
        {
            DBManager.AddDatabase(etlConnection, true);
            Database DBETL = DBManager.Databases[etlConnection.Display_name];

            System.Data.DataTable result = new System.Data.DataTable();

            DbCommand command = null;
            try
            {
                using (DbCommand cmd = command = DB.CreateProcedure(DBETL, "GET_RUN_HISTORY"))
                {
                    try
                    {
                          
                        cmd.SetParameter("par_input", testCaseId);
                        cmd.SetParameter("par_typeid", 0);
                        cmd.SetParameter("directquery", "Y");
                        result = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {

                        DB.Close(cmd);
                    }
                }
             
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Fetches one run by TC_RUN_ID, joined to its test case for the description. DURATION is
        /// end minus start, with the current time used when END_DT is empty, so an unfinished run
        /// shows its elapsed time so far.
        /// </summary>
        public static DataTable GetTestCaseRun(ETLDBModel etlConnection,int testCaseRunId)
        {
            
            DataTable result = null;
            try
            {
                // The run id is written into the SQL as a quoted literal; as an int it adds only
                // digits and possibly a minus sign.
                String cmdStr = "SELECT TCRUN.TC_RUN_ID,TCRUN.TC_ID,TCRUN.START_DT,TCRUN.END_DT,COALESCE(TCRUN.END_DT,now())-TCRUN.START_DT as DURATION,TCRUN.STATUS,TCRUN.MESSAGE,TCRUN.IS_COMPLETED,TCRUN.TC_NAME,TCRUN.IS_BM_RUN,TCRUN.ALM_STATUS,TCRUN.ALM_MESSAGE,TC.DESCRIPTION from T_TC_RUN TCRUN,T_TEST_CASE TC \r\n                          where  TC.TC_ID=TCRUN.TC_ID  AND TCRUN.TC_RUN_ID = '" + testCaseRunId + "'";
                // The Oracle text uses NVL and sysdate instead of COALESCE and now(). It also
                // joins T_PRIORITY to return a PRIORITY column that the other text does not have.
                if (etlConnection.DBType_Connection == SupportedDBType_Connection.Oracle)
                {
                    cmdStr = "SELECT TCRUN.TC_RUN_ID,TCRUN.TC_ID,TCRUN.START_DT,TCRUN.END_DT,NVL(TCRUN.END_DT,sysdate)-TCRUN.START_DT as DURATION,TCRUN.STATUS,TCRUN.MESSAGE,TCRUN.IS_COMPLETED,TCRUN.TC_NAME,TCRUN.IS_BM_RUN,TCRUN.ALM_STATUS,TCRUN.ALM_MESSAGE,TP.VALUE as PRIORITY,TC.DESCRIPTION from T_TC_RUN TCRUN,T_TEST_CASE TC,T_PRIORITY TP where  TC.TC_ID=TCRUN.TC_ID AND TP.PRIORITY_ID=TC.PRIORITY AND TCRUN.TC_RUN_ID = '" + testCaseRunId + "'";
                }
               
                DBManager.AddDatabase(etlConnection, true);
                Database DBETL = DBManager.Databases[etlConnection.Display_name];

                result = (DataTable)DB.CreateDataSet(DBETL, cmdStr, "TestCases").Tables[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }



        #endregion

    }
}
