/*
 * Loads the Power BI test cases saved for a test plan from its repository database and rebuilds
 * them as a tree of workspace, groups, reports, pages and visuals. LoadPBIReports runs the
 * GET_POWERBI_TEST_CASES procedure and turns each returned row into the node type named by its
 * MODEL_TYPE column. It fills the node from the row's columns, using fallback values for most
 * optional ones. It then hangs the node under a parent already in the tree, so the procedure must
 * return parents before their children. The finished tree is passed to LoadPBIReportsData before
 * it is returned.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Newtonsoft.Json;
using System.Data.Common;
using System.Text;

namespace Selvivik.TestPlans.Data
{
    public partial class DBHelper
    {
        /// <summary>
        /// Returns a collection whose single root is the workspace node, or an empty collection
        /// when the inputs are invalid, no root row arrives, or an exception occurs before one
        /// does. The tree is matched through testPlan.BIModel for users, while model supplies only
        /// the repository and is passed on to LoadPBIReportsData.
        /// </summary>
        public static PBITestCaseBaseCollection LoadPBIReports(TestPlan testPlan, BIModel model)
        {
            // Returned unchanged on invalid input and replaced outright when a root workspace row
            // is read, so nodes added before that row are discarded.
            var reportCollection = new PBITestCaseBaseCollection();

            try
            {
                ConfigurationHelper.SetCultureSettings();

                // Only model.Repository is needed for the database call; testPlan.BIModel is not
                // checked here, and a null there surfaces later as an exception caught by the
                // outer handler.
                if (testPlan == null || model == null || model.Repository == null)
                {
                    Logger4Net.Write(LogLevel.Error, "Input parameters for LoadReports can not be null.");
                    return reportCollection;
                }

                // The repository is registered first so that the lookup by Display_name on the
                // next line can find it.
                DBManager.AddDatabase(model.Repository);
                Database database = DBManager.Databases[model.Repository.Display_name];

                using (DbCommand cmd = DB.CreateProcedure(database, "GET_POWERBI_TEST_CASES"))
                {
                    cmd.SetParameter("V_TP_ID", testPlan.Id);
                    // Only the first table of the returned data set is read; a data set without
                    // tables throws and ends the load through the outer catch.
                    DataTable dt = DB.CreateCachedDataSet(cmd, "Result").Tables[0];
                    if (dt != null)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            // These defaults stand in case MODEL_TYPE does not parse. In that case
                            // modelType stays WorkSpace, and the switch below builds a workspace
                            // node.
                            var modelType = BIModelType.WorkSpace;
                            PBITestCaseBase report = new PBIWorkspace();
                            try
                            {
                                modelType = (BIModelType)Enum.Parse(typeof(BIModelType), row["MODEL_TYPE"].ToString());
                            }
                            catch
                            {
                                report.ModelType = BIModelType.Report;
                            }

                            // Only four types get their own class. A Group row, or any other value
                            // not listed, keeps the PBIWorkspace instance created above, and its
                            // ModelType is set to the parsed value a few lines down.
                            switch (modelType)
                            {
                                case BIModelType.WorkSpace:
                                    report = new PBIWorkspace();
                                    break;
                                case BIModelType.Report:
                                    report = new PBIReport();
                                    break;
                                case BIModelType.ReportPage:
                                    report = new PBIPage();
                                    // Pages are loaded collapsed, while the other node types keep
                                    // their class's default expansion.
                                    report.IsExpanded = false;
                                    break;
                                case BIModelType.Visual:
                                    report = new PBIVisual();
                                    break;
                            }
                            report.Name = row["NAME"].ToString();
                            // The root node always shows the fixed label, whatever NAME holds.
                            if(modelType.Equals(BIModelType.WorkSpace))
                            {
                                report.Name = "All Reports";
                            }
                            report.IsSelected = true;
                            report.ModelType = modelType;
                            // TC_ID and ACCESS are parsed without a local fallback, so a missing
                            // or non-numeric value throws to the outer catch and stops the whole
                            // load, leaving the tree as built so far.
                            report.TestCaseId = Int32.Parse(row["TC_ID"].ToString());
                            report.TestPlan = testPlan;
                            int parentId = 0;
                            // TryParse writes 0 when the text does not parse, so a DBNull or blank
                            // PARENT_ID reads as 0. Together with the WorkSpace type, that marks
                            // the root row below.
                            Int32.TryParse(row["PARENT_ID"].ToString(), out parentId);
                            report.Parent_Id = parentId;
                            report.BenchmarkUpdate = string.Empty;
                            report.Access = (RunStatus)Int32.Parse(row["ACCESS"].ToString());
                            try
                            {
                                // A DBNull status becomes an empty string, which fails Int32.Parse
                                // and falls back to None.
                                report.final_status = (RunStatus)Int32.Parse(row["FINAL_STATUS"].ToString());
                            }
                            catch
                            {
                                report.final_status = RunStatus.None;
                            }
                            try
                            {
                                report.NoOfUsers = Int32.Parse(row["NOOFUSERS"].ToString());
                            }
                            catch
                            {
                            }

                            // If the row's BI connection differs from the plan's, users come from
                            // the plan model's mapping. The row's BI_USER_NAME is tried first,
                            // then the user matching the plan model's own names. If the connection
                            // is the plan's, the connection and user are resolved from the tree
                            // data.
                            int biId = Int32.Parse(row["BI_CONN_ID"].ToString());
                            if (biId != testPlan.BIModel.Id)
                            {
                                BIModel model1 = testPlan.BIModel;
                                string biuser = row["BI_USER_NAME"].ToString();
                                report.UserCollection = TreeModelData.Instance.GetUserCollection(model1.Mapping);
                                try
                                {
                                    if (report.UserCollection != null)
                                    {
                                        // FirstOrDefault leaves BIModel null when no user has this
                                        // ActualUserName, which triggers the fallback on the next
                                        // check.
                                        report.BIModel = report.UserCollection.Where(u => u.ActualUserName == biuser).FirstOrDefault();
                                    }
                                    if (report.BIModel == null && report.UserCollection != null)
                                    {
                                        // This fallback needs both ActualUserName and UserName to
                                        // match the plan model, so it can also end with a null
                                        // BIModel.
                                        report.BIModel = report.UserCollection.Where(u => u.ActualUserName == model1.ActualUserName && u.UserName == model1.UserName).FirstOrDefault();
                                    }
                                }
                                catch
                                {
                                    // The fallback is tried again only when there is a user
                                    // collection.
                                    if (report.UserCollection != null)
                                    {
                                        report.BIModel = report.UserCollection.Where(u => u.ActualUserName == model1.ActualUserName && u.UserName == model1.UserName).FirstOrDefault();
                                    }
                                }
                            }
                            else
                            {
                                // Only the children of the first top-level tree item are searched
                                // for the connection id. An empty Collection throws, and the outer
                                // catch handles it.
                                var biModel = TreeModelData.Instance.Collection[0].Children.Where(p => p.Id == biId).FirstOrDefault();
                                if (biModel == null)
                                {
                                    // If the id is not found among those children, the plan's own
                                    // model stands in, so the mapping and user names below always
                                    // come from a non-null model when the plan has one.
                                    biModel = testPlan.BIModel;
                                }
                                report.UserCollection = new BIModelCollection(TreeModelData.Instance.GetUserCollection(biModel.Mapping));
                                if (report.UserCollection != null)
                                {
                                    // The user chosen is the one whose ActualUserName and UserName
                                    // both equal those of the resolved connection.
                                    report.BIModel = report.UserCollection.Where(u => u.ActualUserName == biModel.ActualUserName && u.UserName == biModel.UserName).FirstOrDefault();
                                }
                            }

                            // Times are set only for non-null values, so a case that has never run
                            // keeps the default start and end times.
                            var queryResult = row["START_TIME"];
                            if (queryResult != DBNull.Value)
                            {
                                report.BenchmarkStartTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(queryResult));
                            }
                            queryResult = row["END_TIME"];
                            if (queryResult != DBNull.Value)
                            {
                                report.BenchmarkEndTime = TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(queryResult));
                            }


                            // The identifier strings below follow one pattern. A DBNull value
                            // becomes an empty string through ToString, while a missing column
                            // throws inside the try and also yields an empty string. Later tree
                            // matching compares these ids with Equals, so both cases match other
                            // empty ids.
                            try
                            {
                                report.GroupId = row["GROUP_ID"].ToString();
                            }
                            catch
                            {
                                report.GroupId = string.Empty;
                            }

                            try
                            {
                                report.ReportId = row["REPORT_ID"].ToString();
                            }
                            catch
                            {
                                report.ReportId = string.Empty;
                            }
                            try
                            {
                                report.PageId =row["PAGE_ID"].ToString();
                            }
                            catch
                            {
                                report.PageId = string.Empty;
                            }
                            try
                            {
                                report.VisualId = row["VISUAL_ID"].ToString();
                            }
                            catch
                            {
                                report.VisualId = string.Empty;
                            }
                            try
                            {
                                report.DatasetId = row["DATASET_ID"].ToString();
                            }
                            catch
                            {
                                report.DatasetId = string.Empty;
                            }
                            try
                            {
                                // The raw bytes are kept in UsersList and also decoded as UTF-8
                                // JSON into UsersRoleList. A decode or cast failure leaves
                                // UsersList null, but UsersRoleList is not reset.
                                queryResult = row["USERROLES_DATA"];
                                if (queryResult != DBNull.Value)
                                {
                                    report.UsersList = (byte[])queryResult;
                                    report.UsersRoleList = JsonConvert.DeserializeObject<UserandRoles>(Encoding.UTF8.GetString(report.UsersList));
                                }
                            }
                            catch
                            {
                                report.UsersList = null;
                            }
                            try
                            {
                                // The filter table list is stored as UTF-8 JSON bytes and rebuilt
                                // as an ObservableCollection of DataSetTables. A DBNull value
                                // leaves FilterTableList as the class default.
                                queryResult = row["FILTERSTABLELIST"];
                                if (queryResult != DBNull.Value)
                                {
                                    report.FilterTableList = JsonConvert.DeserializeObject<ObservableCollection<DataSetTables>>(Encoding.UTF8.GetString((byte[])queryResult));
                                }
                            }
                            catch
                            {
                                report.UsersList = null;
                            }
                            // The flag columns below use Boolean.Parse, which accepts only "True"
                            // or "False" in any letter case. A column holding 1 or 0, a DBNull
                            // (read as an empty string) or a missing column throws, so the flag
                            // becomes false.
                            try
                            {
                                report.IsMissing =  Boolean.Parse(row["IS_MISSING"].ToString());
                            }
                            catch
                            {
                                report.IsMissing = false;
                            }
                            try
                            {
                                report.Get_Report_Filters = Boolean.Parse(row["GET_REPORT_FILTERS"].ToString());
                            }
                            catch
                            {
                                report.Get_Report_Filters = false;
                            }
                            try
                            {
                                report.Get_Report_PDF = Boolean.Parse(row["GET_REPORT_PDF"].ToString());
                            }
                            catch
                            {
                                report.Get_Report_PDF = false;
                            }
                            try
                            {
                                report.Get_Page_PDF = Boolean.Parse(row["GET_PAGE_PDF"].ToString());
                            }
                            catch
                            {
                                report.Get_Page_PDF = false;
                            }
                            try
                            {
                                report.Get_Page_Filters = Boolean.Parse(row["GET_PAGE_FILTERS"].ToString());
                            }
                            catch
                            {
                                report.Get_Page_Filters = false;
                            }
                            try
                            {
                                report.Get_Visual_Filters = Boolean.Parse(row["GET_VISUAL_FILTERS"].ToString());
                            }
                            catch
                            {
                                report.Get_Visual_Filters = false;
                            }


                            try
                            {
                                report.Get_Visual_Data = Boolean.Parse(row["GET_VISUAL_DATA"].ToString());
                            }
                            catch
                            {
                                report.Get_Visual_Data = false;
                            }


                            try
                            {
                                report.Compare_Report_Filters = Boolean.Parse(row["COMPARE_REPORT_FILTERS"].ToString());
                            }
                            catch
                            {
                                report.Compare_Report_Filters = false;
                            }
                            try
                            {
                                report.Compare_Page_Filters = Boolean.Parse(row["COMPARE_PAGE_FILTERS"].ToString());
                            }
                            catch
                            {
                                report.Compare_Page_Filters = false;
                            }
                            try
                            {
                                report.Compare_Visual_Filters = Boolean.Parse(row["COMPARE_VISUAL_FILTERS"].ToString());
                            }
                            catch
                            {
                                report.Compare_Visual_Filters = false;
                            }
                            try
                            {
                                report.Comp_Visual_List = Boolean.Parse(row["COMP_VISUAL_LIST"].ToString());
                            }
                            catch
                            {
                                report.Comp_Visual_List = false;
                            }
                            try
                            {
                                report.Comp_Page_List = Boolean.Parse(row["COMP_PAGE_LIST"].ToString());
                            }
                            catch
                            {
                                report.Comp_Page_List = false;
                            }


                            try
                            {
                                report.EmbedUrl = row["EMBED_URL"].ToString();
                            }
                            catch
                            {
                                report.EmbedUrl = string.Empty;
                            }

                            try
                            {
                                report.WebUrl = row["WEB_URL"].ToString();
                            }
                            catch
                            {
                                report.WebUrl = string.Empty;
                            }
                            try
                            {
                                // double.Parse uses the thread's current culture, so "1.5" reads
                                // as 1.5 only where the culture's decimal separator is a period.
                                // Any failure sets 0.0.
                                report.LoadTime = double.Parse(row["LOAD_TIME"].ToString());
                            }
                            catch
                            {
                                report.LoadTime =0.0;
                            }
                            // This later parse decides the final NoOfUsers and sets 0 when the
                            // value is missing or not an integer.
                            try
                            {
                                report.NoOfUsers = Int32.Parse(row["NOOFUSERS"].ToString());
                            }
                            catch
                            {
                                report.NoOfUsers = 0;
                            }
                            // Title and VisualType are read outside any local try, so a visual row
                            // without these columns throws to the outer catch and ends the load.
                            if (report.ModelType.Equals(BIModelType.Visual))
                            {
                                (report as PBIVisual).Title = row["TITLE"].ToString();
                                (report as PBIVisual).VisualType = row["VISUALTYPE"].ToString();
                            }

                            try
                            {
                                // For an existing column, a null database value arrives as DBNull,
                                // whose ToString gives an empty Message. A missing column is
                                // swallowed and leaves Message unchanged.
                                var msg = row["MESSAGE"];
                                report.Message = msg == null ? string.Empty : msg.ToString();
                            }
                            catch
                            {
                            }

                            try
                            {
                                // Bookmark data is read only for reports and only when the column
                                // exists and holds a value. If APPLY_BOOKMARK does not parse as a
                                // boolean, the catch sets ApplyBookmark to false, and a
                                // BookmarkData already assigned is kept.
                                if (report.ModelType.Equals(BIModelType.Report))
                                {
                                    if (row.Table.Columns.Contains("BOOKMARKDATA") && row["BOOKMARKDATA"] != DBNull.Value)
                                    {
                                        (report as PBIReport).BookmarkData = (row["BOOKMARKDATA"].ToString());
                                    }
                                    report.ApplyBookmark = Boolean.Parse(row["APPLY_BOOKMARK"].ToString());
                                }
                            }
                            catch (Exception)
                            {
                                report.ApplyBookmark = false;
                            }
                            // Loaded nodes are flagged as saved and not new, which sets them apart
                            // from nodes created in the editor.
                            report.IsSaved = true;
                            report.Is_New = false;
                            try
                            {
                                PBIResultDataType resultDataType = PBIResultDataType.Source;
                                // Parsing ignores case, so "source" and "SOURCE" both match. When
                                // the text does not parse, TryParse writes the enum's zero value
                                // into resultDataType in place of the initializer.
                                Enum.TryParse(row["DATA_RESULTSET"].ToString(), true, out resultDataType);
                                report.Data_ResultSet = resultDataType;
                            }
                            catch
                            { }

                            try
                            {
                                // Mapping fields apply only to reports. A bad MAPPING_CONNECTIONID
                                // skips just the connection lookup. A missing mapping column
                                // throws to the outer empty catch and leaves the fields after it
                                // unset.
                                if (report.ModelType.Equals(BIModelType.Report))
                                {
                                    try
                                    {
                                        (report as PBIReport).Mapping_ConnectionId = Int32.Parse(row["MAPPING_CONNECTIONID"].ToString());
                                        (report as PBIReport).Mapping_Connection = TreeModelData.Instance.GetBIConnection((report as PBIReport).Mapping_ConnectionId);
                                    }
                                    catch
                                    {
                                    }

                                    (report as PBIReport).Mapping_Name = row["MAPPING_NAME"].ToString();
                                    (report as PBIReport).Mapping_ReportId = row["MAPPING_REPORTID"].ToString();
                                    (report as PBIReport).Mapping_GroupId = row["MAPPING_GROUPID"].ToString();
                                    (report as PBIReport).Mapping_EmbedUrl = row["MAPPING_EMBEDURL"].ToString();
                                    (report as PBIReport).Mapping_WorkspaceName = row["MAPPING_WORKSPACENAME"].ToString();
                                }
                            }
                            catch
                            {
                            }

                            try
                            {
                                // FILTERS_EDITED is optional. When the column is absent or null,
                                // FilterDataEdited keeps its class default rather than being
                                // forced to false.
                                if (row.Table.Columns.Contains("FILTERS_EDITED") && row["FILTERS_EDITED"] != DBNull.Value)
                                {
                                    report.FilterDataEdited = Boolean.Parse(row["FILTERS_EDITED"].ToString());
                                }
                            }
                            catch (Exception)
                            {
                            }
                            report.IsSaved = true;

                            // The root is a WorkSpace row with Parent_Id 0. It starts a fresh
                            // collection, and every later row is attached beneath
                            // reportCollection[0]. If another row comes before any root, indexing
                            // the empty collection throws to the outer catch.
                            if (report.Parent_Id == 0 && report.ModelType.Equals(BIModelType.WorkSpace))
                            {
                                reportCollection = new PBITestCaseBaseCollection(report);
                            }
                            else
                            {
                                switch (report.ModelType)
                                {
                                    // Groups always attach directly under the root with no
                                    // duplicate check, so the same GroupId read twice gives two
                                    // group nodes.
                                    case BIModelType.Group:
                                        report.Parent = reportCollection[0];
                                        reportCollection[0].Children.Add(report);
                                        break;
                                    // A report attaches only to a group directly under the root
                                    // that has the same GroupId. With no such group, the row is
                                    // dropped. Parent is set only when the group holds no report
                                    // with this ReportId yet.
                                    case BIModelType.Report:
                                        if (reportCollection[0].Children.Where(p => p.ModelType.Equals(BIModelType.Group) && p.GroupId.Equals(report.GroupId)).Count() > 0)
                                        {
                                            var repte = reportCollection[0].Children.Where(p => p.ModelType.Equals(BIModelType.Group) && p.GroupId.Equals(report.GroupId)).FirstOrDefault();

                                            if (repte.Children.Where(p => p.ModelType.Equals(BIModelType.Report) && p.ReportId.Equals(report.ReportId)).Count() == 0)
                                            {
                                                report.Parent = repte;
                                            }
                                            repte.Children.Add(report);
                                        }
                                       
                                        break;
                                    // A page needs a group with its GroupId among the items found
                                    // by FindItem. It also needs a report with the same GroupId
                                    // and ReportId whose TestCaseId equals the page's Parent_Id.
                                    // For example, a page with Parent_Id 3, GroupId "g" and
                                    // ReportId "r" attaches only under the report row whose TC_ID
                                    // was 3 and whose ids are "g" and "r".
                                    case BIModelType.ReportPage:
                                        if (reportCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Group) && p.GroupId.Equals(report.GroupId)).Count() > 0)
                                        {
                                            if (reportCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Report) && p.GroupId.Equals(report.GroupId) && p.ReportId.Equals(report.ReportId) && p.TestCaseId.Equals(report.Parent_Id)).Count() > 0)
                                            {
                                                var parentcheckval = reportCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.Report) && p.GroupId.Equals(report.GroupId) && p.ReportId.Equals(report.ReportId) && p.TestCaseId.Equals(report.Parent_Id)).FirstOrDefault();
                                                // A second page row with the same PageId under the
                                                // same report is skipped, so each page appears once
                                                // per report.
                                                if (parentcheckval.Children.Where(p => p.ModelType.Equals(BIModelType.ReportPage) && p.PageId.Equals(report.PageId)).Count() == 0)
                                                {
                                                    report.Parent = parentcheckval;
                                                    parentcheckval.Children.Add(report);
                                                }
                                            }
                                        }

                                        break;
                                    // A visual first needs a matching group directly under the
                                    // root. It then needs a page with equal GroupId, ReportId and
                                    // PageId whose TestCaseId equals the visual's Parent_Id. A
                                    // VisualId already present under that page is skipped.
                                    case BIModelType.Visual:
                                        if (reportCollection[0].Children.Where(p => p.ModelType.Equals(BIModelType.Group) && p.GroupId.Equals(report.GroupId)).Count() > 0)
                                        {
                                            if (reportCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.ReportPage) && p.GroupId.Equals(report.GroupId) && p.ReportId.Equals(report.ReportId) && p.PageId.Equals(report.PageId) && p.TestCaseId.Equals(report.Parent_Id)).Count() > 0)
                                            {
                                                var parentPage = reportCollection[0].Children.FindItem(p => p.Children).Where(p => p.ModelType.Equals(BIModelType.ReportPage) && p.GroupId.Equals(report.GroupId) && p.ReportId.Equals(report.ReportId) && p.PageId.Equals(report.PageId) && p.TestCaseId.Equals(report.Parent_Id)).FirstOrDefault();
                                                if (parentPage.Children.Where(p => p.ModelType.Equals(BIModelType.Visual) && p.VisualId.Equals(report.VisualId)).Count() == 0)
                                                {
                                                    report.Parent = parentPage;
                                                    parentPage.Children.Add(report);
                                                }
                                            }
                                        }

                                        break;
                                    // WorkSpace rows with a non-zero Parent_Id, and any type
                                    // without a case above, are not added to the tree.
                                    default:

                                        break;
                                }
                            }
                        }
                    }
                    // Close runs only when every row was read without an escaping exception. The
                    // using block still disposes the command on any path.
                    DB.Close(cmd);
                }
                // The second loading step runs only when a root was built; an exception thrown
                // earlier skips it.
                if (reportCollection != null && reportCollection.Count > 0)
                {
                    DBHelper.LoadPBIReportsData(testPlan, model, reportCollection);
                }

            }
            catch (Exception ex)
            {
                // Every failure not handled inside the row loop ends here. It is logged, and the
                // method still returns the collection as it stood when the failure occurred.
                Logger4Net.WriteException(ex);
            }

            return reportCollection;
        }
    }
}
