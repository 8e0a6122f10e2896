/*
 * Loads a Power BI visual's page data through GetPagesData and, if that data has no error rows,
 * builds a data model table from it with Create_Data_Model. The table name is the BIModel display
 * name plus TestCaseId. Each outcome is stored in Message and logged: invalid data, a failed
 * build, no data, or any other error. A message box is shown only for invalid data and a failed
 * build. A single row carrying the flagged Datatype code stops the whole build.
 */
#region Namespace Imports

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Korzh.EasyQuery.ModelEditor;
using System.Data.SQLite;

using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;

using Selvivik.Entities;
using Selvivik.Lib;

using System.Windows.Controls;
using Korzh.EasyQuery.ModelEditor;
using System.Windows;

#endregion //Namespace Imports

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIVisual : PBITestCaseBase
    {

        #region Async Methods
        public override async Task GetTablesandColumns()
        {
            try
            {
                string type = "PowerBI";
                // Both provider lookups use the "PowerBI" type key and run on the thread pool.
                var executioninstance = await Task.Run(() => DataProviderFactory.Instance.GetDataprovider(type));
                string testsetname = "";
                // A null TestCase or Test_Set leaves the name empty.
                if (TestCase != null)
                {
                    if (TestCase.Test_Set != null)
                    {
                        testsetname = TestCase.Test_Set.Name;
                    }
                }
                var testplancreator = await Task.Run(() => DataProviderFactory.Instance.GetTestplanCreator(type));
                WorkschemaModel bimodel = BIModel;
                // Stays empty when BIModel is null, so the table name then starts with an
                // underscore.
                string workschemaName = "";
                if (bimodel != null)
                {
                    workschemaName = bimodel.Display_name;
                    // Spaces and hyphens both become underscores, so "Sales Report-Q1" becomes
                    // "Sales_Report_Q1".
                    workschemaName = workschemaName.Replace(" ", "_");
                    workschemaName = workschemaName.Replace("-", "_");
                    
                }

                // The as cast gives null for a null or non-DataTable result, which leads to the
                // "Table not loaded" branch below.
                DataTable dr_data = GetPagesData(bimodel) as DataTable;


                if (dr_data != null)
                {
                    if (dr_data.HasErrors)
                    {
                        // Keeps only the rows marked with errors; no model is created on this path
                        // and Message is left unchanged.
                        dr_data = dr_data.GetErrors().CopyToDataTable();
                    }
                    else
                    {
                        // For example, display name "Sales Report-Q1" and TestCaseId 42 give
                        // "Sales_Report_Q1_42".
                        string table_name = workschemaName+"_" + TestCaseId;
                        try
                        {
                            bool IserrorOccured = false;
                            // One row with this Datatype code is enough to reject the whole table.
                            var result = dr_data.AsEnumerable().Where(col => col.Field<string>("Datatype").ToString().Equals("16777232")).Any();
                            if (result.Equals(true))
                            {
                                // Each flagged row is overwritten and the flag is set, so the
                                // build below is skipped.
                                foreach (DataRow row in dr_data.Select("Datatype = 16777232"))
                                {
                                    row["Datatype"] = "1234";
                                    IserrorOccured = true;
                                }
                            }
                            if (IserrorOccured == true)
                            {
                                Message = "Invalid Query";
                                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, $"TestPlage id:{TestPlan?.Id},ReportName:{Parent?.Name},TestCaseId:{TestCaseId},Result:{Message}");
                                MessageBoxResult result1 = WorkspaceMessageBox.Instance.Show(Application.Current.MainWindow, "Data Not Supported, \nPlease Check Data Details...", "Missing / Wrong Arguments", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                // Reached only when no row carried the flagged code.
                                Create_Data_Model(BIModel, dr_data, table_name);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception from the check or from Create_Data_Model lands here
                            // and is reported to the user through the dialog below.
                            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.ToString());
                            Message = "Failed";
                            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, $"TestPlage id:{TestPlan?.Id},ReportName:{Parent?.Name},TestCaseId:{TestCaseId},Result:{Message}");
                            MessageBoxResult result1 = WorkspaceMessageBox.Instance.Show(Application.Current.MainWindow, "Table Already Exists!! \nPlease Choose Another Table To Proceed..", "Table already Exists", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                else
                {
                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Warn, "SetBenchmarkData():Failed to load Visual data for the Schema:" + Repository?.Display_name + ", Database:" + Repository?.Database_Name + ",TestPlan Id:" + TestPlan?.Id + ",Report Name:" + Parent?.Name + ",TestCaseId:" + TestCaseId + ",Visual Name:" + this.VisualId);
                    Message = "Table not loaded";
                    Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, $"TestPlage id:{TestPlan?.Id},ReportName:{Parent?.Name},TestCaseId:{TestCaseId},Result:{Message}");
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try, such as those from the provider lookups
                // or GetPagesData; only Message and the log record them, with no dialog.
                Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Error, ex.ToString());
                GC.Collect();
                Message = "Failed";

            }
        }
        #endregion //Async Methods
    }
}
