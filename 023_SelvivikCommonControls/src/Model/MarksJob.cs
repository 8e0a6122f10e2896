/*
 * Keeps a list of Tableau marks as JSON in the inherited Data bytes. When Set runs, it turns the
 * selected marks into a table of browser script commands and runs them against the test case's
 * connection. Set decodes Data, records start and end times, and moves Status from Running to
 * Completed, Failed, NotExecuted or Error. ApplyMarksAction builds and sends the commands and
 * reports problems only through RunLog and Status. CurrentWorksheet has to be set before Set is
 * called. A property-changed handler rebuilds MarksCollection from Data with every mark selected.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace Selvivik.CommonControls.Model
{
    public class MarksJob : Functional.JobBase
    {
        #region Constructor
        /// <summary>
        /// Stores the id in its string form and fixes the job type to the marks option.
        /// </summary>
        public MarksJob(Guid jobId)
        {
            Id = jobId.ToString();
            Type = Selvivik.ArchitectedInterfaces.DataOption.MarksJob;
        }
        #endregion Constructor

        #region Private variables
        byte[] _runData;
        ObservableCollection<Selvivik.ArchitectedInterfaces.IRule> _metaDataRules;
        string _currentWorksheet;
        string _updateType;
        #endregion

        #region Private methods
        /// <summary>
        /// Reacts only to a change named BenchmarkData. MarksCollection is then replaced from the
        /// JSON in Data with every mark flagged Selected, or with an empty collection when Data is
        /// null or has no bytes.
        /// </summary>
        private void MarksJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "BenchmarkData")
            {
                if (Data != null && Data.Length > 0)
                {
                    string strJson = Encoding.UTF8.GetString(Data);
                    // Uses the same MarkValueConverter as Set, so both read Data the same way.
                    List<TableauMark> lst = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TableauMark>>(
                        strJson.ToString(), new MarkValueConverter());
                    lst.ForEach(m => m.Selected = true);
                    MarksCollection = new ObservableCollection<TableauMark>(lst);
                }
                else
                {
                    MarksCollection = new ObservableCollection<TableauMark>();
                }
            }
        }
        #endregion
        #region Serialize Properties

        /// <summary>
        /// Test case of the job
        /// </summary>
        [JsonIgnore]
        public ITestCaseModel Testcase { get; set; }

        /// <summary>
        /// RunData of the job
        /// </summary>
        public byte[] RunData
        {
            get { return _runData; }
            set
            {
                _runData = value;
                OnPropertyChanged(() => RunData);
            }
        }

        /// <summary>
        /// Reading never yields null: a null field, including one assigned through the setter, is
        /// replaced by a new empty collection on the next read, and that replacement raises no
        /// change notification.
        /// </summary>
        public ObservableCollection<IRule> MetaDataRules
        {
            get
            {
                if (_metaDataRules == null)
                {
                    _metaDataRules = new ObservableCollection<IRule>();
                }
                return _metaDataRules;
            }
            set
            {
                _metaDataRules = value;
                OnPropertyChanged(() => MetaDataRules);
            }
        }

        /// <summary>
        /// The getter turns null into an empty string, so readers never see null; ApplyMarksAction
        /// stops with Error when this is empty.
        /// </summary>
        public string CurrentWorksheet
        {
            get
            {
                if (string.IsNullOrEmpty(_currentWorksheet))
                {
                    _currentWorksheet = string.Empty;
                }

                return _currentWorksheet;
            }
            set
            {
                _currentWorksheet = value;
                OnPropertyChanged(() => CurrentWorksheet);
            }
        }

        /// <summary>
        /// Null reads as an empty string, and an empty value makes ApplyMarksAction use REPLACE for
        /// the first mark.
        /// </summary>
        public string UpdateType
        {
            get
            {
                if (string.IsNullOrEmpty(_updateType))
                {
                    _updateType = string.Empty;
                }

                return _updateType;
            }
            set
            {
                _updateType = value;
                OnPropertyChanged(() => UpdateType);
            }
        }

        /// <summary>
        /// Enum value of the job content
        /// </summary>
        public override DataStoreType ContentType { get { return DataStoreType.TestCase; } }
        #endregion

        #region Non Serialize Properties

        ObservableCollection<TableauMark> _marksCollection;
        /// <summary>
        /// Created empty on first read, so binding code always gets a collection.
        /// </summary>
        public ObservableCollection<TableauMark> MarksCollection
        {
            get
            {
                if (_marksCollection == null)
                {
                    _marksCollection = new ObservableCollection<TableauMark>();
                }

                return _marksCollection;
            }
            set
            {
                _marksCollection = value;
                OnPropertyChanged(() => MarksCollection);
            }
        }
        #endregion

        #region Overriden Methods
        public override async Task Benchmark(ITestCaseModel testCase)
        {
        }

        public override async Task Run(ITestCaseModel testCase)
        {
        }

        /// <summary>
        /// Checks the mark and update the results.
        /// </summary>
        /// <param name="testCase">Test case model.</param>
        public override async Task Set(ITestCaseModel testCase)
        {
            try
            {
                RunLog = string.Empty;
                // A null argument keeps the previously stored Testcase rather than clearing it.
                if (testCase != null)
                {
                    Testcase = testCase;
                }
                StartTime = DateTime.Now;
                Status = RunStatus.Running;
                if (Data != null && Data.Length > 0)
                {
                    string strJson = Encoding.UTF8.GetString(Data);
                    List<TableauMark> lst = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TableauMark>>(
                        strJson.ToString(), new MarkValueConverter());
                    // JSON text null gives a null list; a null list, an empty list or one with no
                    // Selected mark ends as Failed without touching the browser.
                    if (lst != null && lst.Where(f => f.Selected).Count() > 0)
                    {
                        await ApplyMarksAction(lst);
                        // ApplyMarksAction sets Error when the marks cannot be applied.
                        if (Status == RunStatus.Running)
                        {
                            Status = RunStatus.Completed;
                        }
                    }
                    else
                    {
                        Status = RunStatus.Failed;
                    }
                }
                else
                {
                    // Missing or empty data counts as NotExecuted, not Failed.
                    Status = RunStatus.NotExecuted;
                }
            }
            catch (Exception e)
            {
                // Data is emptied here after an exception.
                Data = new byte[] { };
                Logger4Net.WriteException(e);
                RunLog = "Error Occured while setting marks.";
                Status = RunStatus.Error;
            }
            finally
            {
                // The status set by the try or catch blocks is kept.
                EndTime = DateTime.Now;
            }
        }
        #endregion


        #region Tableau Marks
        /// <summary>
        /// The marks come from the parameter, which hides the MarksCollection property inside this
        /// method. Exceptions are logged and set Error; they are not rethrown.
        /// </summary>
        public async Task ApplyMarksAction(List<TableauMark> MarksCollection)
        {
            try
            {
                // Checked first, so no command table is built for a job without a worksheet.
                if (string.IsNullOrEmpty(CurrentWorksheet))
                {
                    RunLog = "Worksheet Cannot be null.";
                    Status = RunStatus.Error;
                    return;
                }
                TableauDataService tdbService = new TableauDataService();
                if (MarksCollection != null)
                {
                    // Only marks flagged Selected are sent; with none, nothing runs and Status is
                    // left as the caller set it.
                    List<TableauMark> selMarks = MarksCollection.Where(f => f.Selected).ToList();
                    if (selMarks.Count > 0)
                    {
                        // Each row added below carries three values: a command kind, the script
                        // text and a label.
                        DataTable dt = tdbService.SeleniumCommandsSchemaStructure;
                        // Layout updates are paused before the mark scripts and resumed after
                        // them, so all mark rows sit between these two rows.
                        dt.Rows.Add("runScript", "window.PauseVizLayoutAutomaticUpdates();", string.Empty);
                        string strUpdateType = "REPLACE"; //FirstTime
                        if (!string.IsNullOrEmpty(UpdateType))
                        {
                            strUpdateType = UpdateType;
                        }
                        // Marks go out in Order_Number order; for selected marks numbered 2, 1 and
                        // 3 with UpdateType empty, mark 1 uses REPLACE, marks 2 and 3 use ADD, and
                        // the table holds 8 rows (pause, three pairs, resume).
                        foreach (TableauMark mark in selMarks.OrderBy(p => p.Order_Number))
                        {
                            // Every value goes through JavaScriptStringEncode, so quotes in the
                            // worksheet name or the mark JSON cannot end the single-quoted
                            // literals; the second argument is always 0.
                            dt.Rows.Add("runScript","window.Viz_ApplyMarks('" + HttpUtility.JavaScriptStringEncode(CurrentWorksheet) + "','" + 
                                0 + "','" + 
                                HttpUtility.JavaScriptStringEncode(Newtonsoft.Json.JsonConvert.SerializeObject(mark)) + "','" + HttpUtility.JavaScriptStringEncode(strUpdateType) + "');", "Selecting mark : " + mark.Name);
                            // Each apply row is followed by a runScriptAndWait row that reads
                            // window.MarksApplied.
                            dt.Rows.Add("runScriptAndWait", "return window.MarksApplied;", string.Empty);
                            // After the first mark every later mark uses ADD, whatever UpdateType
                            // holds.
                            strUpdateType = "ADD";
                        } 
                        dt.Rows.Add("runScript", "window.ResumeVizLayoutAutomaticUpdates();", string.Empty);
                        FunctionalTestCaseModel testcasemodel=Testcase as FunctionalTestCaseModel;
                        int num = 0;
                        // If the setting does not parse as an integer, TryParse leaves num at 0
                        // and that value is passed on as the timeout.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out num);
                        BrowserProperties browserProperties = new BrowserProperties(testcasemodel.UniqueKey, testcasemodel.BIConnection.SelectedBrowser, num, testcasemodel.BIConnection.Mapping);

                        // The in-process CefSharp browser is used only when not running as server;
                        // CEFAutomation uses the headless runner, and any other browser, including
                        // CefSharp on a server, goes through the Selenium steps.
                        if(!GlobalSharedData.Instance.IsServer && testcasemodel.BIConnection.SelectedBrowser == Browser.CefSharp)
                            tdbService.ExecuteUsing_Cefsharp_WPFBrowser(testcasemodel.BIConnection, browserProperties, dt);
                        else if(testcasemodel.BIConnection.SelectedBrowser == Browser.CEFAutomation)
                            tdbService.ExecuteUsing_Cefsharp_HeadlessBrowser(testcasemodel.BIConnection, dt,testcasemodel.UniqueKey);
                        else
                            tdbService.ExecuteSeleniumSteps(testcasemodel.BIConnection, browserProperties, dt);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions caught here never reach Set's catch, so Data is kept, and Set sees
                // Error and does not change it to Completed.
                Logger4Net.WriteException(ex);
                RunLog = "Error Occured while setting marks.";
                Status = RunStatus.Error;
            }
        }
        #endregion
    }
}
