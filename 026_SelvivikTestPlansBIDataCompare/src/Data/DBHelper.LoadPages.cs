/*
 * Loads the data-compare test cases of a test plan from its repository database and attaches the
 * page information each one compares. LoadPages runs the GET_DC_TESTCASES procedure and turns each
 * returned row into a DataCompareModel, resolving its BI and database connections through
 * TreeModelData and falling back to the plan's own connections. It then sorts the models by test
 * case id and hands the whole collection to LoadPagesData. LoadPagesData fills each model in
 * parallel from saved results and, where a source pages query exists, runs it to derive
 * DC_Source_PageNames and the page filter collection. DetermineTableauModelType classifies Tableau
 * paths for LoadPages, and ExecuteTargetQuery runs a query against a DBModel connection and raises
 * errors reported in the data set's extended properties.
 */
using Selvivik.AutomationServer.Tasks;
using Selvivik.AutomationServer.Tasks.Datacompare;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Snowflake.Data.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.BIDataCompare.Data
{
  public partial class DBHelper
  {
    /// <summary>
    /// Returns an empty collection when any input is missing. When a later step throws, the
    /// exception is logged, and the models built before the failure are still sorted and returned
    /// without LoadPagesData having run.
    /// </summary>
    public static DataCompareModelCollection LoadPages(TestPlan testPlan, BIModel model)
    {
      DataCompareModelCollection reportsCollection = new DataCompareModelCollection();
      try
      {
        ConfigurationHelper.SetCultureSettings();
        if (testPlan == null || model == null || model.Repository == null)
        {
          Logger4Net.Write(LogLevel.Error, "Input parameters for LoadReports can not be null.");
          return reportsCollection;
        }
        DBManager.AddDatabase(model.Repository);
        // The registered database is read back by the repository's Display_name.
        Database currentDatabase = DBManager.Databases[model.Repository.Display_name];
        DbCommand cmnd = DB.CreateProcedure(currentDatabase, "GET_DC_TESTCASES");
        try
        {
          cmnd.SetParameter("V_TP_ID", testPlan.Id);
          // Only the first table of the cached data set is read, and each of its rows is one test
          // case.
          DataTable table = DB.CreateCachedDataSet(cmnd, "Result").Tables[0];
          if (table != null)
          {
            foreach (DataRow dataRow in table.Rows)
            {
              DataCompareModel dataCompareModel = new DataCompareModel();
              // int.Parse throws on an empty or non-numeric id. That ends the whole loop in the
              // outer catch, but rows already added stay in the collection.
              dataCompareModel.TestplanId = int.Parse(dataRow["TESTPLAN_ID"].ToString());
              dataCompareModel.TestCaseId = int.Parse(dataRow["TC_ID"].ToString());
              dataCompareModel.Is_New = false;
              int biconnId1 = int.Parse(dataRow["BICONN_ID_ONE"].ToString());
              BIModel biModel = (BIModel) null;
              // When the stored source connection id differs from the plan's BIModel, the plan's
              // connection is used and the stored user name picks the matching user entry.
              // Otherwise the stored id is resolved and that connection's own user entry is
              // chosen.
              if (biconnId1 != testPlan.BIModel.Id)
              {
                biModel = testPlan.BIModel;
                BIModelCollection userCollection = TreeModelData.Instance.GetUserCollection(biModel.Mapping);
                string user1 = dataRow["BICONN_ID_ONE_USER"].ToString();
                try
                {
                  // The first match uses the row's stored user name alone. For example, a
                  // BICONN_ID_ONE_USER of svc picks the first entry whose ActualUserName is svc.
                  if (userCollection != null)
                    dataCompareModel.BICONN_ID_ONE = userCollection.Where<BIModel>((Func<BIModel, bool>) (u => u.ActualUserName == user1)).FirstOrDefault<BIModel>();
                  // With no match, or a match whose Id is 0, the entry whose actual and user names
                  // both equal the plan connection's is used instead. The result is null when
                  // there is no user collection.
                  if (dataCompareModel.BICONN_ID_ONE == null || dataCompareModel.BICONN_ID_ONE.Id == 0)
                  {
                    DataCompareModel dataCompareModel1 = dataCompareModel;
                    BIModelCollection biModelCollection = userCollection;
                    Func<BIModel, bool> func = (Func<BIModel, bool>) (u => u.ActualUserName == biModel.ActualUserName && u.UserName == biModel.UserName);
                    dataCompareModel1.BICONN_ID_ONE = biModelCollection != null ? biModelCollection.Where<BIModel>(func).FirstOrDefault<BIModel>() : (BIModel) null;
                  }
                }
                catch
                {
                  // Reached when the lookup above throws; it repeats the fallback match directly
                  // on userCollection.
                  dataCompareModel.BICONN_ID_ONE = userCollection.Where<BIModel>((Func<BIModel, bool>) (u => u.ActualUserName == biModel.ActualUserName && u.UserName == biModel.UserName)).FirstOrDefault<BIModel>();
                }
              }
              else
              {
                // An id unknown to TreeModelData falls back to the plan's BIModel, so Mapping
                // below is read from the plan's model in that case.
                biModel = TreeModelData.Instance.GetBIConnection(biconnId1);
                if (biModel == null)
                {
                  biModel = testPlan.BIModel;
                }
                BIModelCollection userCollection = TreeModelData.Instance.GetUserCollection(biModel.Mapping);
                if (userCollection != null)
                {
                  DataCompareModel dataCompareModel2 = dataCompareModel;
                  BIModelCollection biModelCollection = userCollection;
                  Func<BIModel, bool> func = (Func<BIModel, bool>) (u => u.ActualUserName == biModel.ActualUserName && u.UserName == biModel.UserName);
                  dataCompareModel2.BICONN_ID_ONE = biModelCollection != null ? biModelCollection.Where<BIModel>(func).FirstOrDefault<BIModel>() : (BIModel) null;
                }
              }
              // The target connection follows the source logic, but only when the plan has a
              // BIModelTwo; otherwise BICONN_ID_TWO is left unset.
              int biconnId2 = int.Parse(dataRow["BICONN_ID_TWO"].ToString());
              BIModel biModel_Two = (BIModel) null;
              if (testPlan.BIModelTwo != null)
              {
                if (biconnId2 != testPlan.BIModelTwo.Id)
                {
                  biModel_Two = testPlan.BIModelTwo;
                  BIModelCollection userCollection = TreeModelData.Instance.GetUserCollection(biModel_Two.Mapping);
                  string user2 = dataRow["BICONN_ID_TWO_USER"].ToString();
                  try
                  {
                    if (userCollection != null)
                      dataCompareModel.BICONN_ID_TWO = userCollection.Where<BIModel>((Func<BIModel, bool>) (u => u.ActualUserName == user2)).FirstOrDefault<BIModel>();
                    if (dataCompareModel.BICONN_ID_TWO == null || dataCompareModel.BICONN_ID_TWO.Id == 0)
                    {
                      DataCompareModel dataCompareModel3 = dataCompareModel;
                      BIModelCollection biModelCollection = userCollection;
                      Func<BIModel, bool> func = (Func<BIModel, bool>) (u => u.ActualUserName == biModel_Two.ActualUserName && u.UserName == biModel_Two.UserName);
                      dataCompareModel3.BICONN_ID_TWO = biModelCollection != null ? biModelCollection.Where<BIModel>(func).FirstOrDefault<BIModel>() : (BIModel) null;
                    }
                  }
                  catch
                  {
                    dataCompareModel.BICONN_ID_TWO = userCollection.Where<BIModel>((Func<BIModel, bool>) (u => u.ActualUserName == biModel_Two.ActualUserName && u.UserName == biModel_Two.UserName)).FirstOrDefault<BIModel>();
                  }
                }
                else
                {
                  biModel_Two = TreeModelData.Instance.GetBIConnection(biconnId2);
                  if (biModel_Two == null)
                  {
                    biModel_Two = testPlan.BIModelTwo;
                  }
                  BIModelCollection userCollection = TreeModelData.Instance.GetUserCollection(biModel_Two.Mapping);
                  if (userCollection != null)
                  {
                    DataCompareModel dataCompareModel4 = dataCompareModel;
                    BIModelCollection biModelCollection = userCollection;
                    Func<BIModel, bool> func = (Func<BIModel, bool>) (u => u.ActualUserName == biModel_Two.ActualUserName && u.UserName == biModel_Two.UserName);
                    dataCompareModel4.BICONN_ID_TWO = biModelCollection != null ? biModelCollection.Where<BIModel>(func).FirstOrDefault<BIModel>() : (BIModel) null;
                  }
                }
              }
              // DBCONN_ID_ONE is resolved straight from the stored id, while the second database
              // connection depends on the plan's DBModel.
              int biconnId3 = int.Parse(dataRow["DBCONN_ID_ONE"].ToString());
              int biconnId4 = int.Parse(dataRow["DBCONN_ID_TWO"].ToString());
              dataCompareModel.DBCONN_ID_ONE = TreeModelData.Instance.GetDBConnection(biconnId3);
              DBModel dbModel = (DBModel) null;
              if (testPlan.DBModel != null)
              {
                // A stored id that differs from the plan's DBModel is replaced by the plan's id.
                // An equal id is looked up, falls back to the plan's model when unknown, and is
                // then resolved again by that model's Id.
                if (biconnId4 != testPlan.DBModel.Id)
                {
                  dbModel = testPlan.DBModel;
                  dataCompareModel.DBCONN_ID_TWO = TreeModelData.Instance.GetDBConnection(dbModel.Id);
                }
                else
                {
                  dbModel = TreeModelData.Instance.GetDBConnection(biconnId4);
                  if (dbModel == null)
                  {
                    dbModel = testPlan.DBModel;
                  }
                  dataCompareModel.DBCONN_ID_TWO = TreeModelData.Instance.GetDBConnection(dbModel.Id);
                }
              }
              try
              {
                // Enum.Parse throws on an empty or unrecognised name, so each enum column here has
                // its own default: Data for the test case type, None for the compare type,
                // Aggregate for the result set and Report for the model type.
                dataCompareModel.TC_Type = (DataCompareTypes) Enum.Parse(typeof (DataCompareTypes), dataRow["TC_TYPE"].ToString());
              }
              catch
              {
                dataCompareModel.TC_Type = DataCompareTypes.Data;
              }
              try
              {
                dataCompareModel.Compare_Type = (DataValidationTypes) Enum.Parse(typeof (DataValidationTypes), dataRow["TC_COMPARE_TYPE"].ToString());
              }
              catch
              {
                dataCompareModel.Compare_Type = DataValidationTypes.None;
              }
              dataCompareModel.Source_Name = dataRow["SOURCE_NAME"].ToString();
              string s = dataRow["SOURCE_PATH"].ToString();
              dataCompareModel.Source_Path = s;
              dataCompareModel.DefaultFormat = dataRow["FORMAT"].ToString();
              try
              {
                dataCompareModel.Data_ResultSet = (ResultDataType) Enum.Parse(typeof (ResultDataType), dataRow["DATA_RESULTSET"].ToString());
              }
              catch
              {
                dataCompareModel.Data_ResultSet = ResultDataType.Aggregate;
              }
              // Doubled single quotes stored in the path are collapsed, so a stored Q1''s Sales
              // reads as Q1's Sales.
              if (!string.IsNullOrEmpty(dataCompareModel.Source_Path))
                dataCompareModel.Source_Path = dataCompareModel.Source_Path.Replace("''", "'");
              dataCompareModel.Source_SAP_REPORT_CUID = dataRow["SOURCE_SAP_REPORT_CUID"].ToString();
              dataCompareModel.Source_Project_Id = dataRow["SOURCE_PROJECT_ID"].ToString();
              dataCompareModel.Source_Workbook_id = dataRow["SOURCE_WORKBOOK_ID"].ToString();
              dataCompareModel.Source_Tab_User_id = dataRow["SOURCE_TAB_USER_ID"].ToString();
              dataCompareModel.Source_View_id = dataRow["SOURCE_VIEW_ID"].ToString();
              dataCompareModel.Source_tableau_content_url = dataRow["SOURCE_TB_CONTENT_URL"].ToString();
              dataCompareModel.Source_SiteId = dataRow["SOURCE_SITE_ID"].ToString();
              // Source times go through Convert.ToDateTime before ParseRequestDate. A DBNull
              // leaves the nullable property unset.
              object obj1 = dataRow["SOURCE_START_TIME"];
              if (obj1 != DBNull.Value)
                dataCompareModel.Source_startTime = new DateTime?(TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(obj1)));
              object obj2 = dataRow["SOURCE_END_TIME"];
              if (obj2 != DBNull.Value)
                dataCompareModel.Source_EndTime = new DateTime?(TreeModelData.Instance.ParseRequestDate(Convert.ToDateTime(obj2)));
              dataCompareModel.Target_Name = dataRow["TARGET_NAME"].ToString();
              dataCompareModel.Target_Path = dataRow["TARGET_PATH"].ToString();
              if (!string.IsNullOrEmpty(dataCompareModel.Target_Path))
                dataCompareModel.Target_Path = dataCompareModel.Target_Path.Replace("''", "'");
              dataCompareModel.Target_SAP_REPORT_CUID = dataRow["TARGET_SAP_REPORT_CUID"].ToString();
              dataCompareModel.Target_Project_Id = dataRow["TARGET_PROJECT_ID"].ToString();
              dataCompareModel.Target_Workbook_id = dataRow["TARGET_WORKBOOK_ID"].ToString();
              dataCompareModel.Target_Tab_User_id = dataRow["TARGET_TAB_USER_ID"].ToString();
              dataCompareModel.Target_View_id = dataRow["TARGET_VIEW_ID"].ToString();
              dataCompareModel.Target_tableau_content_url = dataRow["TARGET_TB_CONTENT_URL"].ToString();
              dataCompareModel.Target_SiteId = dataRow["TARGET_SITE_ID"].ToString();
              dataCompareModel.Source_Table_Name = dataRow["SOURCE_TABLE_NAME"].ToString();
              dataCompareModel.Target_Table_Name = dataRow["TARGET_TABLE_NAME"].ToString();
              // The target, created and modified dates are passed to ParseRequestDate as strings
              // through Convert.ToString, unlike the source times above.
              object Target_startTime = dataRow["TARGET_START_TIME"];
              if (Target_startTime != DBNull.Value)
                dataCompareModel.Target_startTime = new DateTime?(TreeModelData.Instance.ParseRequestDate(Convert.ToString(Target_startTime)));
              object Target_EndTime = dataRow["TARGET_END_TIME"];
              if (Target_EndTime != DBNull.Value)
                dataCompareModel.Target_EndTime = new DateTime?(TreeModelData.Instance.ParseRequestDate(Convert.ToString(Target_EndTime)));
              object CreatedDate = dataRow["CREATED_DATE"];
              if (CreatedDate != DBNull.Value)
                dataCompareModel.CreatedDate = new DateTime?(TreeModelData.Instance.ParseRequestDate(Convert.ToString(CreatedDate)));
              object ModifiedDate = dataRow["MODIFIED_DATE"];
              if (ModifiedDate != DBNull.Value)
                dataCompareModel.ModifiedDate = new DateTime?(TreeModelData.Instance.ParseRequestDate(Convert.ToString(ModifiedDate)));
              dataCompareModel.Owner_Created = dataRow["OWNER_CREATED"].ToString();
              dataCompareModel.Owner_updated = dataRow["OWNER_UPDATED"].ToString();
              try
              {
                dataCompareModel.Model_type = (BIModelType) Enum.Parse(typeof (BIModelType), dataRow["MODEL_TYPE"].ToString());
              }
              catch
              {
                dataCompareModel.Model_type = BIModelType.Report;
              }
              // Derives each side's model type from its connection software. Tableau paths are
              // classified by DetermineTableauModelType, and Business Objects or BiServer paths
              // ending in .xdo become Bursting. If either connection is null, the property access
              // throws, and the catch sets both sides to Report, overwriting anything set earlier
              // in this block.
              try
              {
                if (dataCompareModel.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                  // A null result, which comes from an empty path, leaves Source_ModelType as it
                  // was.
                  object obj3 = DetermineTableauModelType(dataCompareModel.Source_Path.Replace("''", "'"));
                  if (obj3 != null)
                    dataCompareModel.Source_ModelType = (BIModelType) obj3;
                }
                if (dataCompareModel.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.TABLEAU)
                {
                  object obj4 = DetermineTableauModelType(dataCompareModel.Target_Path.Replace("''", "'"));
                  if (obj4 != null)
                    dataCompareModel.Target_ModelType = (BIModelType) obj4;
                }
                if (dataCompareModel.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS || dataCompareModel.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.BiServer)
                {
                  // The path is trimmed first, so a value like /reports/x.xdo followed by a space
                  // still counts as a bursting report.
                  if (dataCompareModel.Source_Path.Replace("''", "'").Trim().EndsWith(".xdo"))
                    dataCompareModel.Source_ModelType = BIModelType.Bursting;
                }
                if (dataCompareModel.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS || dataCompareModel.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.BiServer)
                {
                  if (dataCompareModel.Target_Path.Replace("''", "'").Trim().EndsWith(".xdo"))
                    dataCompareModel.Target_ModelType = BIModelType.Bursting;
                }
              }
              catch
              {
                dataCompareModel.Source_ModelType = BIModelType.Report;
                dataCompareModel.Target_ModelType = BIModelType.Report;
              }
              // The IsDirty set here is cleared again for every model before LoadPages returns.
              dataCompareModel.IsSaved = true;
              dataCompareModel.IsDirty = true;
              dataCompareModel.Is_New = false;
              // Only a stored value of exactly 1 enables the refresh. Empty, 0 or non-numeric text
              // all give false, because TryParse leaves the result at 0.
              string str1 = dataRow["REFRESH_SOURCE_REPORTDATA"].ToString();
              int result1 = 0;
              int.TryParse(str1, out result1);
              dataCompareModel.RefreshSourceReportData = result1 == 1;
              string str2 = dataRow["REFRESH_TARGET_REPORTDATA"].ToString();
              int result2 = 0;
              int.TryParse(str2, out result2);
              dataCompareModel.RefreshTargetReportData = result2 == 1;
              try
              {
                // A value starting with Bookmark is kept as the bookmark name. Anything else,
                // including an empty value, is stored as raw bookmark data.
                if (!string.IsNullOrEmpty(dataRow["SOURCEBOOKMARKDATA"].ToString()) && dataRow["SOURCEBOOKMARKDATA"].ToString().StartsWith("Bookmark"))
                {
                  dataCompareModel.SourceBookmark_Name = dataRow["SOURCEBOOKMARKDATA"].ToString();
                }
                else
                {
                  dataCompareModel.SourceBookmarkData = dataRow["SOURCEBOOKMARKDATA"].ToString();
                }
                if (!string.IsNullOrEmpty(dataRow["TARGETBOOKMARKDATA"].ToString()) && dataRow["TARGETBOOKMARKDATA"].ToString().StartsWith("Bookmark"))
                {
                  dataCompareModel.TargetBookmark_Name = dataRow["TARGETBOOKMARKDATA"].ToString();
                }
                else
                {
                  dataCompareModel.TargetBookmarkData = dataRow["TARGETBOOKMARKDATA"].ToString();
                }
              }
              catch
              {
              }
              try
              {
                // Empty display names leave the bookmark ids unset.
                if (!string.IsNullOrEmpty(dataRow["SOURCEBOOKMARK_DISPLAYNAME"].ToString()))
                  dataCompareModel.SourceBookmark_Id = dataRow["SOURCEBOOKMARK_DISPLAYNAME"].ToString();
                if (!string.IsNullOrEmpty(dataRow["TARGETBOOKMARK_DISPLAYNAME"].ToString()))
                  dataCompareModel.TargetBookmark_Id = dataRow["TARGETBOOKMARK_DISPLAYNAME"].ToString();
              }
              catch
              {
              }
              // Each optional column below sits in its own empty catch, so a missing column or bad
              // value skips only that field.
              try
              {
                // The model id is set before the roles are read, so an empty id makes int.Parse
                // throw and leaves both fields unset. Roles are stored as user|roles: user1|Viewer
                // gives UserName user1 and Roles Viewer. A value without a bar throws at index 1
                // and leaves Source_UserandRoles unset.
                dataCompareModel.Source_Selected_SecurityModel_Id = new int?(int.Parse(dataRow["SOURCE_RLS_MODEL_ID"].ToString()));
                string s1 = dataRow["SOURCE_RLS_USER_ROLES"].ToString();
                if (s1.Split('|').Count<string>() > 0)
                {
                  UserandRoles sourceUserandRoles = new UserandRoles();
                  sourceUserandRoles.UserName = s1.Split('|')[0];
                  sourceUserandRoles.Roles = s1.Split('|')[1].ToString();
                  dataCompareModel.Source_UserandRoles = sourceUserandRoles;
                }
              }
              catch
              {
              }
              try
              {
                dataCompareModel.Source_PageNames = dataRow["SOURCE_PAGENAMES"].ToString();
              }
              catch
              {
              }
              try
              {
                dataCompareModel.Target_PageNames = dataRow["TARGET_PAGENAMES"].ToString();
              }
              catch
              {
              }
              try
              {
                // Uses the same user|roles layout as the source side. A failure in int.Parse
                // leaves both target security fields unset.
                dataCompareModel.Target_Selected_SecurityModel_Id = new int?(int.Parse(dataRow["TARGET_RLS_MODEL_ID"].ToString()));
                string s2 = dataRow["TARGET_RLS_USER_ROLES"].ToString();
                if (s2.Split('|').Count<string>() > 0)
                {
                  UserandRoles targetUserandRoles = new UserandRoles();
                  targetUserandRoles.UserName = s2.Split('|')[0];
                  targetUserandRoles.Roles = s2.Split('|')[1].ToString();
                  dataCompareModel.Target_UserandRoles = targetUserandRoles;
                }
              }
              catch
              {
              }
              try
              {
                dataCompareModel.Source_DatasetId = dataRow["SOURCE_DATASET_ID"].ToString();
                dataCompareModel.Target_DatasetId = dataRow["TARGET_DATASET_ID"].ToString();
              }
              catch
              {
              }
              reportsCollection.Add(dataCompareModel);
            }
          }
          // The command is closed after reading, and the finally disposes it even when row parsing
          // throws.
          DB.Close(cmnd);
        }
        finally
        {
          cmnd?.Dispose();
        }
        // Sorted by TestCaseId, so ids 7, 2, 5 become 2, 5, 7. LoadPagesData then fills these same
        // models.
        reportsCollection = new DataCompareModelCollection((IEnumerable<DataCompareModel>) reportsCollection.OrderBy<DataCompareModel, int>((Func<DataCompareModel, int>) (r => r.TestCaseId)));
        DBHelper.LoadPagesData(testPlan, model, reportsCollection);
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
      // Sorting again here covers the path where an exception skipped the sort above.
      reportsCollection = new DataCompareModelCollection((IEnumerable<DataCompareModel>) reportsCollection.OrderBy<DataCompareModel, int>((Func<DataCompareModel, int>) (r => r.TestCaseId)));
      // Resets IsDirty on every returned model after all loading, including LoadPagesData, has
      // finished.
      reportsCollection.ToList<DataCompareModel>().ForEach((System.Action<DataCompareModel>) (c => c.IsDirty = false));
      return reportsCollection;
    }

    /// <summary>
    /// Processes each model in collection, up to 50 at a time. It returns only after
    /// Parallel.ForEach ends and the polling loop below finds no model still Running or NotStarted.
    /// Per-model errors are recorded on that model's DataFetchStatus and DataFetchError, while
    /// errors outside the loop are only logged.
    /// </summary>
    public static void LoadPagesData(
      TestPlan testPlan,
      BIModel model,
      DataCompareModelCollection collection)
    {
      try
      {
        DBManager.AddDatabase(model.Repository);
        Database database = DBManager.Databases[model.Repository.Display_name];
        ParallelOptions parallelOptions = new ParallelOptions();
        parallelOptions.MaxDegreeOfParallelism = 50;
        // count is shared by all workers and is also passed by ref to LoadDataFromResultsDB, so it
        // can change there as well as at the end of each iteration.
        int count = 0;
        Parallel.ForEach<DataCompareModel>((IEnumerable<DataCompareModel>) collection, parallelOptions, (Action<DataCompareModel, ParallelLoopState>) ((dataModel, loopState) =>
        {
          try
          {
            // The test case's saved step data (columns, mapping, queries, fetched data) first.
            DBHelper.LoadDataFromResultsDB(dataModel, loopState, database, testPlan.Id, ref count);
            DataValidationProcessor validationProcessor = new DataValidationProcessor();
            // The pages query runs when both sides are Power BI, both are Tableau, or at least one
            // side is not a dataset. When both sides are datasets on other software, the else
            // branch marks the model as all pages without running any query.
            if (dataModel.BIConn_Source.BI_Type.softwareType == BISoftware.POWER_BI && dataModel.BIConn_Target.BI_Type.softwareType == BISoftware.POWER_BI || dataModel.BIConn_Source.BI_Type.softwareType == BISoftware.TABLEAU && dataModel.BIConn_Target.BI_Type.softwareType == BISoftware.TABLEAU || (!dataModel.Source_Is_Dataset || !dataModel.Target_Is_Dataset) && (!dataModel.Source_Is_Dataset || !dataModel.Target_Is_Dataset))
            {
              string sql1 = validationProcessor.GetDCSrcPagesDataSQL(testPlan, dataModel);
              // An empty SQL means there is nothing to fetch, so the model is marked NoData and no
              // query is executed.
              if (string.IsNullOrEmpty(sql1))
              {
                sql1 = "Select 'DataCompare' as CheckType";
                dataModel.DataFetchStatus = DataSetFetchStatus.NoData;
              }
              else
              {
                dataModel.DataFetchStatus = DataSetFetchStatus.Success;
                try
                {
                  // The first table of the returned data set is read. It is disposed once the
                  // page names are taken from it.
                  using (DataTable result = TaskBIData.ExecuteQuery4Datacompare(dataModel, sql1, "Source", false).Tables[0])
                  {
                    bool flag = false;
                    // Page information is read only from a single-row result. Zero or several rows
                    // leave flag false, and the names become MULTICOLUMN.
                    if (result.Rows.Count == 1)
                    {
                      // Every column is inspected and each assignment overwrites the previous one,
                      // so the last column decides DC_Source_PageNames.
                      foreach (DataColumn column in result.Columns)
                      {
                        // A String[] cell is a workspace-wide filter. Its first element becomes
                        // the filter expression, and the names read CustomWorkspaceFilter<|>
                        // followed by that element.
                        if (result.Rows[0][column].GetType().Name == "String[]")
                        {
                          flag = true;
                          try
                          {
                            string[] source = (string[]) result.Rows[0][column];
                            CottonRestClient.ResourceCollection resourceCollection = new CottonRestClient.ResourceCollection();
                            CottonRestClient.ResourceSetting resourceSetting = new CottonRestClient.ResourceSetting();
                            resourceSetting.__type = "CustomWorkspaceFilter:#Cotton";
                            resourceSetting.filterExpression = source[0];
                            ((CottonRestClient.Collection<CottonRestClient.ResourceSetting>) resourceCollection).Add(resourceSetting);
                            dataModel.SourcePageResourceCollection = resourceCollection;
                            string str = ((IEnumerable<string>) source).First<string>();
                            dataModel.DC_Source_PageNames = "CustomWorkspaceFilter<|>" + str;
                          }
                          catch
                          {
                            dataModel.DC_Source_PageNames = string.Empty;
                          }
                        }
                        else if (result.Rows[0][column].GetType().Name == "String[][]")
                        {
                          flag = true;
                          try
                          {
                            // A String[][] cell holds pairs of filter expression and page name.
                            // For example, [[f1,P1],[f2,P2]] yields two CustomPageFilter settings
                            // and the names CustomPageFilter<|>P1,P2. A pair with fewer than two
                            // elements throws, and the names become empty.
                            string[][] source = (string[][]) result.Rows[0][column];
                            CottonRestClient.ResourceCollection resourceCollection = new CottonRestClient.ResourceCollection();
                            ((CottonRestClient.Collection<CottonRestClient.ResourceSetting>) resourceCollection).AddRange(((IEnumerable<string[]>) source).Select<string[], CottonRestClient.ResourceSetting>((Func<string[], CottonRestClient.ResourceSetting>) (f => new CottonRestClient.ResourceSetting()
                            {
                              __type = "CustomPageFilter:#Cotton",
                              filterExpression = f[0],
                              pageName = f[1]
                            })));
                            dataModel.SourcePageResourceCollection = resourceCollection;
                            List<string> list = ((IEnumerable<string[]>) source).Select<string[], string>((Func<string[], string>) (w => w[1])).ToList<string>();
                            dataModel.DC_Source_PageNames = "CustomPageFilter<|>" + string.Join(",", list);
                          }
                          catch
                          {
                            dataModel.DC_Source_PageNames = string.Empty;
                          }
                        }
                        else
                        {
                          // Any other cell type means the whole report, so the names become ALL.
                          dataModel.DC_Source_PageNames = "All".ToUpper();
                          flag = true;
                        }
                      }
                    }
                    if (!flag)
                      dataModel.DC_Source_PageNames = "MultiColumn".ToUpper();
                  }
                }
                catch (Exception ex)
                {
                  // Messages matching either text mark the fetch as an object error instead of a
                  // general failure. Both outcomes keep the innermost exception's message.
                  if ((ex.Message.ToLower().Contains("Reference to undeclared variable:") ? 1 : (ex.Message.ToLower().Contains("is not expected to exist in this database") ? 1 : 0)) != 0)
                  {
                    dataModel.DataFetchStatus = DataSetFetchStatus.ObjectError;
                    dataModel.DataFetchError = ex.GetBaseException().Message;
                  }
                  else
                  {
                    dataModel.DataFetchStatus = DataSetFetchStatus.Failure;
                    dataModel.DataFetchError = ex.GetBaseException().Message;
                  }
                }
              }
              // Completed is set whether the fetch succeeded, found no SQL or failed, which lets
              // the polling loop below finish.
              dataModel.DataLoadStatus = EStatus.Completed;
            }
            else
            {
              dataModel.DataFetchStatus = DataSetFetchStatus.Success;
              dataModel.DC_Source_PageNames = "All".ToUpper();
              dataModel.DataLoadStatus = EStatus.Completed;
            }
          }
          catch (Exception ex)
          {
            // The same classification applies when loading the saved results, or any step before
            // the query, throws.
            if ((ex.Message.ToLower().Contains("Reference to undeclared variable:") ? 1 : (ex.Message.ToLower().Contains("is not expected to exist in this database") ? 1 : 0)) != 0)
            {
              dataModel.DataFetchStatus = DataSetFetchStatus.ObjectError;
              dataModel.DataFetchError = ex.GetBaseException().Message;
            }
            else
            {
              dataModel.DataFetchStatus = DataSetFetchStatus.Failure;
              dataModel.DataFetchError = ex.GetBaseException().Message;
            }
            dataModel.DataLoadStatus = EStatus.Completed;
          }
          ++count;
          // Every tenth finished model forces a full garbage collection, but only on providers
          // that report thread support.
          if (!database.DatabaseProvider.ThreadingSupported || count % 10 != 0)
            return;
          System.GC.Collect();
        }));
        // Polls every five seconds over a fresh snapshot of the collection until no model is
        // Running or NotStarted. Each worker path above sets Completed, so this ends once the
        // parallel loop is done, unless the status is changed elsewhere.
        for (int remaining = Enumerable.Count<DataCompareModel>(Enumerable.Where<DataCompareModel>((IEnumerable<DataCompareModel>) Enumerable.ToList<DataCompareModel>((IEnumerable<DataCompareModel>) collection), (Func<DataCompareModel, bool>) (r => r.DataLoadStatus == EStatus.Running || r.DataLoadStatus == EStatus.NotStarted))); remaining > 0; remaining = Enumerable.Count<DataCompareModel>(Enumerable.Where<DataCompareModel>((IEnumerable<DataCompareModel>) Enumerable.ToList<DataCompareModel>((IEnumerable<DataCompareModel>) collection), (Func<DataCompareModel, bool>) (r => r.DataLoadStatus == EStatus.Running || r.DataLoadStatus == EStatus.NotStarted))))
          Thread.Sleep(5000);
      }
      catch (Exception ex)
      {
        Logger4Net.WriteException(ex);
      }
    }

    /// <summary>
    /// Returns null for an empty path; otherwise it returns Dashboard or Report based on the part
    /// after /sheets/, where an even number of segments means Report. For example,
    /// proj/wb/sheets/s1/v1 has 2 segments and gives Report, and proj/wb/sheets/s1 has 1 and gives
    /// Dashboard. A path without /sheets/ stays Dashboard.
    /// </summary>
    private static object DetermineTableauModelType(string modelPath)
    {
      BIModelType modelType = BIModelType.Dashboard;
      if (string.IsNullOrEmpty(modelPath))
        return (object) null;
      string[] pathParts = modelPath.Split(new string[1]
      {
        "/sheets/"
      }, StringSplitOptions.RemoveEmptyEntries);
      if (pathParts.Length > 1)
      {
        int segmentCount = pathParts[1].Split(new string[1]
        {
          "/"
        }, StringSplitOptions.RemoveEmptyEntries).Length;
        modelType = segmentCount % 2 == 0 ? BIModelType.Report : BIModelType.Dashboard;
      }
      return (object) modelType;
    }

    /// <summary>
    /// Runs query against db_model's database, through the Snowflake client for Snowflake
    /// connections and through DB.CreateDataSet otherwise. It throws when the resulting data set
    /// carries any extended property.
    /// </summary>
    public static DataSet ExecuteTargetQuery(DBModel db_model, string query, string table_name)
    {
      DataSet dataset = new DataSet();
      ConfigurationHelper.SetCultureSettings();
      DBManager.AddDatabase((Repository) db_model, true);
      Database database = DBManager.Databases[db_model.Display_name];
      // The provider factory's connection supplies the connection string used by both branches.
      DbProviderFactory factory = DB.GetFactory(database.ConnectionStringBuilder);
      DbConnection connection = factory.CreateConnection();
      connection.ConnectionString = database.ConnectionStringBuilder.ConnectionString;
      if (db_model.DBType_Connection == SupportedDBType_Connection.SnowFlake)
      {
        SnowflakeDbConnection snowflakeDbConnection = new SnowflakeDbConnection();
        snowflakeDbConnection.ConnectionString = connection.ConnectionString;
        // The adapter's Fill opens and closes the connection itself, so no explicit Open is needed
        // here.
        new SnowflakeDbDataAdapter(query, snowflakeDbConnection).Fill(dataset);
      }
      else
      {
        DbCommand command = factory.CreateCommand();
        command.Connection = connection;
        command.CommandText = query;
        command.CommandTimeout = database.CommandTimeout;
        dataset = DB.CreateDataSet(command, table_name);
      }
      // Any extended property at all is treated as an error, with the message taken from the Error
      // key. When that key is absent, calling ToString on the null value throws and is swallowed,
      // and an exception with an empty message is raised.
      if (dataset.ExtendedProperties != null && dataset.ExtendedProperties.Count > 0)
      {
        string message = string.Empty;
        try
        {
          message = dataset.ExtendedProperties["Error"].ToString();
        }
        catch
        {
        }
        throw new Exception(message);
      }
      return dataset;
    }
  }
}
