using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Data;
using System.Data.Common;
using Selvivik.Common.Data;
using System.Data;
using System.Globalization;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Entities;
using Selvivik.CommonControls.Model;
using System.Text;
using Selvivik.Common.Logging;
using Selvivik.Common;
using System.Threading;
using Selvivik.Common.Configuration;
using System.Threading.Tasks;
using System.IO;

namespace Selvivik.TestPlans.Data
{
    public class DBHelper
    {
        #region DashBoard Data

        public static void SaveDashboard(TestPlan testPlan, BIModel bIModel, DashboardModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                if (model.BIModel.Id == 0)
                {
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, model.PageName + " " + model.BIModel.Name + " " + model.BIModel.ActualUserName);
                }
                BIModel model1 = (model.BIModel.Id == 0 ? bIModel : model.BIModel);

                if (model1 == null)
                {
                    throw new Exception("Save dashboard - BI connection model can not be null.");
                }

                DBManager.AddDatabase(model1.Repository);
                Database database = DBManager.Databases[model1.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_TESTCASES"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_TP_MES", model.Messages);
                    cmd.SetParameter("V_CONN_ID", model1.Id);
                    cmd.SetParameter("V_USER_NAME", model1.ActualUserName);
                    cmd.SetParameter("V_PAGE_PATH", model.PagePath);
                    cmd.SetParameter("V_PAGE_NAME", model.PageName);
                    cmd.SetParameter("V_ACCESS", (int)model.Access);
                    if (!model.BenchmarkStartTime.HasValue)
                    {
                        model.BenchmarkStartTime = DateTime.Now;
                    }
                    if (!model.BenchmarkEndTime.HasValue)
                    {
                        model.BenchmarkEndTime = DateTime.Now;
                    }
                    cmd.SetParameter("V_START_TIME", TreeModelData.Instance.ParseRequestDate(model.BenchmarkStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_END_TIME", TreeModelData.Instance.ParseRequestDate(model.BenchmarkEndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    if (!string.IsNullOrEmpty(model.Parameters))
                    {
                        cmd.SetParameter("V_PARAMETERS", Encoding.Unicode.GetBytes(model.Parameters));
                    }
                    else
                    {
                        cmd.SetParameter("V_PARAMETERS", null);
                    }
                    cmd.SetParameter("V_BENCHMARK_DATA", model.BenchmarkData);
                    cmd.SetParameter("V_TC_ID", model.Id);
                    string promptXMLBm = string.Empty;
                    try
                    {
                        promptXMLBm = Selvivik.Common.Helper.XmlHelper.Serialize(model.Prompt_BM_ModelCollection);
                    }
                    catch
                    {

                    }
                    if (!string.IsNullOrEmpty(promptXMLBm))
                    {
                        cmd.SetParameter("V_PROMPT_BM_DATA", Encoding.Unicode.GetBytes(promptXMLBm));
                    }
                    else
                    {
                        cmd.SetParameter("V_PROMPT_BM_DATA", null);
                    }
                    cmd.SetParameter("V_FINAL_STATUS", (int)model.final_status);
                    cmd.SetParameter("V_PROMPT_BM_STATUS", (int)model.Prompt_benchmark_status);
                    if (!string.IsNullOrEmpty(model.ClientStateXML))
                    {
                        cmd.SetParameter("V_CLIENTSTATE_XML", Encoding.Unicode.GetBytes(model.ClientStateXML));
                    }
                    else
                    {
                        cmd.SetParameter("V_CLIENTSTATE_XML", null);
                    }
                    string xml = string.Empty;
                    try
                    {
                        if (bIModel.BI_Type.softwareType != BISoftware.OBIEE)
                        {
                            xml = Selvivik.Common.Helper.XmlHelper.Serialize(model.SelectorModel_Collection);
                        }
                        else
                        {
                            xml = Selvivik.Common.Helper.XmlHelper.Serialize(model.MicroSelector_ModelCollection);
                        }
                    }
                    catch
                    {

                    }
                    if (!string.IsNullOrEmpty(xml))
                    {
                        cmd.SetParameter("V_SELECTORS_DATA", Encoding.Unicode.GetBytes(xml));
                    }
                    else
                    {
                        cmd.SetParameter("V_SELECTORS_DATA", null);
                    }
                    cmd.SetParameter("V_BENCHMARK_TYPE", (int)model.DashboardBenchmarkType);
                    cmd.SetParameter("V_MODEL_TYPE", 0);
                    cmd.SetParameter("V_FORMAT", "PDF");
                    cmd.SetParameter("V_SLA_TIME", "0.0");
                    cmd.SetParameter("V_SAP_REPORT_CUID", model.sap_Report_CUID);
                    //Set database dictionary properties
                    cmd.SetParameter("V_PERMISSIONS_DATA", null);
                    cmd.SetParameter("V_PERMISSIONS_STATUS", null);
                    cmd.SetParameter("V_AUDIT_DATA", null);
                    cmd.SetParameter("V_AUDIT_STATUS", null);

                    cmd.SetParameter("V_TAB_USER_ID", model.Tab_User_id);
                    cmd.SetParameter("V_SITE_ID", model.SiteId);
                    cmd.SetParameter("V_PROJECT_ID", model.Project_Id);
                    cmd.SetParameter("V_WORKBOOK_ID", model.Workbook_id);
                    cmd.SetParameter("V_VIEW_ID", model.View_id);
                    cmd.SetParameter("V_TAB_CONTENT_URL", model.tableau_content_url);
                    if (!string.IsNullOrEmpty(model.Description))
                    {
                        cmd.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                    }
                    else
                    {
                        cmd.SetParameter("V_DESCRIPTION", null);
                    }
                    cmd.SetParameter("V_RUN_TYPE", 0);
                    // A dashboard has none of the definitions, marks, filters, parameters, properties and metadata a report case stores.
                    foreach (string none in new[] { "V_REPORT_DEFN", "V_WORKBOOK_DEFN", "V_MARKUPS_DATA", "V_FILTERS_DATA", "V_PARAMS_DATA", "V_PROPERTIES", "V_META_DATA" }) cmd.SetParameter(none, null);
                    cmd.ExecuteNonQuery();
                    model.Id = int.Parse(cmd.GetParameterValue("V_TC_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
        }

        public static void UpdateDashboard(TestPlan testPlan, BIModel bIModel, DashboardModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                if (model.BIModel.Id == 0)
                {
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, model.PageName + " " + model.BIModel.Name + " " + model.BIModel.ActualUserName);
                }

                BIModel model1 = (model.BIModel.Id == 0 ? bIModel : model.BIModel);

                DBManager.AddDatabase(bIModel.Repository);

                Database database = DBManager.Databases[bIModel.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_TESTCASES"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_CONN_ID", model1.Id);
                    cmd.SetParameter("V_USER_NAME", model1.ActualUserName);
                    cmd.SetParameter("V_TP_MES", model.Messages);
                    cmd.SetParameter("V_PAGE_PATH", model.PagePath);
                    cmd.SetParameter("V_PAGE_NAME", model.PageName);
                    cmd.SetParameter("V_ACCESS", (int)model.Access);
                    if (!model.BenchmarkStartTime.HasValue)
                    {
                        model.BenchmarkStartTime = DateTime.Now;
                    }
                    if (!model.BenchmarkEndTime.HasValue)
                    {
                        model.BenchmarkEndTime = DateTime.Now;
                    }
                    cmd.SetParameter("V_START_TIME", TreeModelData.Instance.ParseRequestDate(model.BenchmarkStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_END_TIME", TreeModelData.Instance.ParseRequestDate(model.BenchmarkEndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    if (!string.IsNullOrEmpty(model.Parameters))
                    {
                        cmd.SetParameter("V_PARAMETERS", Encoding.Unicode.GetBytes(model.Parameters));
                    }
                    else
                    {
                        cmd.SetParameter("V_PARAMETERS", null);
                    }
                    cmd.SetParameter("V_BENCHMARK_DATA", model.BenchmarkData);
                    cmd.SetParameter("V_TC_ID", model.Id);
                    string promptXMLBm = string.Empty;
                    try
                    {
                        promptXMLBm = Selvivik.Common.Helper.XmlHelper.Serialize(model.Prompt_BM_ModelCollection);
                    }
                    catch
                    {

                    }
                    if (!string.IsNullOrEmpty(promptXMLBm))
                    {
                        cmd.SetParameter("V_PROMPT_BM_DATA", Encoding.Unicode.GetBytes(promptXMLBm));
                    }
                    else
                    {
                        cmd.SetParameter("V_PROMPT_BM_DATA", null);
                    }
                    cmd.SetParameter("V_FINAL_STATUS", (int)model.final_status);
                    cmd.SetParameter("V_PROMPT_BM_STATUS", (int)model.Prompt_benchmark_status);
                    if (!string.IsNullOrEmpty(model.ClientStateXML))
                    {
                        cmd.SetParameter("V_CLIENTSTATE_XML", Encoding.Unicode.GetBytes(model.ClientStateXML));
                    }
                    else
                    {
                        cmd.SetParameter("V_CLIENTSTATE_XML", null);
                    }
                    string xml = string.Empty;
                    try
                    {
                        if (bIModel.BI_Type.softwareType != BISoftware.OBIEE)
                        {
                            xml = Selvivik.Common.Helper.XmlHelper.Serialize(model.SelectorModel_Collection);
                        }
                        else
                        {
                            xml = Selvivik.Common.Helper.XmlHelper.Serialize(model.MicroSelector_ModelCollection);
                        }
                    }
                    catch
                    {

                    }
                    if (!string.IsNullOrEmpty(xml))
                    {
                        cmd.SetParameter("V_SELECTORS_DATA", Encoding.Unicode.GetBytes(xml));
                    }
                    else
                    {
                        cmd.SetParameter("V_SELECTORS_DATA", null);
                    }
                    cmd.SetParameter("V_BENCHMARK_TYPE", (int)model.DashboardBenchmarkType);
                    cmd.SetParameter("V_MODEL_TYPE", 0);
                    cmd.SetParameter("V_FORMAT", "PDF");
                    cmd.SetParameter("V_SLA_TIME", "0.0");
                    cmd.SetParameter("V_SAP_REPORT_CUID", model.sap_Report_CUID);
                    //Set database dictionary properties
                    cmd.SetParameter("V_PERMISSIONS_DATA", null);
                    cmd.SetParameter("V_PERMISSIONS_STATUS", null);
                    cmd.SetParameter("V_AUDIT_DATA", null);
                    cmd.SetParameter("V_AUDIT_STATUS", null);

                    cmd.SetParameter("V_TAB_USER_ID", model.Tab_User_id);
                    cmd.SetParameter("V_SITE_ID", model.SiteId);
                    cmd.SetParameter("V_PROJECT_ID", model.Project_Id);
                    cmd.SetParameter("V_WORKBOOK_ID", model.Workbook_id);
                    cmd.SetParameter("V_VIEW_ID", model.View_id);
                    cmd.SetParameter("V_TAB_CONTENT_URL", model.tableau_content_url);
                    if (!string.IsNullOrEmpty(model.Description))
                    {
                        cmd.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
                    }
                    else
                    {
                        cmd.SetParameter("V_DESCRIPTION", null);
                    }
                    cmd.SetParameter("V_RUN_TYPE", 0);
                    // A dashboard has none of the definitions, marks, filters, parameters, properties and metadata a report case stores.
                    foreach (string none in new[] { "V_REPORT_DEFN", "V_WORKBOOK_DEFN", "V_MARKUPS_DATA", "V_FILTERS_DATA", "V_PARAMS_DATA", "V_PROPERTIES", "V_META_DATA" }) cmd.SetParameter(none, null);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
        }

        public static void DropDashboard(int id, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_TESTCASE"))
                {
                    cmd.SetParameter("V_TC_ID", id);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
        }

        public static DashboardModelCollection LoadDashboards(TestPlan testPlan, BIModel model)
        {
            DashboardModelCollection collection = new DashboardModelCollection();

            try
            {
                ConfigurationHelper.SetCultureSettings();
                if (testPlan == null || model == null || model.Repository == null)
                {
                    Selvivik.Common.Logging.Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, "Input parameters for LoadDashboards can not be null.");
                    return collection;
                }
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_TESTCASES"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable table = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (table != null)
                    {
                        foreach (DataRow row in table.Rows)
                        {
                            DashboardModel dashboard = new DashboardModel();
                            dashboard.Id = int.Parse(row["TC_ID"].ToString());
                            int connId = int.Parse(row["BI_CONN_ID"].ToString());
                            dashboard.PagePath = row["PAGE_PATH"].ToString();
                            dashboard.PageName = row["PAGE_NAME"].ToString();
                            dashboard.Access = (EStatus)int.Parse(row["PAGE_ACCESS"].ToString());

                            object startTimeObj = row["START_TIME"];
                            if (startTimeObj != DBNull.Value)
                            {
                                dashboard.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(startTimeObj));
                            }
                            object endTimeObj = row["END_TIME"];
                            if (endTimeObj != DBNull.Value)
                            {
                                dashboard.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(endTimeObj));
                                if (dashboard.BenchmarkEndTime.HasValue)
                                {
                                    if (dashboard.BenchmarkStartTime.HasValue)
                                    {
                                        dashboard.BenchmarkRunDuration = (dashboard.BenchmarkEndTime.Value - dashboard.BenchmarkStartTime.Value).TotalSeconds;
                                    }
                                }
                            }

                            bool isConnTransient = false;
                            if (connId != testPlan.BIModel.Id)
                            {
                                //User mapping
                                BIModel planModel = testPlan.BIModel;
                                string biuser = row["BI_USER_NAME"].ToString();
                                BIModelCollection userCollection = TreeModelData.Instance.GetUserCollection(planModel.Mapping);
                                try
                                {
                                    if (userCollection != null)
                                    {
                                        dashboard.BIModel = userCollection.Where(u => u.ActualUserName == biuser).FirstOrDefault();
                                    }
                                    if (dashboard.BIModel == null)
                                    {
                                        dashboard.BIModel = userCollection != null ? userCollection.Where(u => u.ActualUserName == planModel.ActualUserName && u.UserName == planModel.UserName).FirstOrDefault() : null;
                                        isConnTransient = true;
                                    }
                                }
                                catch
                                {
                                    dashboard.BIModel = userCollection.Where(u => u.ActualUserName == planModel.ActualUserName && u.UserName == planModel.UserName).FirstOrDefault();
                                    isConnTransient = true;
                                }
                            }
                            else
                            {
                                BIModel bi_model = TreeModelData.Instance.GetBIConnection(connId);

                                if (bi_model == null)
                                {
                                    bi_model = testPlan.BIModel;
                                    isConnTransient = true;
                                }

                                BIModelCollection userCollection = TreeModelData.Instance.GetUserCollection(bi_model.Mapping);
                                if (userCollection != null)
                                {
                                    dashboard.BIModel = userCollection.Where(u => u.ActualUserName == bi_model.ActualUserName && u.UserName == bi_model.UserName).FirstOrDefault();
                                }
                            }

                            dashboard.Messages = row["TESTPLAN_MESSAGE"].ToString();
                            try
                            {
                                dashboard.final_status = (EStatus)int.Parse(row["FINAL_STATUS"].ToString());
                            }
                            catch
                            {
                                dashboard.final_status = EStatus.NotRun;
                            }

                            try
                            {
                                dashboard.Prompt_benchmark_status = (EStatus)int.Parse(row["PROMPT_BM_STATUS"].ToString());
                            }
                            catch
                            {
                                dashboard.Prompt_benchmark_status = EStatus.NotRun;
                            }

                            try
                            {
                                dashboard.DashboardBenchmarkType = (DashBoardRunTypes)int.Parse(row["BENCHMARK_TYPE"].ToString());
                            }
                            catch
                            {
                                dashboard.DashboardBenchmarkType = DashBoardRunTypes.Manual;
                            }
                            try
                            {
                                dashboard.sap_Report_CUID = row["SAP_REPORT_CUID"].ToString();
                            }
                            catch
                            {
                                dashboard.sap_Report_CUID = string.Empty;
                            }
                            try
                            {
                                dashboard.Tab_User_id = row["TAB_USER_ID"].ToString();
                            }
                            catch
                            {
                                dashboard.Tab_User_id = string.Empty;
                            }
                            try
                            {
                                dashboard.SiteId = row["SITE_ID"].ToString();
                            }
                            catch
                            {
                                dashboard.SiteId = string.Empty;
                            }
                            try
                            {
                                dashboard.Project_Id = row["PROJECT_ID"].ToString();
                            }
                            catch
                            {
                                dashboard.Project_Id = string.Empty;
                            }
                            try
                            {
                                dashboard.Workbook_id = row["WORKBOOK_ID"].ToString();
                            }
                            catch
                            {
                                dashboard.Workbook_id = string.Empty;
                            }
                            try
                            {
                                dashboard.View_id = row["VIEW_ID"].ToString();
                            }
                            catch
                            {
                                dashboard.View_id = string.Empty;
                            }
                            try
                            {
                                dashboard.tableau_content_url = row["TAB_CONTENT_URL"].ToString();
                            }
                            catch
                            {
                                dashboard.tableau_content_url = string.Empty;
                            }
                            dashboard.IsSaved = true;
                            dashboard.IsDirty = true;
                            if (!isConnTransient)
                            {
                                dashboard.IsDirty = false;
                            }
                            collection.Add(dashboard);

                        }
                    }
                    DB.Close(cmd);
                }
                collection = new DashboardModelCollection(collection.OrderBy(r => r.Id));
                LoadDashboardsData(testPlan, model, collection);
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
            collection = new DashboardModelCollection(collection.OrderBy(r => r.Id));
            return collection;
        }

        public static void LoadDashboardsData(TestPlan testPlan, BIModel model, DashboardModelCollection collection)
        {
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                ParallelOptions op = new ParallelOptions();
                op.MaxDegreeOfParallelism = 50;
                int count = 0;
                Parallel.ForEach(collection, op, (dashboard, loopstate) =>
                {
                    ConfigurationHelper.SetCultureSettings();

                    count++;
                    count = count;
                    dashboard.DataLoadStatus = EStatus.Loading;
                    using (DbCommand cmd1 = DB.CreateProcedure(database, "GET_BYTEA_DATA"))
                    {
                        cmd1.SetParameter("V_TESTPLAN_TYPE", "dashboard");
                        cmd1.SetParameter("V_TYPE", "benchmark");
                        cmd1.SetParameter("V_TP_ID", testPlan.Id);
                        cmd1.SetParameter("V_TC_ID", dashboard.Id);
                        cmd1.SetParameter("V_TP_RUN_ID", dashboard.Id);
                        DataTable byteTable = DB.CreateCachedDataSet(cmd1, "Result").Tables[0];
                        if (byteTable != null && byteTable.Rows.Count > 0)
                        {
                            DataRow byteRow = byteTable.Rows[0];
                            object bm_data = byteRow["BENCHMARK_DATA"];
                            if (bm_data != DBNull.Value)
                            {
                                dashboard.BenchmarkData = (byte[])bm_data;
                                dashboard.BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                dashboard.BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            }
                            if (!string.IsNullOrEmpty(byteRow["PAGE_PARAMETER"].ToString()))
                            {
                                dashboard.Parameters = Encoding.Unicode.GetString((byte[])(byteRow["PAGE_PARAMETER"]));
                            }
                            object promt_bm_data = byteRow["PROMPT_BM_DATA"];
                            if (promt_bm_data != DBNull.Value)
                            {
                                string xml = Encoding.Unicode.GetString((byte[])(promt_bm_data));
                                PromptModelCollection promptCollection = new PromptModelCollection();
                                try
                                {
                                    promptCollection = Selvivik.Common.Helper.XmlHelper.Deserialize<PromptModelCollection>(xml);
                                }
                                catch (Exception ex)
                                {
                                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                }
                                dashboard.Prompt_BM_ModelCollection = promptCollection;
                                dashboard.Prompt_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                dashboard.Prompt_BenchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                            }
                            else
                            {
                                dashboard.Prompt_BenchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                            }
                            if (!string.IsNullOrEmpty(byteRow["CLIENTSTATE_XML"].ToString()))
                            {
                                dashboard.ClientStateXML = Encoding.Unicode.GetString((byte[])(byteRow["CLIENTSTATE_XML"]));
                            }
                            if (model.BI_Type.softwareType != BISoftware.OBIEE)
                            {
                                object selector_data = byteRow["SELECTORS_DATA"];
                                if (selector_data != DBNull.Value)
                                {
                                    string xml = Encoding.Unicode.GetString((byte[])(selector_data));
                                    SelectorModelCollection promptCollection = new SelectorModelCollection();
                                    try
                                    {
                                        promptCollection = Selvivik.Common.Helper.XmlHelper.Deserialize<SelectorModelCollection>(xml);
                                    }
                                    catch (Exception ex)
                                    {
                                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                    }
                                    dashboard.SelectorModel_Collection = promptCollection;
                                    if (dashboard.SelectorModel_Collection.Count > 0)
                                    {
                                        dashboard.Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                        dashboard.Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                    }
                                    else
                                    {
                                        dashboard.Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                                    }
                                }
                                else
                                {
                                    dashboard.Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                                }
                            }
                            else
                            {
                                object selector_data = byteRow["SELECTORS_DATA"];
                                if (selector_data != DBNull.Value)
                                {
                                    string xml = Encoding.Unicode.GetString((byte[])(selector_data));
                                    MicroPromptModelCollection promptCollection = new MicroPromptModelCollection();
                                    try
                                    {
                                        promptCollection = Selvivik.Common.Helper.XmlHelper.Deserialize<MicroPromptModelCollection>(xml);
                                    }
                                    catch (Exception ex)
                                    {
                                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                                    }
                                    dashboard.MicroSelector_ModelCollection = promptCollection;
                                    if (dashboard.MicroSelector_ModelCollection.Count > 0)
                                    {
                                        dashboard.Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV218").ToString();
                                        dashboard.Selectors_benchmarkUpdate = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV217").ToString();
                                    }
                                    else
                                    {
                                        dashboard.Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                                    }
                                }
                                else
                                {
                                    dashboard.Selectors_benchmarkResult = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV257").ToString();
                                }
                            }
                            try
                            {
                                object desc_data = byteRow["DESCRIPTION"];
                                if (desc_data != DBNull.Value)
                                {
                                    dashboard.Description = Encoding.Unicode.GetString((byte[])(desc_data));
                                }
                            }
                            catch
                            {
                            }
                        }
                        DB.Close(cmd1);
                    }
                    dashboard.DataLoadStatus = EStatus.Pass;
                });
                int dataLoadCount = 0;
                dataLoadCount = collection.ToList().Where(r => r.DataLoadStatus == EStatus.Loading || r.DataLoadStatus == EStatus.NotRun).Count();
                while (dataLoadCount > 0)
                {
                    System.Threading.Thread.Sleep(5000);
                    dataLoadCount = collection.ToList().Where(r => r.DataLoadStatus == EStatus.Loading || r.DataLoadStatus == EStatus.NotRun).Count();
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
        }

        public static void SaveResultToRunHistory(DashboardsRunModel runResult, BIModel model, TestPlan testPlan, DashboardSettings s)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_TESTCASE_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_BI_CONN_ID", runResult.Model.BIModel.Id);
                    cmd.SetParameter("V_BI_USER", runResult.Model.BIModel.ActualUserName);
                    cmd.SetParameter("V_RUNSTATUS", (int)runResult.RunStatus);
                    if (!runResult.StartTime.HasValue)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (!runResult.EndTime.HasValue)
                    {
                        runResult.EndTime = DateTime.Now;
                    }
                    if (!runResult.Model.BenchmarkStartTime.HasValue)
                    {
                        runResult.Model.BenchmarkStartTime = DateTime.Now;
                    }
                    if (!runResult.Model.BenchmarkEndTime.HasValue)
                    {
                        runResult.Model.BenchmarkEndTime = DateTime.Now;
                    }
                    cmd.SetParameter("V_BM_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Model.BenchmarkStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_BM_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Model.BenchmarkEndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_MESSAGE", runResult.Message);
                    cmd.SetParameter("V_PDF_FILES", runResult.Model.BenchmarkLocation + "|" + runResult.SourceFile);
                    cmd.SetParameter("V_TC_ID", runResult.TestCaseId);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    cmd.SetParameter("V_RESULTDATA", runResult.ResultData);
                    cmd.SetParameter("V_TC_RUN_ID", runResult.Id);
                    cmd.SetParameter("V_PROMPT_RS_STATUS", (int)runResult.Prompt_RunStatus);
                    string promptXMLRun = string.Empty;
                    try
                    {
                        promptXMLRun = Selvivik.Common.Helper.XmlHelper.Serialize(runResult.Prompt_RS_ModelCollection);
                    }
                    catch
                    {

                    }
                    if (!string.IsNullOrEmpty(promptXMLRun))
                    {
                        cmd.SetParameter("V_PROMPT_RS_DATA", Encoding.Unicode.GetBytes(promptXMLRun));
                    }
                    else
                    {
                        cmd.SetParameter("V_PROMPT_RS_DATA", null);
                    }
                    cmd.SetParameter("V_PROMPT_DIFFERENCES", (int)runResult.Prompt_Differences);
                    cmd.SetParameter("V_BENCHMARK_DATA", runResult.Model.BenchmarkData);
                    string promptXMLBm = string.Empty;
                    try
                    {
                        promptXMLBm = Selvivik.Common.Helper.XmlHelper.Serialize(runResult.Model.Prompt_BM_ModelCollection);
                    }
                    catch
                    {

                    }
                    if (!string.IsNullOrEmpty(promptXMLBm))
                    {
                        cmd.SetParameter("V_PROMPT_BM_DATA", Encoding.Unicode.GetBytes(promptXMLBm));
                    }
                    else
                    {
                        cmd.SetParameter("V_PROMPT_BM_DATA", null);
                    }
                    cmd.SetParameter("V_RUN_TYPE", (int)runResult.DashboardRunType);
                    cmd.SetParameter("V_FORMAT", "PDF");
                    cmd.SetParameter("V_SLA_TIME", "0.0");
                    cmd.SetParameter("V_TC_RUN_ID", 0);

                    cmd.SetParameter("V_DISPOSITION", string.IsNullOrEmpty(runResult.Disposition) ? null : Encoding.Unicode.GetBytes(runResult.Disposition));
                    cmd.SetParameter("V_METRICS_DATA", string.Empty);
                    cmd.SetParameter("V_META_DATA", null);

                    cmd.ExecuteNonQuery();
                    runResult.Id = int.Parse(cmd.GetParameterValue("V_TC_RUN_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }

        }

        public static void UpdateTestCaseRun(DashboardsRunModel runResult, BIModel biModel, TestPlan testPlan)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(biModel.Repository);
                Database database = DBManager.Databases[biModel.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_DASHBOARD_TC_RUN"))
                {
                    cmd.SetParameter("V_TC_RUN_ID", runResult.Id);
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_BI_CONN_ID", runResult.Model.BIModel.Id);
                    cmd.SetParameter("V_BI_USER", runResult.Model.BIModel.ActualUserName);
                    cmd.SetParameter("V_RUNSTATUS", (int)runResult.RunStatus);
                    if (!runResult.StartTime.HasValue)
                    {
                        runResult.StartTime = DateTime.Now;
                    }
                    if (!runResult.EndTime.HasValue)
                    {
                        runResult.EndTime = DateTime.Now;
                    }
                    if (!runResult.Model.BenchmarkStartTime.HasValue)
                    {
                        runResult.Model.BenchmarkStartTime = DateTime.Now;
                    }
                    if (!runResult.Model.BenchmarkEndTime.HasValue)
                    {
                        runResult.Model.BenchmarkEndTime = DateTime.Now;
                    }
                    cmd.SetParameter("V_BM_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Model.BenchmarkStartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_BM_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.Model.BenchmarkEndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_START_TIME", TreeModelData.Instance.ParseRequestDate(runResult.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_END_TIME", TreeModelData.Instance.ParseRequestDate(runResult.EndTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.SetParameter("V_MESSAGE", runResult.Message);
                    cmd.SetParameter("V_PDF_FILES", runResult.Model.BenchmarkLocation + "|" + runResult.SourceFile);
                    cmd.SetParameter("V_TC_ID", runResult.TestCaseId);
                    cmd.SetParameter("V_TP_RUN_ID", runResult.TestplanRunId);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_RESULTDATA", runResult.ResultData);

                    cmd.SetParameter("V_PROMPT_RS_STATUS", (int)runResult.Prompt_RunStatus);

                    string promptXMLRun = string.Empty;
                    try
                    {
                        promptXMLRun = Selvivik.Common.Helper.XmlHelper.Serialize(runResult.Prompt_RS_ModelCollection);
                    }
                    catch
                    {

                    }
                    if (!string.IsNullOrEmpty(promptXMLRun))
                    {
                        cmd.SetParameter("V_PROMPT_RS_DATA", Encoding.Unicode.GetBytes(promptXMLRun));
                    }
                    else
                    {
                        cmd.SetParameter("V_PROMPT_RS_DATA", null);
                    }
                    cmd.SetParameter("V_PROMPT_DIFFERENCES", (int)runResult.Prompt_Differences);
                    cmd.SetParameter("V_BENCHMARK_DATA", runResult.Model.BenchmarkData);
                    string promptXMLBm = string.Empty;
                    try
                    {
                        promptXMLBm = Selvivik.Common.Helper.XmlHelper.Serialize(runResult.Model.Prompt_BM_ModelCollection);
                    }
                    catch
                    {

                    }
                    if (!string.IsNullOrEmpty(promptXMLBm))
                    {
                        cmd.SetParameter("V_PROMPT_BM_DATA", Encoding.Unicode.GetBytes(promptXMLBm));
                    }
                    else
                    {
                        cmd.SetParameter("V_PROMPT_BM_DATA", null);
                    }
                    cmd.SetParameter("V_RUN_TYPE", (int)runResult.DashboardRunType);
                    cmd.SetParameter("V_FORMAT", "PDF");
                    cmd.SetParameter("V_SLA_TIME", "0.0");
                    cmd.SetParameter("V_DISPOSITION", string.IsNullOrEmpty(runResult.Disposition) ? null : Encoding.Unicode.GetBytes(runResult.Disposition));
                    cmd.SetParameter("V_METRICS_DATA", string.Empty);
                    cmd.SetParameter("V_META_DATA", null);

                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }

        }

        public static int CreateTestPlanRun(BIModel model, TestPlan testPlan, List<DashboardsRunModel> results)
        {
            int runId = 0;
            ConfigurationHelper.SetCultureSettings();
            string usr = string.Empty;
            if (GlobalSharedData.Instance.IsServer)
            {
                usr = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                usr = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }

            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                //model == is the connection model for the test case
                //that is the reason for the parameters V_BI_CONN_ID and V_BI_USER.

                using (DbCommand cmd = DB.CreateProcedure(database, "INSERT_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.UserName);
                    cmd.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    cmd.SetParameter("V_SETTINGS", testPlan.Settings);
                    cmd.SetParameter("V_TOTAL_TC", 0);
                    cmd.SetParameter("V_SUCCESS_TC", 0);
                    cmd.SetParameter("V_FAILED_TC", 0);
                    cmd.SetParameter("V_ERROR_TC", 0);
                    cmd.SetParameter("V_TIMEOUT_TC", 0);
                    cmd.SetParameter("V_STATUS", (int)EStatus.Loading);
                    cmd.SetParameter("V_RUN_USER", usr);
                    cmd.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    cmd.SetParameter("V_TP_RUN_ID", runId);
                    cmd.ExecuteNonQuery();
                    runId = int.Parse(cmd.GetParameterValue("V_TP_RUN_ID").ToString());
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
            return runId;

        }

        public static void UpdateTestPlanRun(BIModel model, TestPlan testPlan, List<DashboardsRunModel> results, int runId, string alm_status = "", string alm_message = "", string alm_run_id = "0")
        {
            string usr = string.Empty;
            ConfigurationHelper.SetCultureSettings();
            if (GlobalSharedData.Instance.IsServer)
            {
                usr = GlobalSharedData.Instance.ScheduleUser;
            }
            else
            {
                usr = TreeModelData.Instance.LoginCredentials.LoginUserName;
            }
            try
            {
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                // model == is the connection model for the test case.
                // That is the reason for the parameters V_BI_CONN_ID and V_BI_USER.

                using (DbCommand cmd = DB.CreateProcedure(database, "UPDATE_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_RUNID", runId);
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    cmd.SetParameter("V_TP_NAME", testPlan.Name);
                    cmd.SetParameter("V_BI_CONN_ID", model.Id);
                    cmd.SetParameter("V_BI_USER", model.UserName);
                    cmd.SetParameter("V_TP_TYPE", (int)testPlan.BIModel.ModelType);
                    cmd.SetParameter("V_SETTINGS", testPlan.Settings);
                    int successCount = results.Where(r => r.RunStatus == EStatus.Pass).Count();
                    int totalCount = results.Count;
                    int warningCount = results.Where(r => r.RunStatus == EStatus.Warning || r.RunStatus == EStatus.Fail).Count();
                    int errorCount = results.Where(r => r.RunStatus == EStatus.Error).Count();
                    int timedoutCount = results.Where(r => r.RunStatus == EStatus.TimedOut).Count();
                    EStatus finalStatus = EStatus.NotRun;
                    if (totalCount == successCount)
                    {
                        finalStatus = EStatus.Pass;
                    }
                    else if (errorCount > 0)
                    {
                        finalStatus = EStatus.Error;
                    }
                    else if (errorCount == 0 && warningCount > 0)
                    {
                        finalStatus = EStatus.Warning;
                    }
                    else if (errorCount == 0 && warningCount == 0 && timedoutCount > 0)
                    {
                        finalStatus = EStatus.TimedOut;
                    }
                    cmd.SetParameter("V_TOTAL_TC", totalCount);
                    cmd.SetParameter("V_SUCCESS_TC", successCount);
                    cmd.SetParameter("V_FAILED_TC", warningCount);
                    cmd.SetParameter("V_ERROR_TC", errorCount);
                    cmd.SetParameter("V_TIMEOUT_TC", timedoutCount);
                    cmd.SetParameter("V_STATUS", (int)finalStatus);
                    cmd.SetParameter("V_RUN_USER", usr);
                    cmd.SetParameter("V_IS_SERVER_RUN", GlobalSharedData.Instance.IsServer ? 'Y' : 'N');
                    cmd.SetParameter("V_ALM_STATUS", alm_status);
                    cmd.SetParameter("V_ALM_MESSAGE", alm_message);
                    if (string.IsNullOrEmpty(alm_run_id))
                    {
                        alm_run_id = "0";
                    }
                    cmd.SetParameter("V_ALM_RUN_ID", alm_run_id);

                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, e.StackTrace);
            }
        }

        public static int GetTestPlanRunCount(TestPlan testPlan, BIModel model)
        {
            int count = 0;
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_T_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    object obj = DB.ExecuteScalar(database, "SELECT COUNT(*) FROM T_TESTPLAN_RUN WHERE TP_ID = " + testPlan.Id + ";");
                    if (obj != null)
                    {
                        count = int.Parse(obj.ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
            return count;
        }

        public static DashboardRunHistoryCollection LoadRunHistory(TestPlan testPlan, BIModel model)
        {
            DashboardRunHistoryCollection runHistoryCollection = new DashboardRunHistoryCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_T_TESTPLAN_RUN"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable runTable = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (runTable != null)
                    {
                        foreach (DataRow row in runTable.Rows)
                        {
                            DashboardRunHistory runHistory = new DashboardRunHistory();

                            runHistory.Id = int.Parse(row["TP_RUN_ID"].ToString());
                            runHistory.TP_Id = int.Parse(row["TP_ID"].ToString());
                            runHistory.TP_Name = row["TP_NAME"].ToString();
                            runHistory.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                            runHistory.RunType = int.Parse(row["TP_TYPE"].ToString());
                            runHistory.Total = int.Parse(row["TOTAL_TC"].ToString());
                            runHistory.Success = int.Parse(row["SUCCESS_TC"].ToString());
                            runHistory.Warning = int.Parse(row["FAILED_TC"].ToString());
                            runHistory.TimedOut = int.Parse(row["TIMEOUT_TC"].ToString());
                            runHistory.Error = int.Parse(row["ERROR_TC"].ToString());
                            runHistory.Status = (EStatus)int.Parse(row["STATUS"].ToString());
                            runHistory.RunUser = row["RUN_USER"].ToString();
                            try
                            {
                                runHistory.ALM_Status = Convert.ToString(row["ALM_Status"].ToString());
                            }
                            catch
                            {
                                runHistory.ALM_Status = String.Empty;
                            }

                            try
                            {
                                runHistory.ALM_Message = Convert.ToString(row["ALM_Message"].ToString());
                            }
                            catch
                            {
                                runHistory.ALM_Message = String.Empty;
                            }

                            try
                            {
                                runHistory.ALM_Run_Id = Convert.ToString(row["ALM_Run_Id"].ToString());
                            }
                            catch
                            {
                                runHistory.ALM_Run_Id = "0";
                            }

                            runHistoryCollection.Add(runHistory);
                        }
                    }

                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
            return runHistoryCollection;

        }
#if DATA_PLUGIN
#else
        public static void LoadRunTestCases(BIModel model, DashboardRunHistory runHistory)
        {
            Selvivik.CommonControls.RunHistory.HistoryModel.Instance.LoadDashboardRunTestCases(model, runHistory);
        }

#endif


        public static void RemoveSelectedTestPlanRun(DashboardRunHistory selectedRun, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_TESTPLAN_RUNS"))
                {
                    cmd.SetParameter("V_ID", selectedRun.Id); // Here it is TP_RUN_ID OR TC_RUN_Id based on the Second parameter.
                    cmd.SetParameter("V_CONDITIONSTRING", "Selected"); //Means Delete the Selcted Test Plan Run.
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
        }

        public static void RemoveAllTestPlanRuns(TestPlan testPlan, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_TESTPLAN_RUNS"))
                {
                    cmd.SetParameter("V_ID", testPlan.Id); // Here it is TestPlan Id OR TP_Id based on second parameter.
                    cmd.SetParameter("V_CONDITIONSTRING", "ALL"); //Means Delete all the Runs of a Test Plan.
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
        }

        public static void RemoveTestPlanRuns(object removeModel, BIModel model)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                int Id = 0;
                string conditionstring = string.Empty;
                if (removeModel is TestPlan)
                {
                    Id = ((TestPlan)removeModel).TestPlanId;
                }
                else if (removeModel is DashboardRunHistory)
                {
                    Id = ((DashboardRunHistory)removeModel).Id;
                    conditionstring = "ALL";
                }
                using (DbCommand cmd = DB.CreateProcedure(database, "DELETE_TESTPLAN_RUNS"))
                {
                    cmd.SetParameter("V_ID", Id);
                    cmd.SetParameter("V_CONDITIONSTRING", conditionstring);
                    cmd.ExecuteNonQuery();
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);

            }
        }

        public static DashboardsRunModelCollection LoadTestPlanHistoricalRunData(TestPlan testPlan, BIModel model)
        {
            DashboardsRunModelCollection collection = new DashboardsRunModelCollection();

            try
            {
                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_DASHBOARDS_TP_ALL_RUNS"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable Table = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (Table != null)
                    {
                        foreach (DataRow row in Table.Rows)
                        {
                            DashboardsRunModel runModel = new DashboardsRunModel();
                            DashboardModel dashboard = new DashboardModel();
                            runModel.Id = int.Parse(row["TC_RUN_ID"].ToString());
                            runModel.TestCaseId = int.Parse(row["TC_ID"].ToString());
                            runModel.TestplanRunId = int.Parse(row["TP_RUN_ID"].ToString());
                            object startTimeObj = row["START_TIME"];
                            if (startTimeObj != DBNull.Value)
                            {
                                runModel.StartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(startTimeObj));
                            }
                            object endTimeObj = row["END_TIME"];
                            if (endTimeObj != DBNull.Value)
                            {
                                runModel.EndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(endTimeObj));
                                if (runModel.StartTime.HasValue)
                                {
                                    if (runModel.EndTime.HasValue)
                                    {
                                        runModel.RunDuration = (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds;
                                    }
                                }
                            }
                            object bmStart = row["BENCHMARK_STARTTIME"];
                            if (bmStart != DBNull.Value)
                            {
                                runModel.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(bmStart));
                            }

                            object bmEnd = row["BENCHMARK_ENDTIME"];
                            if (bmEnd != DBNull.Value)
                            {
                                runModel.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(bmEnd));
                                if (runModel.BenchmarkStartTime.HasValue)
                                {
                                    if (runModel.BenchmarkEndTime.HasValue)
                                    {
                                        runModel.BenchmarkRunDuration = (runModel.BenchmarkEndTime.Value - runModel.BenchmarkStartTime.Value).TotalSeconds;
                                    }
                                }
                            }

                            int connId = int.Parse(row["BI_CONN_ID"].ToString());
                            BIModel biModel = TreeModelData.Instance.GetBIConnection(connId);
                            string user = row["BI_USER"].ToString();
                            if (biModel != null)
                            {
                                BIModelCollection userCollection = TreeModelData.Instance.GetUserCollection(biModel.Mapping);
                                dashboard.BIModel = userCollection.Where(u => u.ActualUserName == user && u.UserName == biModel.UserName).FirstOrDefault();
                                if (dashboard.BIModel == null)
                                {
                                    dashboard.BIModel = userCollection.Where(u => u.ActualUserName == user && u.UserName == user).FirstOrDefault();
                                }
                            }
                            else
                            {
                                foreach (BIModel bi_model in TreeModelData.Instance.BIConnections.Children)
                                {
                                    BIModelCollection user_collection = TreeModelData.Instance.GetUserCollection(bi_model.Mapping);
                                    if (user_collection.Where(u => u.ActualUserName == user && u.UserName == bi_model.UserName).Count() > 0)
                                    {
                                        dashboard.BIModel = user_collection.Where(u => u.ActualUserName == user && u.UserName == bi_model.UserName).FirstOrDefault();
                                        break;
                                    }
                                }
                            }
                            dashboard.PageName = row["PAGE_NAME"].ToString();

                            try
                            {
                                object descObj = row["DESCRIPTION"];
                                if (descObj != DBNull.Value)
                                {
                                    dashboard.Description = Encoding.Unicode.GetString((byte[])(descObj));
                                }
                                object dispObj = row["DISPOSITION"];
                                if (dispObj != DBNull.Value)
                                {
                                    runModel.Disposition = Encoding.Unicode.GetString((byte[])(dispObj));
                                }
                            }
                            catch
                            {
                            }
                            runModel.Model = dashboard;
                            runModel.Is_dashboard = true;
                            runModel.Requested_by = user;
                            runModel.Connection_B = dashboard.PageName;
                            runModel.Connection = dashboard.BIModel != null ? dashboard.BIModel.ActualUserName : user;
                            collection.Add(runModel);
                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
            return collection;
        }
#if DATA_PLUGIN
#else

        public static ChartModelCollection LoadRunHistoryChartData(TestPlan testPlan, BIModel model)
        {
            ChartModelCollection collection = new ChartModelCollection();
            try
            {

                ConfigurationHelper.SetCultureSettings();
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];
                using (DbCommand cmd = DB.CreateProcedure(database, "GET_DASHBOARD_CHARTS_DATA"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    DataTable Table = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (Table != null)
                    {

                        foreach (DataRow row in Table.Rows)
                        {
                            ChartModel model1 = new ChartModel();
                            model1.Id = Convert.ToInt32(row["TP_RUN_ID"].ToString());
                            model1.RunStatus = (EStatus)(Convert.ToInt32(row["RUN_STATUS"].ToString()));
                            model1.Prompt_RunStatus = (EStatus)(Convert.ToInt32(row["PROMPT_RUN_STATUS"].ToString()));
                            model1.Time = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(row["TP_RUNTIME"]));
                            model1.Count = Convert.ToInt32(row["STATUS_COUNT"].ToString());
                            try
                            {
                                model1.DisplayName = Selvivik.Common.Helper.EnumHelper.GetEnumDescription(model1.final_runStatus);
                            }
                            catch
                            {

                            }
                            collection.Add(model1);
                        }

                    }
                    DB.Close(cmd);
                }

            }
            catch (Exception e)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(e);
            }
            return collection;
        }

#endif
        #region Helper Methods

        public static string ConvertDatatableToXML(DataTable dt)
        {
            if (string.IsNullOrEmpty(dt.TableName))
            {
                dt.TableName = "Table_" + Guid.NewGuid().ToString();
            }
            string xml = string.Empty;

            MemoryStream stream;
            StreamReader reader;

            try
            {
                ConfigurationHelper.SetCultureSettings();
                stream = new MemoryStream();
                dt.WriteXml(stream, true);
                stream.Seek(0, SeekOrigin.Begin);
                reader = new StreamReader(stream);
                xml = reader.ReadToEnd();
            }
            catch (Exception)
            {
                xml = "";
            }

            return xml;
        }
        #endregion
        #endregion
    }
}
