using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    /// <summary>The columns of the run's result grid a run scrolls to.</summary>
    public enum Column_Steps
    {
        Results,
        HTML
    }

    /// <summary>
    /// The test-run step: its Run and Stop, the run of a test case (compare and store), and the
    /// step navigation helpers.
    /// </summary>
    public partial class RunTestCaseViewModel
    {
        /// <summary>The report model picker of a page; nothing is picked in this program's steps.</summary>
        private class ModelSelection
        {
            public PageSelection SelectedBImodel { get; set; }
        }

        private class PageSelection
        {
            public string URL { get; set; }
            public string Project_Id { get; set; }
            public string Model_id { get; set; }
            public PageSelection SelectedPage { get; set; }
            public string DBCONN_ID_One_Authentication_Type { get; set; }
            public string DBCONN_ID_Two_Authentication_Type { get; set; }
        }

        private readonly ModelSelection model_selection = new ModelSelection();

        /// <summary>True when the step shows a run of the history rather than the test case being edited.</summary>
        public bool IsHistory { get; set; }

        /// <summary>True when the test case being run is already among the plan's saved test cases.</summary>
        private bool TestCaseSavedToCollection
        {
            get
            {
                DataCompareModel model = CurrentStep_Mapping?.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;
                return model != null && model.TestCaseId > 0 && model.IsSaved;
            }
        }

        /// <summary>Run ("RUN") and Stop ("STOP") of the test-run step.</summary>
        private void RunAction(string obj)
        {
            if (obj != null && obj.ToUpper() == "STOP")
            {
                StopAction();
                return;
            }
            Run_Command();
        }

        /// <summary>
        /// The run of one test case: the two data sets are fetched and compared, and the result is
        /// stored in the run history (inserted the first time, updated after).
        /// </summary>
        private async Task Run(DataCompareRunModel run_model, DataCompareSettings settings)
        {
            Settings = settings;
            await RunDC(run_model);
            run_model.EndTime = DateTime.Now;
            run_model.run_completed = true;
            if (run_model.Id == 0)
            {
                DBHelper.SaveResultToRunHistory(run_model, Test_Plan);
            }
            else
            {
                DBHelper.UpdateTestCaseRun(run_model, Test_Plan);
            }
        }

        /// <summary>
        /// A side's data for the compare: a side with its own database connection and query runs
        /// the query there; else the report is exported from its BI connection in the test case's
        /// format. The list holds the data (a table for the DATA format, else the file's bytes).
        /// </summary>
        private async Task<List<object>> RunReportData(DataCompareModel report, string report_type)
        {
            List<object> result = new List<object>();
            bool isSource = report_type.ToUpper() == BIObjectType.SOURCE_REPORT.ToString();
            DBModel dbModel = isSource ? report.DBCONN_ID_ONE : report.DBCONN_ID_TWO;
            string query = isSource ? report.Source_Query : report.Target_Query;
            bool isData = report.DefaultFormat.ToUpper().Equals("DATA");
            try
            {
                if (dbModel != null && !string.IsNullOrWhiteSpace(query))
                {
                    DataSet ds = await Task.Run(() => DBHelper.ExecuteTargetQuery(dbModel, query, isSource ? report.Source_Table_Name : report.Target_Table_Name));
                    result.Add(ds != null && ds.Tables.Count > 0 ? ds.Tables[0] : null);
                    return result;
                }
                BIModel bIModel = isSource ? report.BICONN_ID_ONE : report.BICONN_ID_TWO;
                // The export needs the connection's session, also when the run's start found the
                // side's data stored and checked no session.
                await CheckConnectionSession(bIModel.BI_Type.softwareType, new List<BIModel> { bIModel });
                byte[] data = await Task.Run(() => SideData.Export(report, isSource, Settings.TimeOut));
                int rows = Settings.ReportRowsCount;
                if (rows <= 0)
                {
                    int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rows);
                }
                result.Add(isData ? (object)ByteDataHelper.ReadToDataTable(data, rows, true) : data);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                report.Message = ex.Message;
            }
            return result;
        }

        private void Show_Source_BrowserAction(object obj)
        {
            ShowBrowser(obj);
        }

        private void Show_Target_BrowserAction(object obj)
        {
            ShowBrowser(obj);
        }

        /// <summary>A side's browser, shown in its own window over the main window.</summary>
        private void ShowBrowser(object obj)
        {
            try
            {
                EdgeBrowserControl browser = obj as EdgeBrowserControl;
                if (browser != null)
                {
                    RadWindow rw = new RadWindow();
                    rw.Content = browser;
                    rw.Height = SystemParameters.PrimaryScreenHeight * 0.75;
                    rw.Width = SystemParameters.PrimaryScreenWidth * 0.75;
                    rw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    rw.Header = "Browser";
                    rw.Owner = Application.Current.MainWindow;
                    rw.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// True when the step asked for is the one already shown (or none is asked for): navigation
        /// then changes nothing.
        /// </summary>
        private bool StartsBefore(object item)
        {
            string name = item as string;
            return string.IsNullOrEmpty(name) || (CurrentStep_Mapping != null && name.Equals(CurrentStep_Mapping.Name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>The test case's step of the given name, carrying the test case's parameters.</summary>
        private ProgressBarItem GetProgressBarItem(ProgressBarItem current, string name)
        {
            if (current == null || name == null)
            {
                return null;
            }
            return new ProgressBarItem
            {
                Id = current.Id,
                Text = name,
                Tag = name,
                Tc_Type = current.Tc_Type,
                TPType = current.TPType,
                Parameters = current.Parameters,
                NavigateToName = name
            };
        }
    }

    /// <summary>The helpers the test-run step calls on its values.</summary>
    internal static class RunTestCaseExtensions
    {
        /// <summary>True when the step's parameters hold a value under the key.</summary>
        public static bool Contains(this ParametersCollection parameters, string key)
        {
            return parameters.ContainsKey(key);
        }

        public static bool IsNotEmpty(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>The message shown to the user as an alert.</summary>
        public static void ThrowGuiException(this string message)
        {
            Logger4Net.Write(LogLevel.Error, message);
            if (!GlobalSharedData.Instance.IsServer)
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = message },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
        }

        /// <summary>
        /// Saves a test case of the plan: a new one is inserted, a saved one (with its id) updated.
        /// </summary>
        public static Task SaveTestCase(this TestPlan testPlan, DataCompareModel model)
        {
            return Task.Run(() =>
            {
                if (model.TestCaseId > 0)
                {
                    DBHelper.UpdatePages(testPlan, model);
                }
                else
                {
                    DBHelper.SavePages(testPlan, model);
                }
            });
        }
    }
}
