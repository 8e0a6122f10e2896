/*
 * Rebuilds a test plan's saved test case tree from the repository. LoadTestCases reads one row per
 * test case and places workspace and dataset rows under a single root workspace. It deserializes
 * each report row's stored JSON into a report with its pages and visuals. Before deserializing,
 * EnsureModelTypeNames rejects any embedded $type whose assembly is not the one that defines
 * PBIReport. For each report, Load_Data then fetches the stored benchmark data, filters and filter
 * table lists for the report, its pages and its visuals, plus the data rules of visuals that name
 * a table. LoadTestCases and Load_Data log failures rather than throw them, so callers get
 * whatever part of the tree was built before the error.
 */
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using System.Linq;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Returns an empty collection when either argument is null. Otherwise the result holds at
        /// most one root, which is the first workspace row read; later workspaces, datasets and
        /// reports' parents sit below it. Any exception ends the loop and the partly built
        /// collection is returned. This includes a dataset or report row read before any workspace,
        /// where collection[0] fails, and a TC_ID that does not parse.
        /// </summary>
        public static PBITestCaseBaseCollection LoadTestCases(Entities.BIModel model, TestPlan testPlan)
        {
            var collection = new PBITestCaseBaseCollection();
            try
            {
                ConfigurationHelper.SetCultureSettings();
                if (testPlan == null || model == null)
                {
                    Logger4Net.Write(LogLevel.Error, "Input parameters for LoadDashboards can not be null.");
                    return collection;
                }
                // Test cases are read from the globally selected repository, which is registered
                // before the indexer lookup by its Display_name.
                DBManager.AddDatabase(TreeModelData.Instance.SelectedRepository);
                var database = DBManager.Databases[TreeModelData.Instance.SelectedRepository.Display_name];
                using (var cmd = DB.CreateProcedure(database, "GET_POWERBI_TESTCASES"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    var result = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (result != null)
                    {
                        // Rows in TC_ID order, so the collection's row (inserted first) is read
                        // before its workspaces and a workspace before its reports.
                        result.DefaultView.Sort = "TC_ID";
                        result = result.DefaultView.ToTable();
                        // connection is reassigned in both branches below for every row, so each
                        // test case gets the connection resolved from its own row.
                        var connection = new Entities.BIModel();
                        foreach (DataRow dr in result.Rows)
                        {
                            var p = new PBIWorkspace();
                            var ws = new PBIWorkspace();
                            var rep = new PBIReport();
                            // BI_CONN_ID must be numeric, because int.Parse throws otherwise and
                            // ends the load.
                            var connectionId = int.Parse(dr["BI_CONN_ID"].ToString());
                            if (connectionId != testPlan.BIModel.Id)
                            {
                                // When the row was saved under a different connection than the
                                // plan's, the user is looked up in the plan connection's user
                                // mapping. The search tries the saved BI_USER_NAME first, then the
                                // plan connection's own user names, and finally falls back to the
                                // plan connection itself. A failure while searching also falls
                                // back to the plan connection.
                                var biModel = testPlan.BIModel;
                                var biuser = dr["BI_USER_NAME"].ToString();
                                var users = TreeModelData.Instance.GetUserCollection(biModel.Mapping);
                                try
                                {
                                    connection = users == null ? null : users.Where(u => u.ActualUserName == biuser).FirstOrDefault();
                                    if (connection == null)
                                        connection = (users == null ? null : users.Where(u => u.ActualUserName == biModel.ActualUserName && u.UserName == biModel.UserName).FirstOrDefault()) ?? biModel;
                                }
                                catch
                                {
                                    connection = biModel;
                                }
                            }
                            else
                            {
                                // Same connection as the plan: the connection object is fetched
                                // again by id, falling back to the plan's own when the lookup
                                // returns null, and its mapping's users are searched.
                                var biModel = TreeModelData.Instance.GetBIConnection(connectionId);
                                if (biModel == null)
                                    biModel = testPlan.BIModel;
                                var users = TreeModelData.Instance.GetUserCollection(biModel.Mapping);
                                // The connection itself when none of its users is the one saved.
                                connection = (users == null ? null : users.Where(u => u.ActualUserName == biModel.ActualUserName && u.UserName == biModel.UserName).FirstOrDefault()) ?? biModel;
                            }


                            // A workspace row sets TestCaseId as well as Test_CaseId, so TC_ID
                            // must parse as an integer here.
                            if (dr["MODEL_TYPE"].ToString().Equals(Entities.BIModelType.WorkSpace.ToString()))
                            {
                                p.Test_CaseId = dr["TC_ID"].ToString();
                                p.TestCaseId = int.Parse(p.Test_CaseId);
                                p.Name = dr["NAME"].ToString();
                                p.ModelType = Entities.BIModelType.WorkSpace;
                                p.GroupId = dr["GROUP_ID"].ToString();
                                p.Description = dr["DESCRIPTION"].ToString();
                                p.IsSaved = true;
                                p.BIModel = connection;
                                p.TestPlan = testPlan;
                                // The first is the plan's collection; the others are its workspaces.
                                if (collection.Count == 0)
                                    collection.Add(p);
                                else
                                {
                                    p.Parent = collection[0];
                                    collection[0].Children.Add(p);
                                }
                            }
                            // Dataset rows always hang under the root workspace and keep only the
                            // string Test_CaseId; TestCaseId is left unset for them.
                            if (dr["MODEL_TYPE"].ToString().Equals(Entities.BIModelType.DataSet.ToString()))
                            {
                                ws.Test_CaseId = dr["TC_ID"].ToString();
                                ws.Name = dr["NAME"].ToString();
                                ws.GroupId = dr["GROUP_ID"].ToString();
                                ws.Description = dr["DESCRIPTION"].ToString();
                                ws.BIModel = connection;
                                ws.Parent = collection[0];
                                ws.TestPlan = testPlan;
                                ws.ModelType = Entities.BIModelType.DataSet;
                                ws.IsSaved = true;
                                collection[0].Children.Add(ws);
                            }
                            else if (dr["MODEL_TYPE"].ToString().Equals(Entities.BIModelType.Report.ToString())
                                || dr["MODEL_TYPE"].ToString().Equals(Entities.BIModelType.CompareReports.ToString()))
                            {
                                rep = new PBIReport();
                                var testCaseJson = dr["TESTCASE_JSON"].ToString();
                                // Doubled single quotes in the stored JSON are collapsed back to
                                // one, so it''s becomes it's, before the text is checked and
                                // deserialized.
                                testCaseJson = testCaseJson.Replace("''", "'");
                                // The $type check runs on the same text that is then deserialized,
                                // so a rejected type throws here and ends the whole load before
                                // any object is created from it.
                                EnsureModelTypeNames(testCaseJson);
                                // TypeNameHandling.Auto makes Json.NET honor the $type entries
                                // checked above, and the binder passed here decides how those
                                // names map to types.
                                rep = JsonConvert.DeserializeObject<PBIReport>(testCaseJson, new JsonSerializerSettings()
                                {
                                    ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                                    TypeNameHandling = TypeNameHandling.Auto,
                                    SerializationBinder = new Selvivik.CommonControls.RunHistory.HistoryModel.TestCaseTypeBinder()
                                });
                                // Model types are not taken from the JSON. Every direct child is
                                // marked a page and every grandchild a visual, whatever their
                                // stored types.
                                foreach (var child in rep.Children)
                                {
                                    child.ModelType = Entities.BIModelType.ReportPage;
                                    foreach (var item in child.Children)
                                    {
                                        item.ModelType = Entities.BIModelType.Visual;
                                    }
                                }
                                rep.TestPlan = testPlan;
                                rep.BIModel = connection;
                                // Mapping_Connection is replaced only when the stored
                                // Mapping_ConnectionId resolves to a known connection; otherwise
                                // the deserialized value stays.
                                var biConnection = TreeModelData.Instance.GetBIConnection(rep.Mapping_ConnectionId);
                                if (biConnection != null)
                                    rep.Mapping_Connection = biConnection;
                                // Every item FindItem returns when walking the Children lists gets
                                // the row's connection, so pages and visuals use the same
                                // connection as the report.
                                rep.Children.FindItem(tc => tc.Children).ToList().ForEach(tc => { tc.BIModel = connection; });
                                ws.ModelType = Entities.BIModelType.Report;
                                ws.Description = dr["DESCRIPTION"].ToString();
                                rep.Test_CaseId = dr["TC_ID"].ToString();
                                // Row values overwrite Test_CaseId and Name from the JSON, so the
                                // database row is what identifies the report.
                                rep.TestCaseId = int.Parse(rep.Test_CaseId);
                                rep.IsSaved = true;
                                rep.Name = dr["NAME"].ToString();
                                var dsCollection = collection[0].Children;
                                // The parent is searched only among the root's direct children,
                                // matching PARENT_ID as text. The TC_ID sort is what lets the
                                // parent row be read before its report. If nothing matches, parent
                                // is null and the Add below throws, ending the load.
                                var parent = (PBIWorkspace)dsCollection.Where(tc => tc.Test_CaseId.Equals(dr["PARENT_ID"].ToString())).FirstOrDefault();
                                rep.Parent = parent;
                                parent.Children.Add(rep);
                                // The report's stored data is loaded as soon as it is attached,
                                // using the model's repository and the report's numeric id.
                                Load_Data(rep, model, int.Parse(rep.Test_CaseId), testPlan);
                            }
                            rep.Description = dr["DESCRIPTION"].ToString();
                        }
                    }
                    DB.Close(cmd);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, and callers get whatever was built up to the
                // failing row.
                Logger4Net.WriteException(ex);
            }
            return collection;
        }
        /// <summary>
        /// Throws JsonSerializationException when any $type property, at any depth, names an
        /// assembly other than the one defining PBIReport. Returns without checking when the JSON
        /// root is not an object or array.
        /// </summary>
        private static void EnsureModelTypeNames(string json)
        {
            var root = JToken.Parse(json) as JContainer;
            if (root == null)
                return;
            var modelAssembly = typeof(PBIReport).Assembly.GetName().Name;
            foreach (var property in root.Descendants().OfType<JProperty>().Where(p => p.Name == "$type"))
            {
                var typeName = property.Value.ToString();
                // Only the text after the last ']' is kept, so a generic name is judged by its
                // outer assembly. For "Ns.Report, Models" there is no ']', LastIndexOf gives -1
                // and the whole string is kept. For "List`1[[Ns.Page, Models]], mscorlib" only ",
                // mscorlib" remains.
                var assemblyName = typeName.Substring(typeName.LastIndexOf(']') + 1);
                // The assembly is whatever follows the first comma, trimmed, so ", mscorlib" gives
                // "mscorlib", which differs from the model assembly and is rejected. Any further
                // comma-separated parts, such as a version, stay in the string and make the
                // comparison fail.
                assemblyName = assemblyName.Substring(assemblyName.IndexOf(',') + 1).Trim();
                if (!string.Equals(assemblyName, modelAssembly, StringComparison.OrdinalIgnoreCase))
                    throw new JsonSerializationException("Type '" + typeName + "' is not a report model type.");
            }
        }
        /// <summary>
        /// Fills benchmark data, filters and filter table lists for a report and its pages and
        /// visuals from one GET_POWERBI_DATA_ITEMS result, matching each model to a row by its
        /// Test_CaseId. It also loads data rules for visuals that have a table name. Exceptions not
        /// caught per field are logged and end the load, and fields already set stay set.
        /// </summary>
        public static void Load_Data(PBITestCaseBase _tcModel, BIModel model, int Report_Id, TestPlan testplan)//load data
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                // Unlike LoadTestCases, this reads from the repository of the model passed in, not
                // the selected repository.
                DBManager.AddDatabase(model.Repository);
                var database = DBManager.Databases[model.Repository.Display_name];
                using (var cmd = DB.CreateProcedure(database, "GET_POWERBI_DATA_ITEMS"))
                {
                    cmd.SetParameter("V_TC_ID", Report_Id);
                    cmd.SetParameter("V_PARENT_ID", _tcModel.Parent_Testcase_Id);
                    cmd.SetParameter("V_ID", _tcModel.Test_CaseId.ToString());
                    var result = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (result != null)
                    {
                        // The ID column is compared as quoted text. The report itself must have a
                        // row, because with none _tc_row[0] throws and neither pages nor visuals
                        // are loaded.
                        var _tc_row = result.Select("ID = '" + _tcModel.Test_CaseId + "'");
                        var data = _tc_row[0]["DATA"];
                        if (data != DBNull.Value)
                            _tcModel.BenchmarkData = (byte[])data;
                        var filters = _tc_row[0]["FILTERS"];
                        if (filters != DBNull.Value)
                            _tcModel.FiltersData = (byte[])filters;
                        var filtersList = _tc_row[0]["FILTERS_TABLE_LIST"];
                        // FILTERS_TABLE_LIST holds UTF-8 encoded JSON for a list of DataSetTables.
                        if (filtersList != DBNull.Value)
                            _tcModel.FilterTableList = JsonConvert.DeserializeObject<System.Collections.ObjectModel.ObservableCollection<DataSetTables>>(System.Text.Encoding.UTF8.GetString((byte[])filtersList));
                        // Pages are linked back to this report and marked saved before their rows
                        // are read.
                        for (int i = 0; i < _tcModel.Children.Count; i++)
                        {
                            _tcModel.Children[i].IsSaved = true;
                            _tcModel.Children[i].Parent = _tcModel;
                            var _tc_rows = result.Select("ID = '" + _tcModel.Children[i].Test_CaseId + "'");
                            object tcData;
                            // Each page field has its own empty catch, so a page with no row,
                            // where _tc_rows[0] throws, just keeps its existing values. TestPlan
                            // is assigned before that index, so it is always set.
                            try
                            {
                                _tcModel.Children[i].TestPlan = testplan;
                                tcData = _tc_rows[0]["DATA"];
                                if (tcData != DBNull.Value)
                                    _tcModel.Children[i].BenchmarkData = (byte[])tcData;
                            }
                            catch (Exception)
                            {
                            }
                            object tcfilters;
                            try
                            {
                                tcfilters = _tc_rows[0]["FILTERS"];
                                if (tcfilters != DBNull.Value)
                                    _tcModel.Children[i].FiltersData = (byte[])tcfilters;
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                var tcfiltersList = _tc_rows[0]["FILTERS_TABLE_LIST"];
                                if (tcfiltersList != DBNull.Value)
                                    _tcModel.Children[i].FilterTableList = JsonConvert.DeserializeObject<System.Collections.ObjectModel.ObservableCollection<DataSetTables>>(System.Text.Encoding.UTF8.GetString((byte[])tcfiltersList));
                            }
                            catch (Exception)
                            {
                            }

                            // Visuals get IsSaved, Parent and TestPlan whether or not a row exists
                            // for them; everything after that is skipped for a visual with no row.
                            for (int j = 0; j < _tcModel.Children[i].Children.Count; j++)
                            {
                                _tcModel.Children[i].Children[j].IsSaved = true;
                                // Parent must be set to the page here, because the rules call
                                // below reads Parent.Test_CaseId for V_PAGE_ID.
                                _tcModel.Children[i].Children[j].Parent = _tcModel.Children[i];
                                _tcModel.Children[i].Children[j].TestPlan = testplan;
                                var visual_rows = result.Select("ID = '" + _tcModel.Children[i].Children[j].Test_CaseId + "'");
                                if (visual_rows.Count() != 0)
                                {
                                    object visualData;
                                    try
                                    {
                                        visualData = visual_rows[0]["DATA"];
                                        if (visualData != DBNull.Value)
                                            _tcModel.Children[i].Children[j].BenchmarkData = (byte[])visualData;
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    // Unlike DATA, FILTERS and FILTERS_TABLE_LIST sit outside any
                                    // local try. A failing cast or bad JSON here goes to the
                                    // method's outer catch and stops the remaining pages and
                                    // visuals.
                                    var visualfilters = visual_rows[0]["FILTERS"];
                                    if (visualfilters != DBNull.Value)
                                        _tcModel.Children[i].Children[j].FiltersData = (byte[])visualfilters;

                                    var visualfiltersList = visual_rows[0]["FILTERS_TABLE_LIST"];
                                    if (visualfiltersList != DBNull.Value)
                                        _tcModel.Children[i].Children[j].FilterTableList = JsonConvert.DeserializeObject<System.Collections.ObjectModel.ObservableCollection<DataSetTables>>(System.Text.Encoding.UTF8.GetString((byte[])visualfiltersList));

                                    try
                                    {
                                        // A child that is not a PBIVisual makes the as-cast null
                                        // and the Table_Name access throw. The catch below logs it
                                        // and the load goes on with the next visual. Rules are
                                        // queried only for visuals with a non-empty Table_Name.
                                        if (!String.IsNullOrEmpty((_tcModel.Children[i].Children[j] as PBIVisual).Table_Name))
                                        {
                                            using (var cmd1 = DB.CreateProcedure(database, "GET_POWERBIVISUAL_RULES"))
                                            {
                                                cmd1.SetParameter("V_TP_ID", testplan.Id);
                                                cmd1.SetParameter("V_REPORT_TC_ID", Report_Id.ToString());
                                                cmd1.SetParameter("V_PAGE_ID", _tcModel.Children[i].Children[j].Parent.Test_CaseId.ToString());
                                                cmd1.SetParameter("V_VISUAL_ID", _tcModel.Children[i].Children[j].Test_CaseId.ToString());
                                                var result1 = DB.CreateCachedDataSet(cmd1, "Result").Tables[0];
                                                if (result1 != null)
                                                {
                                                    // Rules are appended to Rule_Collection without
                                                    // clearing it first.
                                                    foreach (DataRow dr1 in result1.Rows)
                                                    {
                                                        var Validation = new Visual_DataRules();
                                                        Validation.Rule_Id = int.Parse(dr1["RULE_ID"].ToString());
                                                        Validation.Rule_Name = dr1["RULE_NAME"].ToString();
                                                        var Select_Query_Data = dr1["RULE_QUERY"];
                                                        if (Select_Query_Data != DBNull.Value)
                                                        {
                                                            Validation.Query = System.Text.Encoding.UTF8.GetString((byte[])dr1["RULE_QUERY"]);
                                                        }
                                                        // BAD_DATA_FLAG and Is_Enabled must read as True or
                                                        // False, in any case, for bool.Parse. Anything else
                                                        // throws and is logged below, which skips the
                                                        // visual's remaining rules while rules already added
                                                        // stay.
                                                        Validation.bad_records = bool.Parse(dr1["BAD_DATA_FLAG"].ToString());
                                                        // good_records is cleared only when the rule flags
                                                        // bad data; otherwise it keeps whatever
                                                        // Visual_DataRules sets by default.
                                                        if (Validation.bad_records)
                                                            Validation.good_records = false;
                                                        Validation.Description = dr1["DESCRIPTION"].ToString();
                                                        Validation.Is_Enabled = bool.Parse(dr1["Is_Enabled"].ToString());
                                                        (_tcModel.Children[i].Children[j] as PBIVisual).Rule_Collection.Add(Validation);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // A rule failure is logged per visual, so it does not stop
                                        // the other visuals or pages.
                                        Logger4Net.WriteException(ex);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors stay inside Load_Data, so LoadTestCases goes on with its next row even if
                // this report's data failed to load.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
