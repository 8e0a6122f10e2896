/*
 * Writes trees of Power BI test cases to a database through stored procedures, and reads one
 * test-case id back. SaveReports and UpdateReports pick the connection model and register its
 * repository with DBManager. They create the procedure commands, then walk the model's Children to
 * a depth that depends on ModelType, writing each node through Assign_Parameters or
 * Execute_Update_Parameters. An insert stores the node's new TestCaseId on the model, and the walk
 * copies that id into each child's Parent_Id before the child is written, so a parent is always
 * handled before its children. The public methods log or swallow errors rather than throwing, so
 * callers see failure only through TestCaseId values and the log.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Text;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Controls.EdgeBrowser;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;


namespace Selvivik.TestPlans.Data
{
  public partial class DBHelper
  {
    /// <summary>
    /// Builds a table with ten columns and no rows. Test-plan and connection ids are Int32,
    /// benchmark data and run settings are byte arrays, start and end are DateTime, and the untyped
    /// columns default to string. Clone copies only the schema, so the caller gets a fresh empty
    /// table with the same columns.
    /// </summary>
    private static DataTable OracleSchemaStructure()
    {
      DataTable defaultTable = new DataTable
      {
        Columns =
        {
          new DataColumn("TESTPLAN_ID", typeof(Int32)),
          new DataColumn("TESTPLAN_NAME"),
          new DataColumn("BI_CONN_ID", typeof(Int32)),
          new DataColumn("BI_USER_NAME"),
          new DataColumn("BENCHMARK_DATA", typeof(byte[])),
          new DataColumn("START_TIME", typeof(DateTime)),
          new DataColumn("END_TIME", typeof(DateTime)),
          new DataColumn("MESSAGE"),
          new DataColumn("RUN_SETTINGS", typeof(byte[])),
          new DataColumn("MODEL_TYPE"),
        }
      };


      return defaultTable.Clone();
    }

    /// <summary>
    /// Inserts one node by filling every parameter of the shared insert command and executing it
    /// once. Because SaveReports reuses the same command for each node, each call sets the full
    /// parameter list again. On success, the node's TestCaseId and Is_New reflect the inserted row.
    /// </summary>
    private static void Assign_Parameters(PBITestCaseBase model, DbCommand command, TestPlan testPlan, BIModel connModel)
    {
      try
      {
        command.SetParameter("V_TP_ID",        testPlan.Id);
        command.SetParameter("V_TP_NAME",      testPlan.Name);
        // The report path is always sent as an empty string, whatever the model holds.
        command.SetParameter("V_REPORT_PATH", string.Empty);
        command.SetParameter("V_CONN_ID",     connModel.Id);
        command.SetParameter("V_USER_NAME",   connModel.UserName);
        command.SetParameter("V_ACCESS",      (int)model.Access);
        command.SetParameter("V_BENCHMARK_DATA", model.BenchmarkData);

        // Run settings travel as UTF-16 bytes (Encoding.Unicode), so "ab" becomes four bytes. A
        // null or empty string is sent as null, not as an empty array.
        if (!string.IsNullOrEmpty(model.RunSettings_Xml)) 
          command.SetParameter("V_RUN_SETTINGS", Encoding.Unicode.GetBytes(model.RunSettings_Xml));
        else
          command.SetParameter("V_RUN_SETTINGS", null);

        // Missing benchmark times are filled with the current local time and written back onto the
        // model. A later save of the same model therefore sends these same times again.
        if (!model.BenchmarkStartTime.HasValue)
          model.BenchmarkStartTime = DateTime.Now;
        if (!model.BenchmarkEndTime.HasValue)
          model.BenchmarkEndTime = DateTime.Now;

        command.SetParameter("V_START_TIME",  model.BenchmarkStartTime);
        command.SetParameter("V_END_TIME",    model.BenchmarkEndTime);
        command.SetParameter("V_MESSAGE",     model.Message);
        command.SetParameter("V_FINAL_STATUS", (int)model.final_status);
        // ToString on the enum sends the member name, for example "Dashboard", not its numeric
        // value.
        command.SetParameter("V_MODEL_TYPE",  model.ModelType.ToString());

        // V_TC_ID is seeded with 0 here and read back after execution to obtain the new row's id.
        command.SetParameter("V_TC_ID",         0);
        command.SetParameter("V_GROUP_ID",      model.GroupId);
        command.SetParameter("V_REPORT_ID",     model.ReportId);
        command.SetParameter("V_PAGE_ID",       model.PageId);
        command.SetParameter("V_VISUAL_ID",     model.VisualId);
        command.SetParameter("V_DATASET_ID",    model.DatasetId);
        // These flags are sent as their ToString text. The literal "False" later used for
        // V_APPLY_BOOKMARK follows the same form.
        command.SetParameter("V_IS_MISSING",    model.IsMissing.ToString());

        command.SetParameter("V_GET_REPORT_PDF",  model.Get_Report_PDF.ToString());
        command.SetParameter("V_GET_PAGE_PDF",    model.Get_Page_PDF.ToString());
        command.SetParameter("V_GET_REPORT_FILTERS",      model.Get_Report_Filters.ToString());
        command.SetParameter("V_COMPARE_REPORT_FILTERS",  model.Compare_Report_Filters.ToString());
        command.SetParameter("V_GET_PAGE_FILTERS",        model.Get_Page_Filters.ToString());
        command.SetParameter("V_COMPARE_PAGE_FILTERS",    model.Compare_Page_Filters.ToString());
        command.SetParameter("V_GET_VISUAL_FILTERS",      model.Get_Visual_Filters.ToString());
        command.SetParameter("V_COMPARE_VISUAL_FILTERS",  model.Compare_Visual_Filters.ToString());
        command.SetParameter("V_FILTERS_DATA",            model.FiltersData);
        command.SetParameter("V_FILTERS_EDITED",          model.FilterDataEdited.ToString());
        
        command.SetParameter("V_GET_VISUAL_DATA", model.Get_Visual_Data.ToString());
        command.SetParameter("V_COMP_VISUAL_LIST",  model.Comp_Visual_List.ToString());
        command.SetParameter("V_COMP_PAGE_LIST",  model.Comp_Page_List.ToString());
        command.SetParameter("V_PAGE_LIST_JSON", model.Page_List_Json);
        command.SetParameter("V_VISUAL_LIST_JSON", model.Visual_List_Json);
        
        command.SetParameter("V_SLICERS_DATA", model.SlicersData);

        // Description is encoded like the run settings: UTF-16 bytes, or null when it is empty.
        if (!string.IsNullOrEmpty(model.Description))
          command.SetParameter("V_DESCRIPTION", Encoding.Unicode.GetBytes(model.Description));
        else
          command.SetParameter("V_DESCRIPTION", null);

        command.SetParameter("V_DATA_RESULTSET",        model.Data_ResultSet.ToString());

        // V_REFRESH_REPORTDATA is always sent as 0 on insert.
        command.SetParameter("V_REFRESH_REPORTDATA",  0);

        // For a Visual, the title and visual type come from the PBIVisual cast, and V_NAME takes
        // VisualId instead of Name. A Visual-typed model that is not a PBIVisual makes the cast
        // throw, so the catch logs it and nothing is inserted.
        if (model.ModelType.Equals(BIModelType.Visual))
        {
          command.SetParameter("V_TITLE", ((PBIVisual)model).Title);
          command.SetParameter("V_VISUALTYPE", ((PBIVisual)model).VisualType);
          command.SetParameter("V_NAME", model.VisualId);

        }
        else
        {
          command.SetParameter("V_TITLE", string.Empty);
          command.SetParameter("V_VISUALTYPE", string.Empty);
          command.SetParameter("V_NAME", model.Name);
        }

        command.SetParameter("V_PARENT_ID",       model.Parent_Id);
        command.SetParameter("V_EMBED_URL",       model.EmbedUrl);
        command.SetParameter("V_WEB_URL",         model.WebUrl);
        command.SetParameter("V_LOAD_TIME",       model.LoadTime);
        command.SetParameter("V_NOOFUSERS",       model.NoOfUsers);
        command.SetParameter("V_USERROLES_DATA",  model.UsersList);

        // Only a Dashboard reads bookmark fields, through "as PBIReport". Every other type sends
        // an empty bookmark and "False".
        if (model.ModelType.Equals(BIModelType.Dashboard))
        {
          command.SetParameter("V_BOOKMARKDATA",  ((model as PBIReport)).BookmarkData);
          command.SetParameter("V_APPLY_BOOKMARK", (model as PBIReport).ApplyBookmark.ToString());
        }
        else
        {
          command.SetParameter("V_BOOKMARKDATA", string.Empty);
          command.SetParameter("V_APPLY_BOOKMARK", "False");
        }

        // The connection is opened per call, and each call runs exactly one insert.
        DB.OpenConnection(command);
        command.ExecuteNonQuery();

        // If V_TC_ID comes back as 57, the node gets TestCaseId 57 and is no longer marked new. A
        // value that int.Parse rejects throws here and goes to the catch.
        model.TestCaseId = int.Parse(command.GetParameterValue("V_TC_ID").ToString());
        model.Is_New = false;
      }
      catch (Exception ex)
      {
        // Failure is only logged. The node keeps its earlier TestCaseId and Is_New, and the
        // callers' TestCaseId > 0 checks then decide whether its children are written.
        Logger4Net.Write(LogLevel.Error, model.Name + " Insert Failed: " + ex.Message);
      }

}

    /// <summary>
    /// Runs GET_PBIPAGE_TESTCASEID with no parameters set and returns the PBI_TCID column. It
    /// returns 0 when the result has no rows or when any step throws.
    /// </summary>
    public static int GetPBI_TestCaseId(TestPlan testPlan, BIModel model)
    {
      int PBI_TCID = 0;
      try
      {
        ////Get data from table  
        ConfigurationHelper.SetCultureSettings();
        // AddDatabase must run before the lookup, because Databases is indexed by the repository's
        // Display_name.
        DBManager.AddDatabase(model.Repository);
        Database db = DBManager.Databases[model.Repository.Display_name];
        using (DbCommand command = DB.CreateProcedure(db, "GET_PBIPAGE_TESTCASEID"))
        {
          DataTable dt = DB.CreateCachedDataSet(command, "Result").Tables[0];

          if (dt != null)
          {
            // Each row overwrites the result, so the last row wins. With rows holding 5 and 9, the
            // method returns 9.
            foreach (DataRow dr in dt.Rows)
            {
              PBI_TCID = int.Parse(dr["PBI_TCID"].ToString());
            }
          }
        }
      }
      catch(Exception ex)
      {
        // The exception is logged and PBI_TCID stays at its last assigned value, 0 if no row was
        // read.
        Logger4Net.WriteException(ex);
      }

      return PBI_TCID;
    }

    /// <summary>
    /// Inserts a test-case tree with INSERT_POWERBI_TEST_CASES, depth first, from the root down.
    /// Every failure ends inside this method, so the caller gets no signal apart from the
    /// TestCaseId values left on the models.
    /// </summary>
    public static void SaveReports(TestPlan testPlan, BIModel bIModel, PBITestCaseBase model)
    {
      try
      {
        ConfigurationHelper.SetCultureSettings();

        // An unsaved connection on the model is logged by name and user before falling back to the
        // bIModel argument.
        if (model.BIModel.Id == 0)
        {
          Logger4Net.Write(LogLevel.Info, model.BIModel.Name + " " + model.BIModel.ActualUserName);
        }

        // The model's own connection wins unless its Id is 0. For example, model.BIModel.Id 0 with
        // bIModel.Id 4 uses bIModel, while model.BIModel.Id 7 ignores bIModel.
        BIModel ExecutedBIModel = (model.BIModel.Id == 0) ? bIModel : model.BIModel;

        // A missing connection, or one without an Id, stops the save with this message; the
        // outer catch discards it.
        if (ExecutedBIModel == null || ExecutedBIModel.Id == 0)
        {
          throw new Exception("Save Reports - BI connection model can not be null.");
        }

        // The repository is registered before being looked up by its display name.
        DBManager.AddDatabase(ExecutedBIModel.Repository);
        Database db = DBManager.Databases[ExecutedBIModel.Repository.Display_name];

        // A single command object serves every node in the tree; the finally block closes it.
        DbCommand command = DB.CreateProcedure(db, "INSERT_POWERBI_TEST_CASES");
        try
        {
          // Any ModelType without a case here writes nothing, and no error is raised.
          switch (model.ModelType)
          {
            case BIModelType.Report:
              Assign_Parameters(model, command, testPlan, ExecutedBIModel);

              // A Report has four levels of Children below it. First-level children are written
              // whatever the root's TestCaseId is, so they may receive a Parent_Id of 0.
              if (model.Children.Count > 0)
              {
                foreach (PBITestCaseBase pbi_pageModel in model.Children)
                {
                  if (pbi_pageModel != null)
                  {
                    // If the root was inserted as 120, this child gets Parent_Id 120 before its
                    // own insert, which may then give it 121 for its children.
                    pbi_pageModel.Parent_Id = model.TestCaseId;
                    Assign_Parameters(pbi_pageModel, command, testPlan, ExecutedBIModel);
                    foreach (PBITestCaseBase pbi_grpModel in pbi_pageModel.Children)
                    {
                      // A second-level child is written only when its parent received a positive
                      // id.
                      if (pbi_grpModel != null && pbi_pageModel.TestCaseId > 0)
                      {
                        pbi_grpModel.Parent_Id = pbi_pageModel.TestCaseId;
                        Assign_Parameters(pbi_grpModel, command, testPlan, ExecutedBIModel);
                      }

                      foreach (PBITestCaseBase pbi_visualModel in pbi_grpModel.Children)
                      {
                        if (pbi_visualModel != null)
                        {
                          // Third-level children are written without checking the parent's id, and
                          // take whatever TestCaseId that parent currently holds.
                          pbi_visualModel.Parent_Id = pbi_grpModel.TestCaseId;
                          Assign_Parameters(pbi_visualModel, command, testPlan, ExecutedBIModel);
                          foreach (PBITestCaseBase pbi_visualFieldModel in pbi_visualModel.Children)
                          {
                            // Fourth-level children again require a positive id on their parent.
                            if (pbi_visualFieldModel != null && pbi_visualModel.TestCaseId > 0)
                            {
                              pbi_visualFieldModel.Parent_Id = pbi_visualModel.TestCaseId;
                              Assign_Parameters(pbi_visualFieldModel, command, testPlan, ExecutedBIModel);
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }

              break;

            // A workbook has three levels below the root, and each child is written only when its
            // parent's TestCaseId is positive.
            case BIModelType.powerbi_workbook:
              Assign_Parameters(model, command, testPlan, ExecutedBIModel);
              if (model.Children.Count > 0)
              {
                foreach (PBITestCaseBase pbi_sheetModel in model.Children)
                {
                  if (pbi_sheetModel != null && model.TestCaseId > 0)
                  {
                    pbi_sheetModel.Parent_Id = model.TestCaseId;
                    Assign_Parameters(pbi_sheetModel, command, testPlan, ExecutedBIModel);
                    foreach (PBITestCaseBase pbi_visuals in pbi_sheetModel.Children)
                    {
                      if (pbi_visuals != null && pbi_sheetModel.TestCaseId > 0)
                      {
                        pbi_visuals.Parent_Id = pbi_sheetModel.TestCaseId;
                        Assign_Parameters(pbi_visuals, command, testPlan, ExecutedBIModel);
                      }
                      foreach (PBITestCaseBase pbi_visual in pbi_visuals.Children)
                      {
                        if (pbi_visual != null && pbi_visuals.TestCaseId > 0)
                        {
                          pbi_visual.Parent_Id = pbi_visuals.TestCaseId;
                          Assign_Parameters(pbi_visual, command, testPlan, ExecutedBIModel);
                        }
                      }
                    }
                  }
                }
              }
              break;

            // A Dashboard has two levels below the root, and each level requires a positive parent
            // id.
            case BIModelType.Dashboard:
              Assign_Parameters(model, command, testPlan, ExecutedBIModel);

              if (model.Children.Count > 0)
              {
                foreach (PBITestCaseBase pbi_visualModel in model.Children)
                {
                  if (pbi_visualModel != null && model.TestCaseId > 0)
                  {
                    pbi_visualModel.Parent_Id = model.TestCaseId;
                    Assign_Parameters(pbi_visualModel, command, testPlan, ExecutedBIModel);
                  }

                  foreach (PBITestCaseBase pbi_tileModel in pbi_visualModel.Children)
                  {
                    if (pbi_tileModel != null && pbi_visualModel.TestCaseId > 0)
                    {
                      pbi_tileModel.Parent_Id = pbi_visualModel.TestCaseId;
                      Assign_Parameters(pbi_tileModel, command, testPlan, ExecutedBIModel);
                    }
                  }
                }
              }

              break;

            // A DataSet has one level of children, written only after the root received a positive
            // id.
            case BIModelType.DataSet:
              Assign_Parameters(model, command, testPlan, ExecutedBIModel);
              if (model.Children.Count > 0)
              {
                foreach (PBITestCaseBase pbi_tableModel in model.Children)
                {
                  if (pbi_tableModel != null && model.TestCaseId > 0)
                  {
                    pbi_tableModel.Parent_Id = model.TestCaseId;
                    Assign_Parameters(pbi_tableModel, command, testPlan, ExecutedBIModel);
                  }
                }
              }
              break;

            // A Visual is written alone; its Children are not visited.
            case BIModelType.Visual:
              Assign_Parameters(model, command, testPlan, ExecutedBIModel);

              break;
          }
        }
        catch(Exception ex)
        {
          // An exception here is logged and stops the rest of the walk. Nodes inserted before it
          // are not undone by this method.
          Logger4Net.WriteException(ex);
        }
        finally
        {
          // The command is closed whether the walk finished or not.
          DB.Close(command);
        }
      }
      catch
      {
        // Everything reaching this catch is discarded without logging, including the
        // missing-connection message and a null model.BIModel.
        ;
      }

    }


    /// <summary>
    /// Walks the same tree shapes as SaveReports, but passes each node to Execute_Update_Parameters
    /// along with both an update and an insert procedure command. Unlike SaveReports, errors at
    /// this outer level are logged.
    /// </summary>
    public static void UpdateReports(TestPlan testPlan, BIModel bIModel, PBITestCaseBase model)
    {
      try
      {
        ConfigurationHelper.SetCultureSettings();

        if (model.BIModel.Id == 0)
        {
          Logger4Net.Write(LogLevel.Info, model.BIModel.Name + " " + model.BIModel.ActualUserName);
        }

        // The connection is chosen the same way as in SaveReports: the bIModel argument is used
        // only when the model's own connection Id is 0.
        BIModel ExecutedBIModel = (model.BIModel.Id == 0) ? bIModel : model.BIModel;

        // The check matches SaveReports, but here the thrown message reaches the outer catch and
        // is logged.
        if (ExecutedBIModel == null || ExecutedBIModel.Id == 0)
        {
          throw new Exception("Save Reports - BI connection model can not be null.");
        }

        DBManager.AddDatabase(ExecutedBIModel.Repository);
        Database db = DBManager.Databases[ExecutedBIModel.Repository.Display_name];

        // Both commands are created up front and shared by every node; the finally block closes
        // both.
        DbCommand command = DB.CreateProcedure(db, "UPDATE_POWERBI_TEST_CASES");
        DbCommand command_Ins = DB.CreateProcedure(db, "INSERT_POWERBI_TEST_CASES");
        try
        {
          switch (model.ModelType)
          {
            case BIModelType.Report:
              Execute_Update_Parameters(model, command, command_Ins, testPlan, ExecutedBIModel);
              
              if (model.Children.Count > 0)
              {
                foreach (PBITestCaseBase pbi_pageModel in model.Children)
                {
                  // Here every child at every level, including a Report's first and third levels,
                  // requires a positive TestCaseId on its parent. The id used is whatever the
                  // parent holds after its own helper call.
                  if (pbi_pageModel != null && model.TestCaseId > 0)
                  {
                    // Parent_Id is assigned before the child is passed on, so the helper sees the
                    // parent's current id.
                    pbi_pageModel.Parent_Id = model.TestCaseId;
                    Execute_Update_Parameters(pbi_pageModel, command, command_Ins, testPlan, ExecutedBIModel);
                    foreach (PBITestCaseBase pbi_grpModel in pbi_pageModel.Children)
                    {
                      if (pbi_grpModel != null && pbi_pageModel.TestCaseId > 0)
                      {
                        pbi_grpModel.Parent_Id = pbi_pageModel.TestCaseId;
                        Execute_Update_Parameters(pbi_grpModel, command, command_Ins, testPlan, ExecutedBIModel);
                      }

                      foreach (PBITestCaseBase pbi_visualModel in pbi_grpModel.Children)
                      {
                        if (pbi_visualModel != null && pbi_grpModel.TestCaseId > 0)
                        {
                          pbi_visualModel.Parent_Id = pbi_grpModel.TestCaseId;
                          Execute_Update_Parameters(pbi_visualModel, command, command_Ins, testPlan, ExecutedBIModel);

                          foreach (PBITestCaseBase pbi_visualFieldModel in pbi_visualModel.Children)
                          {
                            if (pbi_visualFieldModel != null && pbi_visualModel.TestCaseId > 0)
                            {
                              pbi_visualFieldModel.Parent_Id = pbi_visualModel.TestCaseId;
                              Execute_Update_Parameters(pbi_visualFieldModel, command, command_Ins, testPlan, ExecutedBIModel);
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }

              break;

            // Workbook nodes follow the same three-level walk as in SaveReports.
            case BIModelType.powerbi_workbook:
              Execute_Update_Parameters(model, command, command_Ins, testPlan, ExecutedBIModel);

              if (model.Children.Count > 0)
              {
                foreach (PBITestCaseBase pbi_sheetsModel in model.Children)
                {
                  if (pbi_sheetsModel != null && model.TestCaseId > 0)
                  {
                    pbi_sheetsModel.Parent_Id = model.TestCaseId;
                    Execute_Update_Parameters(pbi_sheetsModel, command, command_Ins, testPlan, ExecutedBIModel);
                    foreach (PBITestCaseBase pbi_visuals in pbi_sheetsModel.Children)
                    {
                      if (pbi_visuals != null && pbi_sheetsModel.TestCaseId > 0)
                      {
                        pbi_visuals.Parent_Id = pbi_sheetsModel.TestCaseId;
                        Execute_Update_Parameters(pbi_visuals, command, command_Ins, testPlan, ExecutedBIModel);
                      }
                      foreach (PBITestCaseBase pbi_visual in pbi_visuals.Children)
                      {
                        if (pbi_visual != null && pbi_visuals.TestCaseId > 0)
                        {
                          pbi_visual.Parent_Id = pbi_visuals.TestCaseId;
                          Execute_Update_Parameters(pbi_visual, command, command_Ins, testPlan, ExecutedBIModel);
                        }
                      }
                    }
                  }
                }
              }
              break;

            // Dashboard nodes follow the same two-level walk, each guarded by a positive parent
            // id.
            case BIModelType.Dashboard:
              Execute_Update_Parameters(model, command, command_Ins, testPlan, ExecutedBIModel);

              if (model.Children.Count > 0)
              {
                foreach (PBITestCaseBase pbi_visualModel in model.Children)
                {
                  if (pbi_visualModel != null && model.TestCaseId > 0)
                  {
                    pbi_visualModel.Parent_Id = model.TestCaseId;
                    Execute_Update_Parameters(pbi_visualModel, command, command_Ins, testPlan, ExecutedBIModel);
                  }

                  foreach (PBITestCaseBase pbi_tileModel in pbi_visualModel.Children)
                  {
                    if (pbi_tileModel != null && pbi_visualModel.TestCaseId > 0)
                    {
                      pbi_tileModel.Parent_Id = pbi_visualModel.TestCaseId;
                      Execute_Update_Parameters(pbi_tileModel, command, command_Ins, testPlan, ExecutedBIModel);
                    }
                  }
                }
              }
              break;

            // DataSet children are passed on only when the root holds a positive id.
            case BIModelType.DataSet:
              Execute_Update_Parameters(model, command, command_Ins, testPlan, ExecutedBIModel);
              if (model.Children.Count > 0)
              {
                foreach (PBITestCaseBase pbi_tableModel in model.Children)
                {
                  if (pbi_tableModel != null && model.TestCaseId > 0)
                  {
                    pbi_tableModel.Parent_Id = model.TestCaseId;
                    Execute_Update_Parameters(pbi_tableModel, command, command_Ins, testPlan, ExecutedBIModel);
                  }
                }
              }
              break;

            // A Visual is processed alone, without visiting its Children.
            case BIModelType.Visual:
              Execute_Update_Parameters(model, command, command_Ins, testPlan, ExecutedBIModel);

              break;
          }
        }
        catch(Exception ex)
        {
          // Logs the exception and abandons the remaining nodes; nodes already processed stay as
          // written.
          Logger4Net.WriteException(ex);
        }
        finally
        {
          // Both commands are closed in order, even when the walk stopped early.
          DB.Close(command);
          DB.Close(command_Ins);
        }
      }
      catch (Exception ex)
      {
        // Configuration, connection-choice and registration failures are logged here instead of
        // being swallowed.
        Logger4Net.WriteException(ex);
      }
    }
  }
}
