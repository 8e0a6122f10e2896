/*
 * Turns the selected columns of a subject area tree into logical SELECT statements. It saves run,
 * step-log and test-case records through DBHelper on thread-pool or parallel threads, converts a
 * result XML into a DataTable, and opens modal windows that show queries and results. The query
 * builders read Test_Plan.BIModel.ModelVersion and Settings to choose the name form and the row
 * limit. SaveRunData refills the shared Log_Rows list from CurrentStep before saving it, and it
 * reads Test_Plan and CurrentStep when the task runs. The view actions take a SubjectAreaRunItem
 * command parameter and pass it on to ViewXml or ShowData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Timers;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.CommonControls.Model.SubjectArea;
using ASub = Selvivik.CommonControls.Model.SubjectArea;
using VSub = Selvivik.CommonControls.Views;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        private Visibility _IsRunVisibility = Visibility.Collapsed;
        private TestPlan _testPlan = new TestPlan();
        private bool _isRunEnable = true;

        private ASub.SubjectAreaItemCollection _SubjectArea_Collection = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItemCollection();

        private string alm_status = "";

        private string alm_Message = "";

        private string alm_run_Id = "";

        #region create logical query

        /// <summary>
        /// Builds one logical query over the selected children of Dimension_item, plus one fact
        /// column when each_fact is given, all taken from the run's subject area. Example for a
        /// model that is not Eleven_G, with subject area Sales, dimension Time, selected Year, and
        /// fact Revenue in table Facts under folder F: Select "Sales"."Time"."Year"
        /// s_0,"F"."Facts"."Revenue"  s_1 FROM "Sales" . Returns an empty string when the run has
        /// no subject area or no child is selected.
        /// </summary>
        private string CreateSingleDimensiontoSingleFactTableLogicalQuery(Selvivik.CommonControls.Model.SubjectArea.SubjectAreaRunItem run_item, Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem Dimension_item, Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem each_fact, Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem fact_item)
        {
            string Logicalquery = string.Empty;
            try
            {
                // Only children flagged Is_Selected become columns, in the order the Children
                // collection yields them.
                Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItemCollection selecteddimensions = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItemCollection(Dimension_item.Children.Where(r => r.Is_Selected == true));

                // Both conditions must hold. With no selected dimension column nothing is built,
                // even when each_fact is set, and the empty string is returned.
                if (run_item.SubjectArea_Item != null && selecteddimensions.Count > 0)
                {
                    string subjectareaname = run_item.SubjectArea_Item.SubjectArea_Name;
                    string dimensionname = Dimension_item.SubjectArea_Name;

                    // Strips one leading and one trailing double quote, so a name given as "Sales"
                    // with quotes becomes Sales and the quotes added below are not doubled.
                    if (subjectareaname.Trim().StartsWith("\""))
                    {
                        subjectareaname = subjectareaname.Substring(1, subjectareaname.Length - 1);
                    }
                    if (subjectareaname.Trim().EndsWith("\""))
                    {
                        subjectareaname = subjectareaname.Substring(0, (subjectareaname.Length - 1));
                    }
                    if (dimensionname.Trim().StartsWith("\""))
                    {
                        dimensionname = dimensionname.Substring(1, dimensionname.Length - 1);
                    }
                    if (dimensionname.Trim().EndsWith("\""))
                    {
                        dimensionname = dimensionname.Substring(0, (dimensionname.Length - 1));
                    }

                    // Records that at least one dimension column was written; only then is the
                    // column list wrapped in Select ... FROM.
                    bool selected = false;

                    // Numbers the aliases s_0, s_1 and so on across dimension and fact columns, so
                    // every selected expression gets its own alias.
                    int i = 0;

                    foreach (Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem item in selecteddimensions)
                    {
                        string itemname = item.SubjectArea_Name;
                        if (itemname.Trim().StartsWith("\""))
                        {
                            itemname = itemname.Substring(1, itemname.Length - 1);
                        }
                        if (itemname.Trim().EndsWith("\""))
                        {
                            itemname = itemname.Substring(0, (itemname.Length - 1));
                        }
                        // Eleven_G uses two-part names, "dimension"."column"; any other version
                        // puts the subject area in front for a three-part name. Each entry ends
                        // with a comma that is trimmed after the loop.
                        if (Test_Plan.BIModel.ModelVersion == BIModelVersion.Eleven_G)
                        {
                            Logicalquery = Logicalquery + "\"" + dimensionname + "\".\"" + itemname + "\"  s_" + i + ",";
                        }
                        else
                        {
                            Logicalquery = Logicalquery + "\"" + subjectareaname + "\".\"" + dimensionname + "\".\"" + itemname + "\"  s_" + i + ",";
                        }
                        i = i + 1;
                        selected = true;
                    }

                    // each_fact is the fact column, fact_item its table and fact_item's parent its
                    // folder, so fact_item needs a Parent whenever each_fact is not null.
                    if (each_fact != null)
                    {
                        string fact_folder_name = fact_item.Parent.SubjectArea_Name;
                        string fact_table_name = fact_item.SubjectArea_Name;
                        string fact_column_name = each_fact.SubjectArea_Name;
                        if (fact_folder_name.Trim().StartsWith("\""))
                        {
                            fact_folder_name = fact_folder_name.Substring(1, fact_folder_name.Length - 1);
                        }
                        if (fact_folder_name.Trim().EndsWith("\""))
                        {
                            fact_folder_name = fact_folder_name.Substring(0, (fact_folder_name.Length - 1));
                        }
                        if (fact_table_name.Trim().StartsWith("\""))
                        {
                            fact_table_name = fact_table_name.Substring(1, fact_table_name.Length - 1);
                        }
                        if (fact_table_name.Trim().EndsWith("\""))
                        {
                            fact_table_name = fact_table_name.Substring(0, (fact_table_name.Length - 1));
                        }
                        if (fact_column_name.Trim().StartsWith("\""))
                        {
                            fact_column_name = fact_column_name.Substring(1, fact_column_name.Length - 1);
                        }
                        if (fact_column_name.Trim().EndsWith("\""))
                        {
                            fact_column_name = fact_column_name.Substring(0, (fact_column_name.Length - 1));
                        }
                        // Same two-part versus three-part rule as for dimension columns, with the
                        // fact folder in place of the subject area.
                        if (Test_Plan.BIModel.ModelVersion == BIModelVersion.Eleven_G)
                        {
                            Logicalquery = Logicalquery + "\"" + fact_table_name + "\".\"" + fact_column_name + "\"  s_" + i + ",";
                        }
                        else
                        {
                            Logicalquery = Logicalquery + "\"" + fact_folder_name + "\".\"" + fact_table_name + "\".\"" + fact_column_name + "\"  s_" + i + ",";
                        }
                        i = i + 1;
                    }

                    // Removes the comma left by the last column, then wraps the list; the FROM
                    // clause names the unquoted subject area wrapped in quotes again.
                    if (selected == true)
                    {
                        if (Logicalquery.EndsWith(","))
                        {
                            Logicalquery = Logicalquery.Substring(0, (Logicalquery.Length - 1));
                        }
                        Logicalquery = "Select " + Logicalquery + " FROM \"" + subjectareaname + "\" ";
                        // The row limit is added only for Twelve_C when Settings.Limit_Rows is on;
                        // for example, NO_OF_Rows 100 appends FETCH FIRST 100 ROWS ONLY. Other
                        // versions get no limit.
                        if (Test_Plan.BIModel.ModelVersion == BIModelVersion.Twelve_C && Settings.Limit_Rows)
                        {
                            Logicalquery = Logicalquery + "FETCH FIRST " + Settings.NO_OF_Rows + " ROWS ONLY";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure, such as a null name, is logged, and the string built so far is
                // returned instead of an exception.
                Logger4Net.WriteException(ex);
            }
            return Logicalquery;
        }

        /// <summary>
        /// Builds a query from the selected children of one item alone, with no fact column; the
        /// item's name takes the middle place of each three-part name. With subject area Sales,
        /// item Revenue Facts and selected Amount, a model that is not Eleven_G gives Select
        /// "Sales"."Revenue Facts"."Amount"  s_0 FROM "Sales" . With nothing selected the result is
        /// empty.
        /// </summary>
        private string CreateFactsOnlyLogicalQuery(Selvivik.CommonControls.Model.SubjectArea.SubjectAreaRunItem run_item, Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem item)
        {
            String Logicalquery = string.Empty;
            try
            {
                Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItemCollection selecteddimensions = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItemCollection(item.Children.Where(r => r.Is_Selected == true));
                // There is no count check here, unlike the dimension-and-fact builder; an empty
                // selection leaves selected false and the result empty.
                if (run_item.SubjectArea_Item != null)
                {
                    string subjectareaname = run_item.SubjectArea_Item.SubjectArea_Name;
                    string dimensionname = item.SubjectArea_Name;
                    if (subjectareaname.Trim().StartsWith("\""))
                    {
                        subjectareaname = subjectareaname.Substring(1, subjectareaname.Length - 1);
                    }
                    if (subjectareaname.Trim().EndsWith("\""))
                    {
                        subjectareaname = subjectareaname.Substring(0, (subjectareaname.Length - 1));
                    }
                    if (dimensionname.Trim().StartsWith("\""))
                    {
                        dimensionname = dimensionname.Substring(1, dimensionname.Length - 1);
                    }
                    if (dimensionname.Trim().EndsWith("\""))
                    {
                        dimensionname = dimensionname.Substring(0, (dimensionname.Length - 1));
                    }

                    bool selected = false;

                    int i = 0;

                    foreach (ASub.SubjectAreaItem dimensionitem in selecteddimensions)
                    {
                        string dimensionitemname = dimensionitem.SubjectArea_Name;
                        if (dimensionitemname.Trim().StartsWith("\""))
                        {
                            dimensionitemname = dimensionitemname.Substring(1, dimensionitemname.Length - 1);
                        }
                        if (dimensionitemname.Trim().EndsWith("\""))
                        {
                            dimensionitemname = dimensionitemname.Substring(0, (dimensionitemname.Length - 1));
                        }
                        // Same naming rule: two-part names under Eleven_G, three-part names
                        // otherwise, with aliases numbered from s_0.
                        if (Test_Plan.BIModel.ModelVersion == BIModelVersion.Eleven_G)
                        {
                            Logicalquery = Logicalquery + "\"" + dimensionname + "\".\"" + dimensionitemname + "\"  s_" + i + ",";
                        }
                        else
                        {
                            Logicalquery = Logicalquery + "\"" + subjectareaname + "\".\"" + dimensionname + "\".\"" + dimensionitemname + "\"  s_" + i + ",";
                        }
                        i = i + 1;
                        selected = true;
                    }
                    if (selected == true)
                    {
                        if (Logicalquery.EndsWith(","))
                        {
                            Logicalquery = Logicalquery.Substring(0, (Logicalquery.Length - 1));
                        }
                        Logicalquery = "Select " + Logicalquery + " FROM \"" + subjectareaname + "\" ";
                        // Same row-limit rule as the other builders: only for Twelve_C with
                        // Settings.Limit_Rows on.
                        if (Test_Plan.BIModel.ModelVersion == BIModelVersion.Twelve_C && Settings.Limit_Rows)
                        {
                            Logicalquery = Logicalquery + "FETCH FIRST " + Settings.NO_OF_Rows + " ROWS ONLY";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, and whatever string was built so far is returned.
                Logger4Net.WriteException(ex);
            }
            return Logicalquery;
        }

        /// <summary>
        /// Builds the same shape of query as CreateFactsOnlyLogicalQuery, here over the selected
        /// attributes of one dimension item. There is one column per selected child, aliased from
        /// s_0 upward, selected FROM the run's subject area. Returns the empty string when the run
        /// has no subject area or no child is selected.
        /// </summary>
        private string CreateDimensionAttributesOnlyLogicalQuery(Selvivik.CommonControls.Model.SubjectArea.SubjectAreaRunItem run_item, Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItem item)
        {
            String Logicalquery = string.Empty;
            try
            {
                Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItemCollection selecteddimensions = new Selvivik.CommonControls.Model.SubjectArea.SubjectAreaItemCollection(item.Children.Where(r => r.Is_Selected == true));
                if (run_item.SubjectArea_Item != null)
                {
                    string subjectareaname = run_item.SubjectArea_Item.SubjectArea_Name;
                    string dimensionname = item.SubjectArea_Name;
                    if (subjectareaname.Trim().StartsWith("\""))
                    {
                        subjectareaname = subjectareaname.Substring(1, subjectareaname.Length - 1);
                    }
                    if (subjectareaname.Trim().EndsWith("\""))
                    {
                        subjectareaname = subjectareaname.Substring(0, (subjectareaname.Length - 1));
                    }
                    if (dimensionname.Trim().StartsWith("\""))
                    {
                        dimensionname = dimensionname.Substring(1, dimensionname.Length - 1);
                    }
                    if (dimensionname.Trim().EndsWith("\""))
                    {
                        dimensionname = dimensionname.Substring(0, (dimensionname.Length - 1));
                    }

                    bool selected = false;

                    int i = 0;

                    foreach (ASub.SubjectAreaItem dimensionitem in selecteddimensions)
                    {
                        string dimensionitemname = dimensionitem.SubjectArea_Name;
                        if (dimensionitemname.Trim().StartsWith("\""))
                        {
                            dimensionitemname = dimensionitemname.Substring(1, dimensionitemname.Length - 1);
                        }
                        if (dimensionitemname.Trim().EndsWith("\""))
                        {
                            dimensionitemname = dimensionitemname.Substring(0, (dimensionitemname.Length - 1));
                        }
                        // Eleven_G gets "dimension"."attribute"; other versions get the three-part
                        // name that starts with the subject area.
                        if (Test_Plan.BIModel.ModelVersion == BIModelVersion.Eleven_G)
                        {
                            Logicalquery = Logicalquery + "\"" + dimensionname + "\".\"" + dimensionitemname + "\"  s_" + i + ",";
                        }
                        else
                        {
                            Logicalquery = Logicalquery + "\"" + subjectareaname + "\".\"" + dimensionname + "\".\"" + dimensionitemname + "\"  s_" + i + ",";
                        }
                        i = i + 1;
                        selected = true;
                    }
                    if (selected == true)
                    {
                        if (Logicalquery.EndsWith(","))
                        {
                            Logicalquery = Logicalquery.Substring(0, (Logicalquery.Length - 1));
                        }
                        Logicalquery = "Select " + Logicalquery + " FROM \"" + subjectareaname + "\" ";
                        // A row limit is added only for Twelve_C with Settings.Limit_Rows on.
                        if (Test_Plan.BIModel.ModelVersion == BIModelVersion.Twelve_C && Settings.Limit_Rows)
                        {
                            Logicalquery = Logicalquery + "FETCH FIRST " + Settings.NO_OF_Rows + " ROWS ONLY";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged, and the partial string is returned to the caller.
                Logger4Net.WriteException(ex);
            }
            return Logicalquery;
        }

        #endregion

        /// <summary>
        /// Reports whether cancellation has been requested on Task_Canceller, and returns false
        /// when no canceller exists, so callers can poll before one is created.
        /// </summary>
        private bool VerifyCancellationToken()
        {
            bool result = false;
            if (Task_Canceller != null)
            {
                return Task_Canceller.IsCancellationRequested;
            }

            return result;
        }

        /// <summary>
        /// Saves the finished step on a thread-pool thread: it stores the run, writes the step's
        /// log entries, updates the test plan status and, when ALM is configured, sends pass or
        /// fail status. Everything sits in one try block, so the first failure skips the remaining
        /// steps and is only logged; the closing info message is written either way.
        /// </summary>
        private async Task SaveRunData(int currentRunId, BIModel bi_model)
        {
            await Task.Run(() =>
            {
                try
                {
                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Started Saving Result at RUN Level");

                    if (Test_Plan != null)
                    {
                        // When the model's predefined tags are found, they overwrite the release
                        // and environment name on Test_Plan.BIModel before SaveRun, so the saved
                        // run carries them.
                        BIModelPredefinedTags bitags = DBHelper.FetchBIModelPredefinedTagsByBIModelId(Test_Plan.BIModel.Id);
                        if (bitags != null)
                        {
                            Test_Plan.BIModel.OBIEEProductName = bitags.Release;
                            Test_Plan.BIModel.Environment = bitags.Environment_Name;
                        }

                        DBHelper.SaveRun(Test_Plan, CurrentStep);
                    }

                    // Log_Rows is a shared list; clearing it first means only the current step's
                    // entries are saved, not those left from an earlier call.
                    Log_Rows.Clear();

                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Started adding Log Rows for CurrentStep");

                    if (CurrentStep != null)
                    {
                        if (CurrentStep.LogList.Count > 0)
                        {
                            ProgressBarItem step = CurrentStep;
                            if (step != null)
                            {
                                if (Test_Plan != null)
                                {
                                    // Creates one Log_Row per log entry, stamped with the plan's
                                    // RUNID, the step id as an int and the model's user name.
                                    // LogTime keeps the entry's own timestamp, while CreatedTime
                                    // is the save time.
                                    foreach (var item in CurrentStep.LogList)
                                    {
                                        Log_Row row = new Log_Row();
                                        row.RunID = Test_Plan.RUNID;
                                        row.StepID = Convert.ToInt32(step.Step_ID);
                                        row.StepRun = step.StepRun;
                                        row.LogMessage = item.Message;
                                        row.LogLevel = item.Level.ToString();
                                        row.LogTime = item.Timestamp;
                                        row.CreatedBy = Test_Plan.BIModel.UserName;
                                        row.CreatedTime = DateTime.Now;
                                        Log_Rows.Add(row);
                                    }
                                }
                            }

                        }
                    }

                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Ended adding Log Rows for CurrentStep");

                    // The database call is skipped when the step logged nothing.
                    if (Log_Rows != null && Log_Rows.Count > 0)
                    {
                        DBHelper.SaveLogRow(Test_Plan, Log_Rows);
                    }

                    if (Test_Plan != null)
                    {
                        // Three statuses are written by explicit name; every other value is stored
                        // as its enum name. CurrentStep is read here without a null check, so a
                        // null step ends the save at this point through the catch.
                        switch (CurrentStep.Status)
                        {
                            case Status.Not_Started: Test_Plan.Status = "Not_Started"; break;
                            case Status.Running: Test_Plan.Status = "Running"; break;
                            case Status.Submitted: Test_Plan.Status = "Submitted"; break;
                            default: Test_Plan.Status = CurrentStep.Status.ToString(); break;
                        }
                        DBHelper.UpdateTestPlanRunData(Test_Plan);
                    }

                    if (Test_Plan != null)
                    {
                        // The ALM update needs an ALM server and the scheduler flag on the
                        // execution flow of type INITIAL. First throws when no such flow exists,
                        // and that exception is caught and logged below.
                        if (!string.IsNullOrEmpty(Test_Plan.BIModel.Alm_Server) && Test_Plan.ExecutionFlowList.First(r => r.Type == "INITIAL").Actions.Alm_Actions.IsAlmScheduler)
                        {
                            // The update also requires the test lab to be enabled, the ALM flag to
                            // be set and a non-empty test set name. The test set is passed along
                            // with the model's ALM connection settings.
                            if (BIModelTestPlanHelper.IsTestLabEnabled() && Test_Plan.ExecutionFlowList.First(r => r.Type == "INITIAL").Actions.Alm_Actions.IsAlmFlag && !string.IsNullOrEmpty(Test_Plan.ExecutionFlowList.First(r => r.Type == "INITIAL").Actions.Alm_Actions.AlmTestSet))
                            {
                                ALM_Pass_Fail_Status_Updation(Test_Plan.ExecutionFlowList.First(r => r.Type == "INITIAL").Actions.Alm_Actions.AlmTestSet, Test_Plan.BIModel.Alm_Server, Test_Plan.BIModel.Alm_User, Test_Plan.BIModel.Alm_Password, Test_Plan.BIModel.Alm_Domain, Test_Plan.BIModel.Alm_Project);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Selvivik.Common.Logging.Logger4Net.WriteError(ex);
                }

                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Saved Result at TestPlan Closing Event");
            });
        }
        /// <summary>
        /// Updates the run configuration status from the current step on a thread-pool thread.
        /// There is no catch, so a failure, including a null CurrentStep, faults the returned task
        /// and reaches whoever awaits it.
        /// </summary>
        private async Task SaveTestPlanData()
        {
            await Task.Run(() =>
            {
                ProgressBarItem step = CurrentStep;
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Updating RUN_BI_Configurations Status");

                // The status is written only while started test cases are not fewer than completed
                // ones. For example, 5 started and 5 completed writes it; 4 started and 5
                // completed does not.
                if (step.TestCasesStarted >= step.TestCasesCompleted)
                {
                    if (Test_Plan != null)
                    {
                        DBHelper.UpdateRunConfigStatus(Test_Plan, CurrentStep.Status);
                    }
                }

                // This message is logged even when the update above was skipped.
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Info, "Updated RUN_BI_Configurations Status = " + CurrentStep.Status.ToString() + " time : " + DateTime.Now.ToString());

            });
        }


        /// <summary>
        /// Converts a result XML into a DataTable named Results. The first child of the root
        /// describes the columns, and every later child is one row whose child elements are matched
        /// to columns by element name. Errors are logged and the table as filled so far is
        /// returned, so a malformed document gives an empty or partial table rather than an
        /// exception.
        /// </summary>
        private static DataTable GetQueryResultTable(string resultsxml)
        {

            Dictionary<string, string> dictest = new Dictionary<string, string>();
            DataTable results_table = new DataTable("Results");

            DataRow newrow = null;

            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(resultsxml);
                // The document is written to a uniquely named file under the TEMP folder of the
                // application directory and read back; the folder is created on first use.
                string appPath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                if (!Directory.Exists(appPath))
                {
                    Directory.CreateDirectory(appPath);
                }
                string strfilepath = Path.Combine(appPath, Guid.NewGuid() + ".xml").ToString();
                xmldoc.Save(strfilepath);
                XmlDocument xmldoctest = new XmlDocument();
                xmldoctest.Load(strfilepath);

                int count = 0;

                foreach (XmlNode child in xmldoctest.DocumentElement.ChildNodes)
                {
                    newrow = results_table.NewRow();
                    XmlNode node = child;
                    count = count + 1;
                    // Only the first child is read as the column description; its column
                    // definitions sit at the first child of its first child.
                    if (count == 1)
                    {
                        XmlNodeList childlist = node.ChildNodes[0].ChildNodes[0].ChildNodes;
                        foreach (XmlNode subchild in childlist)
                        {
                            string xmlattrname = string.Empty;
                            string xmlattrname_tableheading = string.Empty;
                            string xmlattrname_columnheading = string.Empty;
                            string xmlattr = string.Empty;
                            bool iscolumnheading = false;
                            // Attribute names are matched here without regard to case, but the
                            // values are read with the exact spellings name, saw-sql:tableHeading
                            // and saw-sql:columnHeading.
                            foreach (XmlAttribute attrib in subchild.Attributes)
                            {
                                if (attrib.Name.ToLower().Trim() == "name")
                                {
                                    xmlattrname = subchild.Attributes["name"].Value;
                                }
                                else if (attrib.Name.ToLower().Trim() == "saw-sql:tableheading")
                                {
                                    xmlattrname_tableheading = subchild.Attributes["saw-sql:tableHeading"].Value;
                                }
                                else if (attrib.Name.ToLower().Trim() == "saw-sql:columnheading")
                                {
                                    xmlattrname_columnheading = subchild.Attributes["saw-sql:columnHeading"].Value;
                                    iscolumnheading = true;
                                }
                            }
                            // Caption rule: without a column heading the element's name attribute
                            // is used; with one, the table heading is put in front when present.
                            // For example, tableHeading Time and columnHeading Year give the
                            // column Time.Year.
                            if (iscolumnheading == false)
                            {
                                xmlattr = xmlattrname;
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(xmlattrname_tableheading))
                                {
                                    xmlattr = xmlattrname_tableheading + "." + xmlattrname_columnheading;
                                }
                                else
                                {
                                    xmlattr = xmlattrname_columnheading;
                                }
                            }
                            // Maps the element name to the column caption; a repeated name makes
                            // Add throw, which ends parsing through the outer catch.
                            dictest.Add(xmlattrname, xmlattr);
                        }
                        foreach (KeyValuePair<string, string> item in dictest)
                        {
                            string str = item.Key;
                            string strvalue = item.Value;
                            // Adds one DataColumn per map entry, named by its caption; two entries
                            // with the same caption make Columns.Add throw.
                            results_table.Columns.Add(new DataColumn(strvalue));
                        }
                    }
                    else
                    {
                        // Each child element of a row fills the column its name maps to; an
                        // element missing from the map throws KeyNotFoundException.
                        XmlNodeList rowchildlist = node.ChildNodes;
                        foreach (XmlNode subrowchild in rowchildlist)
                        {
                            string subrowchildname = subrowchild.Name;
                            string subrowchildvalue = string.Empty;
                            // An element with no child nodes leaves the cell as an empty string;
                            // otherwise the value of its first child node, normally its text, is
                            // stored.
                            if (subrowchild.ChildNodes.Count > 0)
                            {
                                subrowchildvalue = subrowchild.ChildNodes[0].Value;
                            }
                            string subrowchildcolname = dictest[subrowchildname];
                            newrow[subrowchildcolname] = subrowchildvalue;
                        }
                        results_table.Rows.Add(newrow);
                    }
                }
                try
                {
                    // The delete has its own catch, so a failed delete is only logged and does not
                    // discard the parsed table.
                    File.Delete(strfilepath);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }


            return results_table;
        }

        #region Export Action

        /// <summary>
        /// Shows the stored result table of the test case passed as the command parameter. A table
        /// with rows opens in ShowData; an empty one raises an alert with message 0xBIV265 and logs
        /// it as an error. Any failure, including a parameter of another type, a null Run_Result or
        /// an exception rethrown by ShowData, shows the 0xBIV296 alert and logs the exception.
        /// </summary>
        private void ViewQueryResultAction(object obj)
        {
            try
            {
                SubjectAreaRunItem selected_test_case = (SubjectAreaRunItem)obj;
                if (selected_test_case != null)
                {
                    DataTable query_result = selected_test_case.Run_Result;

                    if (query_result.Rows.Count > 0)
                    {
                        ShowData(query_result, "Result Data", false);
                    }
                    else
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString() },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV265").ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString() },
                    Header = "Alert",
                    Owner = System.Windows.Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV296").ToString());
                Logger4Net.WriteException(ex);
            }
        }



        /// <summary>
        /// Opens the physical query of the selected test case as plain text through ViewXml. An
        /// empty query shows a "No Data found" alert. A null query throws at ToString and reaches
        /// the catch, which shows the same alert without logging.
        /// </summary>
        private void ViewPhysicalQueryAction(object obj)
        {
            try
            {
                SubjectAreaRunItem selected_test_case = (SubjectAreaRunItem)obj;
                if (selected_test_case != null)
                {
                    String querytext = selected_test_case.Physical_Query.ToString();
                    if (string.IsNullOrEmpty(querytext))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }
                    ViewXml(true, querytext, "Physical Query");
                }
            }
            catch (Exception ex)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Header = "Alert",
                    Content = "No Data found for selected item.",
                    Owner = System.Windows.Application.Current.MainWindow
                });
            }
        }

        /// <summary>
        /// Same flow as ViewPhysicalQueryAction, applied to the logical query text.
        /// </summary>
        private void ViewLogicalQueryAction(object obj)
        {
            try
            {
                SubjectAreaRunItem selected_test_case = (SubjectAreaRunItem)obj;
                if (selected_test_case != null)
                {
                    String querytext = selected_test_case.Logical_Query.ToString();
                    if (string.IsNullOrEmpty(querytext))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Alert",
                            Content = "No Data found for selected item.",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                        return;
                    }
                    ViewXml(true, querytext, "Logical Query");
                }
            }
            catch (Exception ex)
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Header = "Alert",
                    Content = "No Data found for selected item.",
                    Owner = System.Windows.Application.Current.MainWindow
                });
            }
        }

        /// <summary>
        /// Shows a string in a modal window. With isText true, the string goes straight into a
        /// wrapping TextBox inside an 850 by 640 RadWindow that cannot be resized. Otherwise the
        /// string is parsed as XML and shown in a ViewSchemaWindow; if parsing or that window
        /// fails, the inner catch falls back to the text box view. Any other failure is logged.
        /// </summary>
        private void ViewXml(bool isText, string xml, string header)
        {
            try
            {
                ScrollViewer scrollViewer = new ScrollViewer();

                RadWindow resultsWindow = new RadWindow();
                resultsWindow.Header = header;

                resultsWindow.Height = 640;
                resultsWindow.Width = 850;
                resultsWindow.Owner = System.Windows.Application.Current.MainWindow;
                resultsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                resultsWindow.ResizeMode = ResizeMode.NoResize;

                // Text path: the TextBox is 800 by 600, wrapped in a ScrollViewer, and ShowDialog
                // keeps the window modal until it is closed.
                if (isText)
                {
                    TextBox textBlock_Results = new TextBox()
                    {
                        Text = xml,
                        TextWrapping = TextWrapping.Wrap,
                        VerticalContentAlignment = VerticalAlignment.Top,
                        HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                    };

                    textBlock_Results.Height = 600;
                    textBlock_Results.Width = 800;

                    scrollViewer.Content = textBlock_Results;

                    resultsWindow.Content = scrollViewer;
                    resultsWindow.ShowDialog();
                }
                else
                {
                    try
                    {
                        // XML path: the schema window is 800 by 600, centred on the main window
                        // and not resizable.
                        XmlDocument xmldocument = new XmlDocument();
                        xmldocument.LoadXml(xml);
                        VSub.ViewSchemaWindow schemaView = new VSub.ViewSchemaWindow();
                        schemaView.xmlDocument = xmldocument;
                        schemaView.Title = header;
                        schemaView.Height = 600;
                        schemaView.Width = 800;
                        schemaView.Owner = Application.Current.MainWindow;
                        schemaView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        schemaView.ResizeMode = ResizeMode.NoResize;
                        schemaView.ShowDialog();
                    }
                    catch
                    {
                        // Fallback when the string is not valid XML or the schema window throws;
                        // it shows the same text box used by the text path.
                        TextBox textBlock_Results = new TextBox()
                        {
                            Text = xml,
                            TextWrapping = TextWrapping.Wrap,
                            VerticalContentAlignment = VerticalAlignment.Top,
                            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                        };

                        textBlock_Results.Height = 600;
                        textBlock_Results.Width = 800;

                        scrollViewer.Content = textBlock_Results;

                        resultsWindow.Content = scrollViewer;
                        resultsWindow.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Shows a DataTable in a resizable 800 by 600 modal RadWindow through DataDifferencesView,
        /// with both of its labels set to "Query Result"; colorCode is passed on to its data
        /// bindings. Exceptions are rethrown, so the caller's catch decides what the user sees.
        /// </summary>
        private static void ShowData(DataTable diff_table, string header, bool colorCode = false)
        {
            try
            {
                RadWindow resultsWindow = new RadWindow();
                resultsWindow.Header = header;

                resultsWindow.Height = 600;
                resultsWindow.Width = 800;
                resultsWindow.Owner = Application.Current.MainWindow;
                resultsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                resultsWindow.ResizeMode = ResizeMode.CanResize;

                VSub.DataDifferencesView dataDifferencesView = new VSub.DataDifferencesView("Query Result", "Query Result");
                dataDifferencesView.HorizontalAlignment = HorizontalAlignment.Stretch;
                dataDifferencesView.VerticalAlignment = VerticalAlignment.Stretch;
                dataDifferencesView.SetDataBindings(diff_table, colorCode);

                resultsWindow.Content = dataDifferencesView;
                resultsWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion Export Action

        private async void OnTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            
        }

        /// <summary>
        /// Inserts or updates the database record of every selected test case, running the saves in
        /// parallel. The model comes from the current step's SelectedBIUser parameter, and the
        /// degree of parallelism comes from the SaveRecordsInParallel setting.
        /// </summary>
        private void SaveOrUpdateTcRuns()
        {
            BIModel bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);

            int threadCount = 0;
            // A missing or non-numeric setting leaves threadCount at 0, which maps to 1, so
            // records are saved one at a time; for example, "4" allows up to four saves at once.
            // In ParallelOptions, -1 means no limit and lower values throw.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out threadCount);
            ParallelOptions paraOption = new ParallelOptions();
            paraOption.MaxDegreeOfParallelism = threadCount != 0 ? threadCount : 1;
            Parallel.ForEach(SubjectAreaRun_Collection.Where(r => r.Is_Selected == true), paraOption, (runModel) =>
            {
                // A TcRunId of 0 marks a test case not yet stored, so it is inserted; any other id
                // updates the existing record. Exceptions from the body are gathered by
                // Parallel.ForEach and thrown as an AggregateException once the loop ends, and
                // this method has no catch.
                if (runModel.TcRunId == 0)
                {
                    DBHelper.SaveTestCaseRun(runModel, bi_model, Test_Plan);
                }
                else
                {
                    DBHelper.UpdateTestCaseRun(runModel, bi_model, Test_Plan);
                }
            });
        }
    }
}
