using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.SubjectArea;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Stores the plan's subject areas with their selections: a subject area not stored yet
        /// is inserted, a stored one that changed is updated. The plan keeps the stored tree.
        /// </summary>
        public static Task SaveSubjectAreaTestCase(BIModel model, TestPlan testPlan, SubjectAreaItemCollection subjectAreas)
        {
            return Task.Run(() =>
            {
                foreach (SubjectAreaItem item in subjectAreas.ToList())
                {
                    string selection = SelectionXml(item);
                    if (selection != item.Selected_Children_Xml)
                    {
                        item.Selected_Children_Xml = selection;
                        item.Is_Dirty = true;
                    }
                    if (item.Tc_Id == 0)
                    {
                        SaveTestCase(item, model, testPlan);
                        item.Is_Saved = true;
                    }
                    else if (item.Is_Dirty)
                    {
                        UpdateTestCase(item, model, testPlan);
                        item.Is_Dirty = false;
                    }
                }
                testPlan.SubjectArea_Collection = subjectAreas;
            });
        }

        /// <summary>
        /// The selection under a subject area as it is stored: a row a selected table (or fact
        /// folder), holding its selected columns as a table of their own.
        /// </summary>
        public static string SelectionXml(SubjectAreaItem subjectArea)
        {
            DataTable tables = new DataTable("Selected Subject Areas");
            tables.Columns.Add(new DataColumn("Subject Area"));
            tables.Columns.Add(new DataColumn("Subject Area Table Item"));
            tables.Columns.Add(new DataColumn("Is_FactFolder"));
            tables.Columns.Add(new DataColumn("Selected Columns"));
            foreach (SubjectAreaItem table in subjectArea.Children.Where(r => r.Is_Selected))
            {
                DataTable columns = new DataTable("Selected Column Areas");
                columns.Columns.Add(new DataColumn("Selected_Columns"));
                foreach (SubjectAreaItem column in table.Children.Where(r => r.Is_Selected))
                    columns.Rows.Add(column.SubjectArea_Name);
                tables.Rows.Add(subjectArea.SubjectArea_Name, table.SubjectArea_Name, table.Is_FactFolder, ConvertDatatableToXML(columns));
            }
            return ConvertDatatableToXML(tables);
        }

        /// <summary>
        /// Marks in a tree read from the server what the stored subject areas hold: the subject
        /// area (with its stored id), its selected tables and their selected columns.
        /// </summary>
        public static void ApplySavedSelections(SubjectAreaItemCollection tree, SubjectAreaItemCollection stored)
        {
            foreach (SubjectAreaItem subjectArea in tree)
            {
                SubjectAreaItem saved = stored.FirstOrDefault(r => r.SubjectArea_Name == subjectArea.SubjectArea_Name);
                if (saved == null)
                    continue;
                subjectArea.Tc_Id = saved.Tc_Id;
                subjectArea.Selected_Children_Xml = saved.Selected_Children_Xml;
                DataTable tables = ConvertXMLToDatatable(saved.Selected_Children_Xml);
                subjectArea.Is_Selected = tables != null && tables.Rows.Count > 0;
                if (tables == null)
                    continue;
                foreach (SubjectAreaItem table in subjectArea.Children)
                {
                    DataRow row = tables.Rows.Cast<DataRow>().FirstOrDefault(r => r["Subject Area Table Item"].ToString() == table.SubjectArea_Name);
                    table.Is_Selected = row != null;
                    if (row == null)
                        continue;
                    bool isFactFolder;
                    if (bool.TryParse(row["Is_FactFolder"].ToString(), out isFactFolder))
                        table.Is_FactFolder = isFactFolder;
                    DataTable columns = ConvertXMLToDatatable(row["Selected Columns"].ToString());
                    var names = columns == null ? new List<string>() : columns.Rows.Cast<DataRow>().Select(r => r["Selected_Columns"].ToString()).ToList();
                    foreach (SubjectAreaItem column in table.Children)
                        column.Is_Selected = names.Contains(column.SubjectArea_Name);
                }
                subjectArea.Is_Saved = true;
                subjectArea.Is_Dirty = false;
            }
        }

        /// <summary>The first save of a plan bound to the schema: its subject areas go to the plan's repository.</summary>
        public static Task SaveSubjectAreaTestCases(SchemaModel schema, TestPlan testPlan, SubjectAreaItemCollection subjectAreas)
        {
            return SaveSubjectAreaTestCase(testPlan.BIModel, testPlan, subjectAreas);
        }

        /// <summary>The subject areas stored for the plan of the given id.</summary>
        public static Task<SubjectAreaItemCollection> GetSubjectAreaTestCase(BIModel model, int testPlanId)
        {
            return Task.Run(() => LoadTestCases(model, new TestPlan { Id = testPlanId }));
        }

        /// <summary>
        /// The tables and columns of the plan's subject area with the given id, read from the BI
        /// server's metadata service (describeSubjectArea): one row a column.
        /// </summary>
        public static Task<DataTable> GetSingleBiColumns(BIModel model, TestPlan testPlan, int id)
        {
            return Task.Run(() =>
            {
                SubjectAreaItem subjectArea = testPlan.SubjectArea_Collection.FirstOrDefault(r => r.Id == id);
                if (subjectArea == null)
                    return null;
                DataTable columns = new DataTable("Columns");
                columns.Columns.Add("Table");
                columns.Columns.Add("Name");
                columns.Columns.Add("DisplayName");
                columns.Columns.Add("Description");
                if (model.Obiee_webservice_version == SupportedOBIEEWebServiceVersion.Version5)
                {
                    var sa = BIServiceContext.Instance.GetSubjectAreas_10G(model, new[] { subjectArea.SubjectArea_Name });
                    if (sa != null && sa.tables != null)
                        foreach (var table in sa.tables.Where(t => t.columns != null))
                            foreach (var column in table.columns)
                                columns.Rows.Add(table.name, column.name, column.displayName, column.description);
                }
                else
                {
                    var sa = BIServiceContext.Instance.GetSubjectAreas_11G(model, new[] { subjectArea.SubjectArea_Name });
                    if (sa != null && sa.tables != null)
                        foreach (var table in sa.tables.Where(t => t.columns != null))
                            foreach (var column in table.columns)
                                columns.Rows.Add(table.name, column.name, column.displayName, column.description);
                }
                return columns;
            });
        }

        /// <summary>The rows of a metadata table as tree nodes (columns when isColumn), numbered from 0.</summary>
        public static SubjectAreaItemCollection GetSubjectAreaItems(DataTable table, bool isColumn)
        {
            SubjectAreaItemCollection items = new SubjectAreaItemCollection();
            int id = 0;
            foreach (DataRow row in table.Rows)
            {
                items.Add(new SubjectAreaItem
                {
                    SubjectArea_Id = id++,
                    SubjectArea_Name = row["Name"].ToString(),
                    SubjectArea_DisplayName = row["DisplayName"].ToString(),
                    SubjectArea_Description = row["Description"].ToString(),
                    Path = row["Table"].ToString(),
                    Is_SubjectArea = false,
                    Is_FactFolderCheckEnabled = !isColumn
                });
            }
            return items;
        }

        /// <summary>Records in the repository's audit that the user started (or ended) a function of the plan.</summary>
        public static Task LogUserFunctionActivity(string function, bool isStart, TestPlan testPlan)
        {
            return Task.Run(() =>
            {
                try
                {
                    WriteAudit(testPlan.BIModel.Repository, function, testPlan.Id, isStart ? "Started" : "Completed");
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            });
        }

        /// <summary>One audit row: the event, the signed-in user, the plan and what happened.</summary>
        public static void WriteAudit(Repository repository, string eventType, int testPlanId, string status)
        {
            DBManager.AddDatabase(repository);
            Database database = DBManager.Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_AUDIT"))
            {
                cmd.SetParameter("V_EVENT_TYPE", eventType);
                cmd.SetParameter("V_USER_ID", TreeModelData.Instance.LoginCredentials == null ? 0 : TreeModelData.Instance.LoginCredentials.UserId);
                cmd.SetParameter("V_TP_ID", testPlanId);
                cmd.SetParameter("V_RUN_STATUS", status);
                cmd.ExecuteNonQuery();
                DB.Close(cmd);
            }
        }

        /// <summary>Records the step's status and completed test cases on the plan's current run.</summary>
        public static void SaveRun(TestPlan testPlan, ProgressBarItem step)
        {
            UpdateRunStatus(testPlan, testPlan.RUNID, step.Status.ToString(), step.TestCasesCompleted);
        }

        /// <summary>Records the plan's status on its current run.</summary>
        public static void UpdateTestPlanRunData(TestPlan testPlan)
        {
            UpdateRunStatus(testPlan, testPlan.RUNID, testPlan.Status, null);
        }

        /// <summary>Records the run configuration's status on the plan's current run.</summary>
        public static void UpdateRunConfigStatus(TestPlan testPlan, Status status)
        {
            UpdateRunStatus(testPlan, testPlan.RUNID, status.ToString(), null);
        }

        private static void UpdateRunStatus(TestPlan testPlan, int runId, string status, int? count)
        {
            DBManager.AddDatabase(testPlan.BIModel.Repository);
            Database database = DBManager.Databases[testPlan.BIModel.Repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_TESTPLAN_RUN_STATUS"))
            {
                cmd.SetParameter("V_RUNID", runId);
                cmd.SetParameter("V_STATUS_CODE", status);
                cmd.SetParameter("V_STATUS_COUNT", count);
                cmd.ExecuteNonQuery();
                DB.Close(cmd);
            }
        }

        /// <summary>The release and environment predefined in the repository for the BI connection; null when none are.</summary>
        public static BIModelPredefinedTags FetchBIModelPredefinedTagsByBIModelId(int biConnectionId)
        {
            BIModelPredefinedTags tags = null;
            Repository repository = TreeModelData.Instance.SelectedRepository;
            DBManager.AddDatabase(repository);
            Database database = DBManager.Databases[repository.Display_name];
            using (DbCommand cmd = DB.CreateProcedure(database, "GET_BIMODEL_PREDEFINED_TAGS"))
            {
                cmd.SetParameter("V_BI_CONN_ID", biConnectionId);
                DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                    tags = new BIModelPredefinedTags { Release = dt.Rows[0]["RELEASE"].ToString(), Environment_Name = dt.Rows[0]["ENVIRONMENT_NAME"].ToString() };
                DB.Close(cmd);
            }
            return tags;
        }

        /// <summary>Stores the messages a step logged in the plan's run.</summary>
        public static void SaveLogRow(TestPlan testPlan, List<Log_Row> rows)
        {
            DBManager.AddDatabase(testPlan.BIModel.Repository);
            Database database = DBManager.Databases[testPlan.BIModel.Repository.Display_name];
            foreach (Log_Row row in rows)
            {
                using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_TESTPLAN_RUN_LOG"))
                {
                    cmd.SetParameter("V_RUN_ID", row.RunID);
                    cmd.SetParameter("V_STEP_ID", row.StepID);
                    cmd.SetParameter("V_STEP_RUN", row.StepRun);
                    cmd.SetParameter("V_LOG_MESSAGE", row.LogMessage);
                    cmd.SetParameter("V_LOG_LEVEL", row.LogLevel);
                    cmd.SetParameter("V_LOG_TIME", row.LogTime);
                    cmd.SetParameter("V_CREATED_BY", row.CreatedBy);
                    cmd.SetParameter("V_CREATED_TIME", row.CreatedTime);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
        }
    }
}
