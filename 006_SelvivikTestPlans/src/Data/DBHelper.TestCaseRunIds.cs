/*
 * Fetches the run id of a stress test case within a given test plan run by calling a stored
 * procedure on the repository database named in the model. It also supplies a helper that fills
 * the numbered 3 to 5 result parameter groups of a command with zero or empty values. The lookup
 * first applies culture settings, then registers the database and reads the first cell of the
 * first result row. It returns 0 when no row comes back or any step throws.
 */
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using System;
using System.Data;
using System.Data.Common;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Sets each of the ten fields for slots 3, 4 and 5 to a neutral value: 0 for status and
        /// login-failure counts, 0.0 for bytes per second, and an empty string for the text and
        /// timing fields.
        /// </summary>
        private static void SetDeprecatedParameters(DbCommand command)
        {
            // Typed as double so the bytes-per-second parameters receive a floating-point zero
            // rather than an int.
            double @double = 0;
            command.SetParameter("V_RUNSTATUS3", 0);
            command.SetParameter("V_AVG_TIME_RUN3", "");
            command.SetParameter("V_TOTAL_TIMEOUT3", "");
            command.SetParameter("V_MIN_TIME_RUN3", "");
            command.SetParameter("V_MAX_TIME_RUN3", "");
            command.SetParameter("V_TOTAL_RUN3", "");
            command.SetParameter("V_MESSAGE3", "");
            command.SetParameter("V_BYTE_SEC3", @double);
            command.SetParameter("V_WEBRESPONSECODES3", "");
            command.SetParameter("V_LOGIN_FAILURES_RUN3", 0);
            command.SetParameter("V_RUNSTATUS4", 0);
            command.SetParameter("V_AVG_TIME_RUN4", "");
            command.SetParameter("V_TOTAL_TIMEOUT4", "");
            command.SetParameter("V_MIN_TIME_RUN4", "");
            command.SetParameter("V_MAX_TIME_RUN4", "");
            command.SetParameter("V_TOTAL_RUN4", "");
            command.SetParameter("V_MESSAGE4", "");
            command.SetParameter("V_BYTE_SEC4", @double);
            command.SetParameter("V_WEBRESPONSECODES4", "");
            command.SetParameter("V_LOGIN_FAILURES_RUN4", 0);
            command.SetParameter("V_RUNSTATUS5", 0);
            command.SetParameter("V_AVG_TIME_RUN5", "");
            command.SetParameter("V_TOTAL_TIMEOUT5", "");
            command.SetParameter("V_MIN_TIME_RUN5", "");
            command.SetParameter("V_MAX_TIME_RUN5", "");
            command.SetParameter("V_TOTAL_RUN5", "");
            command.SetParameter("V_MESSAGE5", "");
            command.SetParameter("V_BYTE_SEC5", @double);
            command.SetParameter("V_WEBRESPONSECODES5", "");
            command.SetParameter("V_LOGIN_FAILURES_RUN5", 0);
        }

        public static int GetTestCaseRunId(BIModel model, int tc_id, int tp_id,int tp_runid)
        {
            int res = 0;
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                // The database is looked up by the repository's display name, so the AddDatabase
                // call above must run first.
                var db = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(db, "GET_STRESS_TESTCASE_RUNID"))
                {
                    command.SetParameter("V_TP_ID", tp_id);
                    command.SetParameter("V_TC_ID", tc_id);
                    command.SetParameter("V_TP_RUN_ID", tp_runid);

                    // Only the first table of the result set is read, and only row 0 of it; any
                    // further rows are ignored.
                    DataTable dt = DB.CreateCachedDataSet(command, "Result").Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // A DBNull in that cell makes Convert.ToInt32 throw, which the catch below
                        // turns into 0.
                        res = Convert.ToInt32(dt.Rows[0][0]);
                    }
                }
            }
            catch (Exception)
            {
                // Any lookup, database or conversion error yields 0, so a caller cannot tell a
                // failure from a missing run id.
                res = 0;
            }
            return res;
        }
    }
}
