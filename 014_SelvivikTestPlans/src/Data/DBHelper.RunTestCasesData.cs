/*
 * Loads and deletes catalog test plan runs and saves catalog rules by calling stored procedures in
 * the repository database of a BIModel. Each database method first registers model.Repository with
 * DBManager and then fetches the Database by the repository's Display_name, so the lookup depends
 * on that registration. LoadRunTestCasesData fills each run model in a run history in parallel
 * from one result row per test case. It decodes stored byte columns into text, derives run and
 * difference statuses, and then waits until no item reports Loading or NotRun. The database
 * methods log exceptions through Logger4Net and swallow them, so callers receive no failure
 * signal.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;

using Selvivik.Common;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;

using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.CommonControls.Model.Catalog;

namespace Selvivik.TestPlans.Data
{

    public partial class DBHelper
    {


        /// <summary>
        /// Fills each run model in runHistory.Collection with the pre-run, post-run and difference
        /// data for its test case in this run. runHistory.TP_Id and Id must be set, and each item's
        /// PreRunModel and PostRunModel must be non-null, since several branches dereference them.
        /// An exception escaping any iteration surfaces from Parallel.ForEach as an
        /// AggregateException, which the outer catch logs; in that case the wait loop never runs.
        /// </summary>
        private static void LoadRunTestCasesData(BIModel model, EnvRunHistory runHistory)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);

                Database database = DBManager.Databases[model.Repository.Display_name];


                ParallelOptions parallelOptions = new ParallelOptions();
                // Caps concurrent iterations at 50, so at most 50 GET_BYTEA_DATA calls are in
                // flight at once; the scheduler may use fewer.
                parallelOptions.MaxDegreeOfParallelism = 50;

                int i = 0;
                Parallel.ForEach(runHistory.Collection, parallelOptions, (runModel, loopstate) =>
                 {
                     // Runs at the start of every iteration, before any parsing, because int.Parse
                     // further down reads the current culture of whichever thread runs the body.
                     Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                     i++;
                     int j = i;
                     // Marks the item as in progress; the wait loop after Parallel.ForEach counts
                     // items still at Loading or NotRun.
                     runModel.DataLoadStatus = EStatus.Loading;
                     using (DbCommand command = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                     {
                         // The two type arguments are fixed, so only catalog run-history data is
                         // requested; the three ids select the test plan, the test case and the
                         // run.
                         command.SetParameter("V_TESTPLAN_TYPE", "catalog");
                         command.SetParameter("V_TYPE", "runhistory");
                         command.SetParameter("V_TP_ID", runHistory.TP_Id);
                         command.SetParameter("V_TC_ID", runModel.Id);
                         command.SetParameter("V_TP_RUN_ID", runHistory.Id);
                         // Only Tables[0], and later only its first row, is read. When no row
                         // comes back, no field of runModel changes, but the item is still marked
                         // Pass at the end.
                         DataTable resultTable = DB.CreateCachedDataSet(command, "Result").Tables[0];

                         if (resultTable != null && resultTable.Rows.Count > 0)
                         {
                             DataRow byteDataRow = resultTable.Rows[0];

                             // PRE_RESULT_DATA, POST_RESULT_DATA and DIFFERENCES_DATA are read
                             // without a try, so a missing column throws out of the iteration. The
                             // optional columns below are each wrapped in their own try.
                             Object PRE_RESULT_DATA = byteDataRow["PRE_RESULT_DATA"];
                             if (PRE_RESULT_DATA != DBNull.Value)
                             {
                                 // The raw bytes are stored as they are; nothing is decoded here.
                                 runModel.PreRunModel.CatalogXML_data = (byte[])PRE_RESULT_DATA;
                                
                             }
                             Object Parameters = byteDataRow["PARAMETER"];
                             // DBNull.ToString() returns an empty string, so a null PARAMETER
                             // skips decoding. A byte array's ToString is its type name, which is
                             // non-empty, so a byte value passes the test.
                             if (!string.IsNullOrEmpty(Parameters.ToString()))
                             {
                                 // Decoded as UTF-16 little-endian (Encoding.Unicode), unlike the
                                 // difference columns, which are decoded as UTF-8.
                                 runModel.Parameters = Encoding.Unicode.GetString((byte[])Parameters);
                             }

                             object PreRunModel_Permissions_data;
                             // The row indexer throws when the result set has no PRE_PERM_DATA
                             // column. The empty catch lets such rows load and leaves
                             // Permissions_data unchanged; the same holds for the other wrapped
                             // reads below.
                             try
                             {
                                 PreRunModel_Permissions_data = byteDataRow["PRE_PERM_DATA"];
                                 if (PreRunModel_Permissions_data != DBNull.Value)
                                 {
                                     runModel.PreRunModel.Permissions_data = (byte[])PreRunModel_Permissions_data;
                                 }
                             }
                             catch { }

                             object PreRunModel_Audit_data;
                             try
                             {
                                 PreRunModel_Audit_data = byteDataRow["PRE_AUDIT_DATA"];
                                 if (PreRunModel_Audit_data != DBNull.Value)
                                 {
                                     runModel.PreRunModel.Audit_data = (byte[])PreRunModel_Audit_data;
                                 }
                             }
                             catch { }

                             Object POST_RESULT_DATA = byteDataRow["POST_RESULT_DATA"];
                             if (POST_RESULT_DATA != DBNull.Value)
                             {
                                 runModel.PostRunModel.CatalogXML_data = (byte[])POST_RESULT_DATA;
                             }

                             Object PostRunModel_Permissions_data;
                             try
                             {
                                 PostRunModel_Permissions_data = byteDataRow["POST_PERM_DATA"];
                                 if (PostRunModel_Permissions_data != DBNull.Value)
                                 {
                                     runModel.PostRunModel.Permissions_data = (byte[])PostRunModel_Permissions_data;
                                 }
                             }
                             catch { }

                             object PostRunModel_Audit_data;
                             try
                             {
                                 PostRunModel_Audit_data = byteDataRow["POST_AUDIT_DATA"];
                                 if (PostRunModel_Audit_data != DBNull.Value)
                                 {
                                     runModel.PostRunModel.Audit_data = (byte[])PostRunModel_Audit_data;
                                 }
                             }
                             catch { }

                             // There are three outcomes for a non-null value. A byte array is
                             // decoded as UTF-8 and marks Differences_Found; a non-byte value
                             // whose text is empty stores that text and marks Pass; any other
                             // non-byte value leaves both fields unchanged. For DBNull the status
                             // comes from the pre and post CatalogXML statuses instead.
                             Object DIFFERENCES_DATA = byteDataRow["DIFFERENCES_DATA"];
                             if (DIFFERENCES_DATA != DBNull.Value)
                             {
                                 if (DIFFERENCES_DATA is byte[])
                                 {
                                     string differencesData = Encoding.UTF8.GetString((byte[])DIFFERENCES_DATA);
                                     runModel.Catalogxml_DifferencesData = differencesData;
                                     runModel.Catalogxml_run_status = EStatus.Differences_Found;
                                 }
                                 else if (string.IsNullOrEmpty(DIFFERENCES_DATA.ToString()))
                                 {
                                     runModel.Catalogxml_DifferencesData = DIFFERENCES_DATA.ToString();
                                     runModel.Catalogxml_run_status = EStatus.Pass;
                                 }

                             }
                             else
                             {
                                 // Pass needs both sides to be Success or Pass. For example, pre
                                 // Pass with post at any other status gives Other, and the
                                 // differences text stays as it was.
                                 if (runModel.PreRunModel.CatalogXML_status == EStatus.Success || runModel.PreRunModel.CatalogXML_status == EStatus.Pass)
                                 {
                                     if (runModel.PostRunModel.CatalogXML_status == EStatus.Success || runModel.PostRunModel.CatalogXML_status == EStatus.Pass)
                                     {
                                         // DBNull.ToString() is empty, so this stores an empty
                                         // string rather than null.
                                         runModel.Catalogxml_DifferencesData = DIFFERENCES_DATA.ToString();
                                         runModel.Catalogxml_run_status = EStatus.Pass;
                                     }
                                     else
                                     {
                                         runModel.Catalogxml_run_status = EStatus.Other;
                                     }
                                 }
                                 else
                                 {
                                     runModel.Catalogxml_run_status = EStatus.Other;
                                 }
                             }
                             // Null, empty or whitespace-only differences text maps to NA.
                             // Non-empty text leaves Catalogxml_Differences unchanged until the
                             // DIFFERENCES column is parsed below.
                             if(string.IsNullOrEmpty( runModel.Catalogxml_DifferencesData))
                             {
                                 runModel.Catalogxml_Differences = EStatus.NA;
                             }
                             else if(string.IsNullOrEmpty(runModel.Catalogxml_DifferencesData.Trim()))
                             {
                                 runModel.Catalogxml_Differences = EStatus.NA;
                             }
                             // The stored DIFFERENCES value, when it parses, replaces
                             // Catalogxml_Differences set above; a failed parse is logged and the
                             // earlier value stays.
                             try
                             {
                                 runModel.Catalogxml_Differences = (EStatus)int.Parse(resultTable.Rows[0]["DIFFERENCES"].ToString());
                             }
                             catch (Exception ex)
                             {
                                 Logger4Net.WriteException(ex);
                             }
                             // Permissions follow the same three-way rule, using PERM_DIFF_DATA
                             // and the pre and post Permissions_Status. The whole block sits in
                             // one try, so a missing column or any failing step silently skips the
                             // rest of the block.
                             try
                             {
                                 object PERM_DIFF_DATA = byteDataRow["PERM_DIFF_DATA"];
                                 if (PERM_DIFF_DATA != DBNull.Value)
                                 {
                                     if (PERM_DIFF_DATA is byte[])
                                     {
                                         string perm_differencesData = Encoding.UTF8.GetString((byte[])PERM_DIFF_DATA);
                                         runModel.Permissions_DifferencesData = perm_differencesData;
                                         runModel.Permissions_RunStatus = EStatus.Differences_Found;
                                     }
                                     else if (string.IsNullOrEmpty(PERM_DIFF_DATA.ToString()))
                                     {
                                         runModel.Permissions_DifferencesData = PERM_DIFF_DATA.ToString();
                                         runModel.Permissions_RunStatus = EStatus.Pass;
                                     }

                                 }
                                 else
                                 {
                                     if (runModel.PreRunModel.Permissions_Status == EStatus.Success || runModel.PreRunModel.Permissions_Status == EStatus.Pass)
                                     {
                                         if (runModel.PostRunModel.Permissions_Status == EStatus.Success || runModel.PostRunModel.Permissions_Status == EStatus.Pass)
                                         {
                                             runModel.Permissions_DifferencesData = PERM_DIFF_DATA.ToString();
                                             runModel.Permissions_RunStatus = EStatus.Pass;
                                         }
                                         else
                                         {
                                             runModel.Permissions_RunStatus = EStatus.Other;
                                         }
                                     }
                                     else
                                     {
                                         runModel.Permissions_RunStatus = EStatus.Other;
                                     }
                                 }
                                 if(string.IsNullOrEmpty( runModel.Permissions_DifferencesData))
                                 {
                                     runModel.Permissions_differences = EStatus.NA;
                                 }
                                 else if(string.IsNullOrEmpty( runModel.Permissions_DifferencesData.Trim()))
                                 {
                                     runModel.Permissions_differences = EStatus.NA;
                                 }
                             }
                             catch { }
                             // Audit data follows the same rule, using AUDIT_DIFF_DATA and the pre
                             // and post AuditData_Status, also inside a single silent try.
                             try
                             {
                                 object AUDIT_DIFF_DATA = byteDataRow["AUDIT_DIFF_DATA"];
                                 if (AUDIT_DIFF_DATA != DBNull.Value)
                                 {
                                     if (AUDIT_DIFF_DATA is byte[])
                                     {
                                         string audit_differencesData = Encoding.UTF8.GetString((byte[])AUDIT_DIFF_DATA);
                                         runModel.AuditData_differencesData = audit_differencesData;
                                         runModel.AuditData_RunStatus = EStatus.Differences_Found;
                                     }
                                     else if (string.IsNullOrEmpty(AUDIT_DIFF_DATA.ToString()))
                                     {
                                         runModel.AuditData_differencesData = AUDIT_DIFF_DATA.ToString();
                                         runModel.AuditData_RunStatus = EStatus.Pass;
                                     }

                                 }
                                 else
                                 {
                                     if (runModel.PreRunModel.AuditData_Status == EStatus.Success || runModel.PreRunModel.AuditData_Status == EStatus.Pass)
                                     {
                                         if (runModel.PostRunModel.AuditData_Status == EStatus.Success || runModel.PostRunModel.AuditData_Status == EStatus.Pass)
                                         {
                                             runModel.AuditData_differencesData = AUDIT_DIFF_DATA.ToString();
                                             runModel.AuditData_RunStatus = EStatus.Pass;
                                         }
                                         else
                                         {
                                             runModel.AuditData_RunStatus = EStatus.Other;
                                         }
                                     }
                                     else
                                     {
                                         runModel.AuditData_RunStatus = EStatus.Other;
                                     }
                                 }
                                 if(string.IsNullOrEmpty(runModel.AuditData_differencesData))
                                 {
                                     runModel.AuditData_differences = EStatus.NA;
                                 }
                                 else if(string.IsNullOrEmpty(runModel.AuditData_differencesData.Trim()))
                                 {
                                     runModel.AuditData_differences = EStatus.NA;
                                 }
                             }
                             catch { }
                             try
                             {
                                 // When RUNSTATUS parses, it replaces the Catalogxml_run_status
                                 // derived above from DIFFERENCES_DATA. For example, a stored "2"
                                 // yields (EStatus)2 whatever the byte column held. The cast
                                 // accepts any parsed integer, including one not defined in
                                 // EStatus.
                                 runModel.Catalogxml_run_status =  (EStatus)int.Parse(resultTable.Rows[0]["RUNSTATUS"].ToString());
                             }
                             catch (Exception ex)
                             {
                                 Logger4Net.WriteException(ex);
                             }
                             try
                             {
                                 // PERM_DIFFERENCES and PERM_RUNSTATUS override the permission
                                 // values derived above in the same way. A DBNull reads as an
                                 // empty string, which int.Parse rejects, so the derived value is
                                 // kept and the exception is logged.
                                 runModel.Permissions_differences =  (EStatus)int.Parse(resultTable.Rows[0]["PERM_DIFFERENCES"].ToString());
                             }
                             catch (Exception ex)
                             {
                                 Logger4Net.WriteException(ex);
                             }
                             try
                             {
                                 runModel.Permissions_RunStatus =  (EStatus)int.Parse(resultTable.Rows[0]["PERM_RUNSTATUS"].ToString());
                             }
                             catch (Exception ex)
                             {
                                 Logger4Net.WriteException(ex);
                             }

                             try
                             {
                                 // The audit columns override AuditData_differences and
                                 // AuditData_RunStatus by the same pattern, with the same fallback
                                 // to the derived values when parsing fails.
                                 runModel.AuditData_differences =  (EStatus)int.Parse(resultTable.Rows[0]["AUDIT_DIFFERENCES"].ToString());
                             }
                             catch (Exception ex)
                             {
                                 Logger4Net.WriteException(ex);
                             }
                             try
                             {
                                 runModel.AuditData_RunStatus =  (EStatus)int.Parse(resultTable.Rows[0]["AUDIT_RUNSTATUS"].ToString());
                             }
                             catch (Exception ex)
                             {
                                 Logger4Net.WriteException(ex);
                             }
                             try
                             {
                                 Object Description = byteDataRow["DESCRIPTION"];
                                 if (Description != DBNull.Value)
                                 {
                                     // Written onto runModel.EnvObject as UTF-16 text. A null
                                     // EnvObject or a non-byte value throws inside the try, and
                                     // the empty catch drops the description silently.
                                     runModel.EnvObject.Description = Encoding.Unicode.GetString((byte[])Description);
                                 }
                             }
                             catch { }

                             try
                             {
                                 Object DISPOSITION = byteDataRow["DISPOSITION"];
                                 if (DISPOSITION != DBNull.Value)
                                 {
                                     // Also UTF-16 text. A non-byte value makes the cast throw,
                                     // and the catch leaves Disposition as it was.
                                     runModel.Disposition = Encoding.Unicode.GetString((byte[])DISPOSITION);
                                 }
                             }
                             catch { }
                         }
                         DB.Close(command);
                     }
                     // Reached whether or not a row was found. Only an exception thrown out of the
                     // body leaves the item at Loading.
                     runModel.DataLoadStatus = EStatus.Pass;
                     return;
                 });

                int loadRunCount = 0;
                // Counts items still at Loading or NotRun over a ToList snapshot of the
                // collection, taken after Parallel.ForEach has returned.
                loadRunCount = runHistory.Collection.ToList().Where(r => r.DataLoadStatus == EStatus.Loading || r.DataLoadStatus == EStatus.NotRun).Count();
                while (loadRunCount > 0)
                {
                    // Polls every five seconds; the calling thread stays blocked until the count
                    // reaches zero.
                    System.Threading.Thread.Sleep(5000);
                    loadRunCount = runHistory.Collection.ToList().Where(r => r.DataLoadStatus == EStatus.Loading || r.DataLoadStatus == EStatus.NotRun).Count();
                }


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Deletes one run by sending the run's Id in V_ID with the condition "Selected".
        /// RemoveAllTestPlanRuns calls the same procedure with a test plan Id and "ALL", so the
        /// V_ID slot carries either kind of id, paired with its condition string.
        /// </summary>
        public static void RemoveSelectedTestPlanRun(EnvRunHistory selectedRun, BIModel model)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                // Unlike LoadRunTestCasesData, culture is set once, on the calling thread.
                ConfigurationHelper.SetCultureSettings();

                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, "DELETE_CATALOG_TESTPLAN_RUNS"))
                {
                    command.SetParameter("V_ID", selectedRun.Id);
                    command.SetParameter("V_CONDITIONSTRING", "Selected");
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Sends the test plan's Id rather than a run id, paired with the condition "ALL".
        /// </summary>
        public static void RemoveAllTestPlanRuns(TestPlan testPlan, BIModel model)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                ConfigurationHelper.SetCultureSettings();

                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, "DELETE_CATALOG_TESTPLAN_RUNS"))
                {
                    command.SetParameter("V_ID", testPlan.Id);
                    command.SetParameter("V_CONDITIONSTRING", "ALL");
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Rebuilds a comma-separated id list, keeping only items that parse as 64-bit integers,
        /// either bare or wrapped in single quotes, and rewriting each in invariant form. For " 12,
        /// '007', abc" the parts trim to "12", "'007'" and "abc". These give "12", "'7'" and
        /// nothing, so the result is "12,'7'".
        /// </summary>
        private static string SanitizeIdList(string ids)
        {
            List<string> safeIds = new List<string>();
            foreach (string part in ids.Split(','))
            {
                string item = part.Trim();
                // The Length >= 2 check stops a lone "'" from counting as quoted. "''" counts as
                // quoted, but its empty inside fails to parse and the item is dropped.
                bool quoted = item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'");
                long number;
                // NumberStyles.Integer allows surrounding whitespace and a leading sign, so "+5"
                // becomes "5". Values outside long's range fail to parse and are dropped.
                if (long.TryParse(quoted ? item.Substring(1, item.Length - 2) : item, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                {
                    string text = number.ToString(CultureInfo.InvariantCulture);
                    safeIds.Add(quoted ? "'" + text + "'" : text);
                }
            }
            // Returns an empty string when no item parses. A null ids throws
            // NullReferenceException at Split.
            return string.Join(",", safeIds);
        }



        /// <summary>
        /// Inserts a rule from New_Rule's name, query text, description, total query and column id.
        /// No rule id is sent.
        /// </summary>
        internal static void SaveNewRule(BIModel BIConnectionOne, Catalog_Rule New_Rule)
        {
            try
            {
                DBManager.AddDatabase(BIConnectionOne.Repository);
                ConfigurationHelper.SetCultureSettings();
                Database database = DBManager.Databases[BIConnectionOne.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, "SAVE_NEW_CATALOG_RULE"))
                {
                    command.SetParameter("V_RULE_NAME", New_Rule.RuleName);
                    command.SetParameter("V_RULE_QUERY_TEXT", New_Rule.RuleQuery);
                    command.SetParameter("V_DESCRIPTION", New_Rule.RuleDesc);
                    command.SetParameter("V_TOTAL_QUERY", New_Rule.TotalQuery);
                    command.SetParameter("V_COLUMN_ID", New_Rule.ColumnId);

                    command.ExecuteNonQuery();
                    DB.Close(command);
                }


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Sends the same fields as SaveNewRule plus V_RULE_ID, which picks the rule to change.
        /// With the catch below, the caller cannot tell whether the update succeeded.
        /// </summary>
        internal static void UpdateRule(BIModel BIConnectionOne, Catalog_Rule New_Rule)
        {
            try
            {
                DBManager.AddDatabase(BIConnectionOne.Repository);
                ConfigurationHelper.SetCultureSettings();
                Database database = DBManager.Databases[BIConnectionOne.Repository.Display_name];

                using (DbCommand command = DB.CreateProcedure(database, "UPDATE_CATALOG_RULE"))
                {
                    command.SetParameter("V_RULE_ID", New_Rule.RuleId);
                    command.SetParameter("V_RULE_NAME", New_Rule.RuleName);
                    command.SetParameter("V_RULE_QUERY_TEXT", New_Rule.RuleQuery);
                    command.SetParameter("V_DESCRIPTION", New_Rule.RuleDesc);
                    command.SetParameter("V_TOTAL_QUERY", New_Rule.TotalQuery);
                    command.SetParameter("V_COLUMN_ID", New_Rule.ColumnId);

                    command.ExecuteNonQuery();
                    DB.Close(command);
                }


            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

    }

}
