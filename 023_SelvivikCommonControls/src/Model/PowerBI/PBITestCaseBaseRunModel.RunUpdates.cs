/*
 * Writes Power BI test-case run results to a repository or workschema database through stored
 * procedures, and starts the procedure that runs a run's difference queries. Each static method
 * takes the same path: register a repository with DBManager, look up its Database by Display_name,
 * fill the procedure's parameters from a run model, execute it, then close the command. Run-level
 * ids, status and times come from the model's grandparent (Parent.Parent). Item-level ids and
 * queries come from the model itself, so the two-level Parent chain must be set before any call.
 * Any exception, including a failed int.Parse, is logged and swallowed, so callers get no signal
 * that a write failed.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Newtonsoft.Json;
using System;
using System.Text;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBITestCaseBaseRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Link to the enclosing run model. The methods below read run-level values two levels up
        /// (Parent.Parent), and SaveDataStoreItem_Run reads parent ids one level up, so a null link
        /// at either level throws inside the try and the write is skipped.
        /// </summary>
        public PBITestCaseBaseRunModel Parent { get; set; }
        /// <summary>
        /// Held as a string. When read from the grandparent it goes through int.Parse and must be a
        /// decimal integer such as "42". When read from the item itself it is passed to the
        /// procedures unparsed.
        /// </summary>
        public string Test_CaseId { get; set; }
        /// <summary>
        /// Follows the same rule as Test_CaseId: it is parsed as an integer at grandparent level
        /// and passed as text at item level.
        /// </summary>
        public string Tc_RunId { get; set; }

        /// <summary>
        /// Sent to the procedure as the enum's integer value, so changing the enum's member values
        /// changes what gets stored.
        /// </summary>
        public RunStatus RunStatus { get; set; }
        /// <summary>
        /// SaveDataStoreItem_Run stores this as the member's name through ToString, so renaming a
        /// member changes the stored text.
        /// </summary>
        public BIModelType ModelType { get; set; }
        /// <summary>
        /// Nullable. StartTime and EndTime are read from the grandparent and handed to the
        /// procedure without conversion.
        /// </summary>
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// The difference-query method uses this for the fallback repository
        /// (Model.BIModel.Repository) and for the test case id (Model.Parent.Parent).
        /// </summary>
        public PBITestCaseBase Model { get; set; }

        /// <summary>
        /// Each of the six query texts below is sent as UTF-8 bytes when non-empty, otherwise as
        /// null. An empty string and a missing query are therefore stored the same way.
        /// </summary>
        public string Only_In_Src_Query { get; set; }
        public string Only_In_Target_Query { get; set; }
        public string Data_Diff_Query { get; set; }
        public string Matched_Data_Query { get; set; }
        public string DuplicateQuerySource { get; set; }
        public string DuplicateQueryTarget { get; set; }
        /// <summary>
        /// Like RunStatus, this is stored as its integer enum value.
        /// </summary>
        public RunStatus final_runStatus { get; set; }

        //Update TestCaseRun model to repository DB
        public static void UpdateTestCase_Run(PBITestCaseBaseRunModel tcModel, BIModel bIModel, TestPlan testPlan)
        {
            try
            {
                // Runs before anything else, because int.Parse and the parameter values below
                // depend on the current culture.
                ConfigurationHelper.SetCultureSettings();
                // The database must be registered before the lookup on the next line, which
                // indexes Databases by the same repository's Display_name.
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];
                // The using block disposes the command even when ExecuteNonQuery throws. DB.Close
                // is reached only on the success path.
                using (var command = DB.CreateProcedure(database, "UPDATE_POWERBI_TESTCASE_RUN"))
                {
                    // Every scalar value here comes from the grandparent, not from tcModel. A
                    // non-numeric or null Tc_RunId makes int.Parse throw, and the catch below logs
                    // it without writing anything.
                    command.SetParameter("V_TC_RUN_ID", int.Parse(tcModel.Parent.Parent.Tc_RunId));
                    command.SetParameter("V_RUN_STATUS", (int)tcModel.Parent.Parent.RunStatus);
                    command.SetParameter("V_FINAL_RUN_STATUS", (int)tcModel.Parent.Parent.final_runStatus);
                    command.SetParameter("V_START_TIME", tcModel.Parent.Parent.StartTime);
                    command.SetParameter("V_END_TIME", tcModel.Parent.Parent.EndTime);
                    // Only the JSON is built from tcModel itself. TypeNameHandling.Auto adds a
                    // $type entry wherever a value's runtime type differs from its declared type,
                    // so derived types can be restored. Parent and Model are public and carry no
                    // ignore attribute, so they are serialized as part of the JSON.
                    string serializedModel = JsonConvert.SerializeObject(tcModel, new JsonSerializerSettings
                    {
                        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                        TypeNameHandling = TypeNameHandling.Auto
                    });
                    command.SetParameter("V_TCJSON", serializedModel);

                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller cannot tell whether the
                // row was updated.
                Logger4Net.WriteException(ex);
            }
        }

        //Update TestCaseRun Visual info to repository DB
        public static void UpdateTestCase_Run_Visual(PBITestCaseBaseRunModel tcModel, BIModel bIModel, TestPlan testPlan)
        {
            try
            {
                // Applies the same sequence as UpdateTestCase_Run, but sends the six query texts
                // through a different procedure.
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(bIModel.Repository);
                Database database = DBManager.Databases[bIModel.Repository.Display_name];
                using (var command = DB.CreateProcedure(database, "UPDATE_POWERBI_DATA_RUN"))
                {
                    // The run-level ids are parsed to int from the grandparent. The item's own ids
                    // on the following lines are sent as strings.
                    command.SetParameter("V_TC_ID", int.Parse(tcModel.Parent.Parent.Test_CaseId));
                    command.SetParameter("V_TC_RUN_ID", int.Parse(tcModel.Parent.Parent.Tc_RunId));

                    command.SetParameter("V_ID", tcModel.Test_CaseId);
                    command.SetParameter("V_RUN_ID", tcModel.Tc_RunId);

                    // A non-empty query becomes a byte array: for example, "SELECT 1" becomes 8
                    // bytes. Null or "" becomes null, and the same rule repeats for the other five
                    // queries.
                    if (!string.IsNullOrEmpty(tcModel.Only_In_Src_Query))
                    {
                        byte[] onlyInSourceData = UTF8Encoding.UTF8.GetBytes(tcModel.Only_In_Src_Query);
                        command.SetParameter("V_ONLY_A_QUERY", onlyInSourceData);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_A_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.Only_In_Target_Query))
                    {
                        byte[] onlyInTargetData = UTF8Encoding.UTF8.GetBytes(tcModel.Only_In_Target_Query);
                        command.SetParameter("V_ONLY_B_QUERY", onlyInTargetData);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_B_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.Matched_Data_Query))
                    {
                        byte[] matchedData = UTF8Encoding.UTF8.GetBytes(tcModel.Matched_Data_Query);
                        command.SetParameter("V_MATCHED_QUERY", matchedData);
                    }
                    else
                    {
                        command.SetParameter("V_MATCHED_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.Data_Diff_Query))
                    {
                        byte[] dataDiffData = UTF8Encoding.UTF8.GetBytes(tcModel.Data_Diff_Query);
                        command.SetParameter("V_DIFF_QUERY", dataDiffData);
                    }
                    else
                    {
                        command.SetParameter("V_DIFF_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.DuplicateQuerySource))
                    {
                        byte[] duplicateQuerySource = UTF8Encoding.UTF8.GetBytes(tcModel.DuplicateQuerySource);
                        command.SetParameter("V_DUP_A_QUERY", duplicateQuerySource);
                    }
                    else
                    {
                        command.SetParameter("V_DUP_A_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.DuplicateQueryTarget))
                    {
                        byte[] duplicateQueryTarget = UTF8Encoding.UTF8.GetBytes(tcModel.DuplicateQueryTarget);
                        command.SetParameter("V_DUP_B_QUERY", duplicateQueryTarget);
                    }
                    else
                    {
                        command.SetParameter("V_DUP_B_QUERY", null);
                    }

                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                // Failures here are also swallowed after logging, leaving any earlier writes for
                // the run as they were.
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Saves the query set through a different procedure that also records model type and
        /// parent ids. The target database is the repository currently selected in the shared
        /// TreeModelData instance, not one passed in by the caller.
        /// </summary>
        public static void SaveDataStoreItem_Run(PBITestCaseBaseRunModel tcModel)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // Because the repository comes from a singleton, the data goes to whichever
                // repository is selected when this method runs.
                DBManager.AddDatabase(TreeModelData.Instance.SelectedRepository);
                Database database = DBManager.Databases[TreeModelData.Instance.SelectedRepository.Display_name];
                using (var command = DB.CreateProcedure(database, "SAVE_POWERBI_DATA_RUN"))
                {
                    // The run-level ids come from the grandparent and must parse as integers, as
                    // in the update methods.
                    command.SetParameter("V_TC_ID", int.Parse(tcModel.Parent.Parent.Test_CaseId));
                    command.SetParameter("V_TC_RUN_ID", int.Parse(tcModel.Parent.Parent.Tc_RunId));

                    command.SetParameter("V_ID", tcModel.Test_CaseId);
                    command.SetParameter("V_RUN_ID", tcModel.Tc_RunId);

                    // The model type is stored as its enum member name, for example the text of
                    // ModelType.ToString().
                    command.SetParameter("V_MODEL_TYPE", tcModel.ModelType.ToString());
                    // The parent ids are read from the direct Parent and passed unparsed, so
                    // Parent must be set even though the grandparent is read separately.
                    command.SetParameter("V_PARENT_ID", tcModel.Parent.Test_CaseId);
                    command.SetParameter("V_PARENT_RUN_ID", tcModel.Parent.Tc_RunId);

                    command.SetParameter("V_ID", tcModel.Test_CaseId);
                    command.SetParameter("V_RUN_ID", tcModel.Tc_RunId);

                    // The same non-empty-to-UTF-8, otherwise-null mapping is used as in
                    // UpdateTestCase_Run_Visual, so the two procedures receive byte-identical
                    // query parameters.
                    if (!string.IsNullOrEmpty(tcModel.Only_In_Src_Query))
                    {
                        byte[] onlyInSourceData = UTF8Encoding.UTF8.GetBytes(tcModel.Only_In_Src_Query);
                        command.SetParameter("V_ONLY_A_QUERY", onlyInSourceData);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_A_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.Only_In_Target_Query))
                    {
                        byte[] onlyInTargetData = UTF8Encoding.UTF8.GetBytes(tcModel.Only_In_Target_Query);
                        command.SetParameter("V_ONLY_B_QUERY", onlyInTargetData);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_B_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.Matched_Data_Query))
                    {
                        byte[] matchedData = UTF8Encoding.UTF8.GetBytes(tcModel.Matched_Data_Query);
                        command.SetParameter("V_MATCHED_QUERY", matchedData);
                    }
                    else
                    {
                        command.SetParameter("V_MATCHED_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.Data_Diff_Query))
                    {
                        byte[] dataDiffData = UTF8Encoding.UTF8.GetBytes(tcModel.Data_Diff_Query);
                        command.SetParameter("V_DIFF_QUERY", dataDiffData);
                    }
                    else
                    {
                        command.SetParameter("V_DIFF_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.DuplicateQuerySource))
                    {
                        byte[] duplicateQuerySource = UTF8Encoding.UTF8.GetBytes(tcModel.DuplicateQuerySource);
                        command.SetParameter("V_DUP_A_QUERY", duplicateQuerySource);
                    }
                    else
                    {
                        command.SetParameter("V_DUP_A_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.DuplicateQueryTarget))
                    {
                        byte[] duplicateQueryTarget = UTF8Encoding.UTF8.GetBytes(tcModel.DuplicateQueryTarget);
                        command.SetParameter("V_DUP_B_QUERY", duplicateQueryTarget);
                    }
                    else
                    {
                        command.SetParameter("V_DUP_B_QUERY", null);
                    }

                    // A single ExecuteNonQuery carries all parameters, so either the whole call
                    // reaches the procedure or, on an exception, none of it does.
                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        //Execute the difference queries for a run
        public static void ExceuteDifferenceQueries_PowerBI_Workschema(TestPlan testPlan, PBITestCaseBaseRunModel runModel, int rowscount, WorkschemaModel workschema)
        {
            try
            {
                // Sets culture first, as the other repository methods do, before the id parsing
                // below.
                ConfigurationHelper.SetCultureSettings();
                // With no workschema the queries run in the repository of the run's connection.
                Repository repository = (Repository)workschema ?? runModel.Model.BIModel.Repository;
                // Whichever repository was chosen above is registered and then looked up by its
                // own Display_name.
                DBManager.AddDatabase(repository);
                Database database = DBManager.Databases[repository.Display_name];
                // Only ids and a row count are sent. The queries themselves are run inside this
                // procedure, not in this code.
                using (var command = DB.CreateProcedure(database, "PROC_EXECUTE_POWERBI_QUERIES_POWERBI"))
                {
                    // The test case id is taken from Model.Parent.Parent, while the run id is
                    // taken from the run model's own Parent.Parent. Both chains must be populated.
                    command.SetParameter("V_TC_ID", int.Parse(runModel.Model.Parent.Parent.Test_CaseId));
                    command.SetParameter("V_TC_RUN_ID", int.Parse(runModel.Parent.Parent.Tc_RunId));

                    // The item-level ids are passed as strings without parsing.
                    command.SetParameter("V_ID", runModel.Test_CaseId);
                    command.SetParameter("V_RUN_ID", runModel.Tc_RunId);

                    // The row count is passed as given, with no range check in this method.
                    command.SetParameter("V_RowsCount", rowscount);

                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                // A failed execution is logged and swallowed, so the caller continues as if the
                // queries had run.
                Logger4Net.WriteException(ex);
            }
        }

        //Update TestCaseRun Visual info to workschema
        public static void UpdateTestCase_Run_Visual_Workschema(PBITestCaseBaseRunModel tcModel, BIModel bIModel, TestPlan testPlan, WorkschemaModel workschema)
        {
            try
            {
                // Targets the workschema only, with no fallback to the BI model's repository as in
                // the difference-query method. Unlike the other methods, it does not call
                // SetCultureSettings first.
                DBManager.AddDatabase((Repository)workschema);
                DBManager.AddDatabase((Repository)workschema);
                Database database = DBManager.Databases[((Repository)workschema).Display_name];
                // Uses the same procedure and parameter set as UpdateTestCase_Run_Visual, but
                // executes against the workschema's database.
                using (var command = DB.CreateProcedure(database, "UPDATE_POWERBI_DATA_RUN"))
                {
                    // The ids follow the same rule: the grandparent's values are parsed to int,
                    // and the item's own values are sent as strings.
                    command.SetParameter("V_TC_ID", int.Parse(tcModel.Parent.Parent.Test_CaseId));
                    command.SetParameter("V_TC_RUN_ID", int.Parse(tcModel.Parent.Parent.Tc_RunId));

                    command.SetParameter("V_ID", tcModel.Test_CaseId);
                    command.SetParameter("V_RUN_ID", tcModel.Tc_RunId);

                    // Each of the six query texts gets the same byte-or-null mapping as the
                    // repository version.
                    if (!string.IsNullOrEmpty(tcModel.Only_In_Src_Query))
                    {
                        byte[] onlyInSourceData = UTF8Encoding.UTF8.GetBytes(tcModel.Only_In_Src_Query);
                        command.SetParameter("V_ONLY_A_QUERY", onlyInSourceData);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_A_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.Only_In_Target_Query))
                    {
                        byte[] onlyInTargetData = UTF8Encoding.UTF8.GetBytes(tcModel.Only_In_Target_Query);
                        command.SetParameter("V_ONLY_B_QUERY", onlyInTargetData);
                    }
                    else
                    {
                        command.SetParameter("V_ONLY_B_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.Matched_Data_Query))
                    {
                        byte[] matchedData = UTF8Encoding.UTF8.GetBytes(tcModel.Matched_Data_Query);
                        command.SetParameter("V_MATCHED_QUERY", matchedData);
                    }
                    else
                    {
                        command.SetParameter("V_MATCHED_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.Data_Diff_Query))
                    {
                        byte[] dataDiffData = UTF8Encoding.UTF8.GetBytes(tcModel.Data_Diff_Query);
                        command.SetParameter("V_DIFF_QUERY", dataDiffData);
                    }
                    else
                    {
                        command.SetParameter("V_DIFF_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.DuplicateQuerySource))
                    {
                        byte[] duplicateQuerySource = UTF8Encoding.UTF8.GetBytes(tcModel.DuplicateQuerySource);
                        command.SetParameter("V_DUP_A_QUERY", duplicateQuerySource);
                    }
                    else
                    {
                        command.SetParameter("V_DUP_A_QUERY", null);
                    }

                    if (!string.IsNullOrEmpty(tcModel.DuplicateQueryTarget))
                    {
                        byte[] duplicateQueryTarget = UTF8Encoding.UTF8.GetBytes(tcModel.DuplicateQueryTarget);
                        command.SetParameter("V_DUP_B_QUERY", duplicateQueryTarget);
                    }
                    else
                    {
                        command.SetParameter("V_DUP_B_QUERY", null);
                    }

                    command.ExecuteNonQuery();
                    DB.Close(command);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, matching the other methods in this class.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
