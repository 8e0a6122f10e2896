/*
 * Binds the run's identifiers and one response's fields to the INSERT_T_WEB_RESPONSE_DETAILS
 * procedure on the repository database, then copies the procedure's V_ID output into the response
 * model. The repository is registered with DBManager before it is looked up by display name. The
 * command is closed before the using block disposes of it. On any failure nothing is rethrown, so
 * callers go on with the model's Id as it was.
 */
using System;
using System.Data.Common;
using System.Text;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Stress
{
    public partial class StressModel
    {
        /// <summary>
        /// Stores one web response of a stress run in the repository and gives the model the id
        /// of its row, which later requests of the same page carry as their PageId. Errors are
        /// logged and the run goes on.
        /// </summary>
        public void InsertWebResponseDetails(BIModel model, int testPlanId, int testCaseId, int testPlanRunId, int runId, WebResponseModel webResponseModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // Registers the repository so that the lookup by Display_name on the next line can
                // find it.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand command = DB.CreateProcedure(database, "INSERT_T_WEB_RESPONSE_DETAILS"))
                {
                    command.SetParameter("V_TESTPLANID", testPlanId);
                    command.SetParameter("V_TESTCASEID", testCaseId);
                    command.SetParameter("V_TESTPLANRUNID", testPlanRunId);
                    command.SetParameter("V_RUNID", runId);
                    command.SetParameter("V_REQUESTTYPE", webResponseModel.RequestType);
                    command.SetParameter("V_PAGENAME", webResponseModel.PageName);
                    command.SetParameter("V_USERNAME", webResponseModel.User);
                    command.SetParameter("V_STATUSCODE", webResponseModel.StatusCode);
                    command.SetParameter("V_CONTENTLENGTH", webResponseModel.ContentLength);
                    command.SetParameter("V_IGNORETIME", webResponseModel.Ignore_time);
                    command.SetParameter("V_TOTALTIME", webResponseModel.TotalTime);
                    command.SetParameter("V_USERCOUNT", webResponseModel.UserCount);
                    command.SetParameter("V_RUNTIME", webResponseModel.TotalRunTime);
                    command.SetParameter("V_PAGEID", webResponseModel.PageId);
                    // The page model type and BI software type are sent to the procedure as their
                    // integer enum values.
                    command.SetParameter("V_PAGE_MODEL_TYPE", (int)webResponseModel.Model_type);
                    command.SetParameter("V_BI_SOFT_TYPE", (int)webResponseModel.Bi_soft_type);
                    command.SetParameter("V_STARTTIME", webResponseModel.StartTime);
                    command.SetParameter("V_ENDTIME", webResponseModel.EndTime);
                    command.SetParameter("V_RUNSTARTTIME", webResponseModel.RunStartTime);
                    command.SetParameter("V_FORMAT", webResponseModel.Format);
                    // Parameters are sent as UTF-16 bytes, two per character, so "a=1" becomes 6
                    // bytes; a null or empty string sends null rather than an empty array.
                    command.SetParameter("V_PARAMETERS", string.IsNullOrEmpty(webResponseModel.Parameters) ? null : Encoding.Unicode.GetBytes(webResponseModel.Parameters));
                    command.ExecuteNonQuery();
                    // The output value is read only after ExecuteNonQuery, because the call is
                    // what fills it. A missing or non-numeric value makes the parse throw, which
                    // lands in the catch and leaves Id unchanged.
                    webResponseModel.Id = int.Parse(command.GetParameterValue("V_ID").ToString());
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
