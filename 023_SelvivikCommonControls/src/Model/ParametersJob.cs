/*
 * Captures the parameters of a Tableau workbook by driving a browser through scripted steps and
 * stores them as UTF-8 JSON. It can compare a later capture with the stored one and push chosen
 * parameter values back into the viz. Benchmark and Run both call GetTableauWorkbookParameters:
 * Benchmark keeps the JSON in Data, while Run keeps it in RunData and then calls RunRules, which
 * feeds both lists to Compare_Parameters and writes the annotated benchmark list back into Data.
 * Set reads Data and calls ApplyParametersAction, which relies on the Testcase property that Set
 * fills in, so a test case must be known before anything is applied. Status, RunLog, Data and
 * RunData are the state these calls share.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using System.Text;
using System.ComponentModel;
using Selvivik.CommonControls.Model.Functional;
using Microsoft.Practices.Prism.Commands;
using Telerik.Windows.Controls;
using System.Windows;
using Selvivik.CommonControls.ViewModel;
using Newtonsoft.Json;
using System.Collections;
using Selvivik.Common;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using System.Web;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using System.Windows.Documents;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Job whose content is a list of Tableau parameters; Data holds the benchmark JSON and RunData
    /// the latest run's JSON.
    /// </summary>
    public class ParametersJob : Functional.JobBase
    {
        public ParametersJob(Guid jobId)
        {
            // The job id is the string form of the given Guid, and the job is tagged as Tableau
            // content.
            Id = jobId.ToString();
            Type = DataOption.Tableau;
        }

        /// <summary>
        /// Rebuilds SourceCollection from the JSON in Data whenever a change to the Data property
        /// is reported; a null or zero-length Data gives an empty collection without any
        /// deserialization attempt.
        /// </summary>
        private void ParametersJob_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Data")
            {
                if (Data != null && Data.Length > 0)
                {
                    string json = Encoding.UTF8.GetString(Data);
                    // The bytes are read as a JSON array of TableauParameter objects, the same
                    // shape that Benchmark and Run write.
                    var parametersList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TableauParameter>>(json.ToString());
                    SourceCollection = new ObservableCollection<TableauParameter>(parametersList);
                }
                else
                {
                    SourceCollection = new ObservableCollection<TableauParameter>();
                }
            }
        }

        /// <summary>
        /// Kept out of Newtonsoft serialization, so the test case is not written with the job and
        /// has to be supplied again, for example through Set, after the job is read back.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ITestCaseModel Testcase { get; set; }

        private Byte[] _runData;
        /// <summary>
        /// Holds the UTF-8 JSON of the parameters captured by the latest Run; a zero-length array
        /// means nothing was captured, because "[]" is stored as an empty string. Unlike the other
        /// collection properties it raises no change notification.
        /// </summary>
        public Byte[] RunData
        {
            get
            {
                return _runData;
            }
            set
            {
                _runData = value;
            }
        }


        #region Rules
        private ObservableCollection<ArchitectedInterfaces.IRule> _metaDataRules;
        /// <summary>
        /// Created on first read so callers can add rules without a null check; assigning a new
        /// collection raises a change notification.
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
        #endregion

        public override DataStoreType ContentType
        {
            get { return DataStoreType.Parameters; }
        }


        public string UpdateType { get; set; }
        
        private ObservableCollection<TableauParameter> _sourceCollection;

        /// <summary>
        /// Lazily created list of parameters for binding; replacing it raises a change
        /// notification, while adding items only raises the collection's own events.
        /// </summary>
        public ObservableCollection<TableauParameter> SourceCollection
        {
            get
            {
                if (_sourceCollection == null)
                {
                    _sourceCollection = new ObservableCollection<TableauParameter>();
                }
                return _sourceCollection;
            }
            set
            {
                _sourceCollection = value;
                OnPropertyChanged(() => SourceCollection);
            }
        }

        #region factory methodss

        /// <summary>
        /// Pushes selected parameter values into the open viz by building a table of script steps
        /// and handing it to one of three browser runners. A null or empty list, or one with
        /// nothing selected, does nothing. Exceptions are logged and not rethrown, so the caller
        /// sees no failure.
        /// </summary>
        public async Task ApplyParametersAction(List<TableauParameter> ParametersCollection)
        {
            
            try
            {
                if (ParametersCollection != null && ParametersCollection.Count > 0)
                {
                    // Only entries with Selected true and IsSystemParam false are applied.
                    var selectedParameters = ParametersCollection.Where(p => p.Selected==true && p.IsSystemParam==false).ToList();
                    if(selectedParameters.Count > 0)
                    {
                        TableauDataService vds = new TableauDataService();
                        DataTable resultsTable = vds.SeleniumCommandsSchemaStructure;                       
                        // Each parameter, in ascending Order_Number, adds three rows: clear the
                        // window flag, call ChangeParameterValues with the parameter's JSON, then
                        // wait for the flag to be read back. Two selected parameters therefore
                        // give six rows.
                        foreach (var p in selectedParameters.OrderBy(p => p.Order_Number))
                        {
                            resultsTable.Rows.Add("runScript", "window.ParametersChanged=false;", string.Empty);
                            // The serialized parameter is escaped with JavaScriptStringEncode so
                            // that quotes in names or values do not end the single-quoted script
                            // literal.
                            resultsTable.Rows.Add("runScript", "window.ChangeParameterValues(\'" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(p)) + "');", "Applying Parameter : " + p.Name);
                            resultsTable.Rows.Add("runScriptAndWait", "return window.ParametersChanged;", string.Empty);
                        }
                        // Testcase must be a FunctionalTestCaseModel here; its connection supplies
                        // the browser choice, the unique key and the mapping.
                        var functionalTC = Testcase as FunctionalTestCaseModel;
                        int waitTimeInMilliSeconds = 0;
                        // If the setting does not parse as an integer, the wait stays at 0
                        // milliseconds.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out waitTimeInMilliSeconds);

                        BrowserProperties browserProperties = new BrowserProperties(functionalTC.UniqueKey, functionalTC.BIConnection.SelectedBrowser, waitTimeInMilliSeconds, functionalTC.BIConnection.Mapping);
                        // Browser routing: Firefox on a non-server host goes to the CefSharp WPF
                        // browser and Chrome goes to headless CefSharp. Anything else, including
                        // Firefox on a server, goes through Selenium steps.
                        // GetTableauWorkbookParameters uses the same routing.
                        if (!GlobalSharedData.Instance.IsServer && (functionalTC.BIConnection.SelectedBrowser == Common.Browser.Firefox))
                        {
                            vds.ExecuteUsing_Cefsharp_WPFBrowser(functionalTC.BIConnection, browserProperties, resultsTable);
                        }
                        else if (functionalTC.BIConnection.SelectedBrowser == Common.Browser.Chrome)
                        {
                            vds.ExecuteUsing_Cefsharp_HeadlessBrowser(functionalTC.BIConnection, resultsTable, functionalTC.UniqueKey);
                        }
                        else
                        {
                            vds.ExecuteSeleniumSteps(functionalTC.BIConnection, browserProperties, resultsTable, null);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }



        /// <summary>
        /// Captures the current workbook parameters as the reference set and stores them in Data. A
        /// thrown exception leaves Data as a zero-length array and sets Failed.
        /// </summary>
        public override async Task Benchmark(ITestCaseModel testcase)
        {
            try
            {
                RunLog = string.Empty;
                // Status starts as Running; GetTableauWorkbookParameters then moves it to Success
                // or Failed.
                Status = RunStatus.Running;
                List<TableauParameter> parametersList = await GetTableauWorkbookParameters(testcase);               
                if (parametersList != null)
                {
                    string json = JsonConvert.SerializeObject(parametersList);
                    // An empty capture serializes to "[]", which becomes an empty string and so a
                    // zero-length Data.
                    if (json.Trim() == "[]")
                        json = string.Empty;
                    Byte[] jsonBytes = Encoding.UTF8.GetBytes(json);
                    this.Data = jsonBytes;
                }
            }
            catch (Exception ex)
            {
                this.Data = new Byte[0];
                Status = RunStatus.Failed;
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Captures the parameters again, stores them in RunData and compares them against Data
        /// through RunRules. The finally block checks RunData last, so an empty capture ends as
        /// Failed with the no-data message even after RunRules has set another status.
        /// </summary>
        public override async Task Run(ITestCaseModel testcase)
        {
            try
            {
                RunLog = string.Empty;
                List<TableauParameter> parametersList = await GetTableauWorkbookParameters(testcase);
                if (parametersList != null)
                {
                    string json = JsonConvert.SerializeObject(parametersList);
                    if (json.Trim() == "[]")
                        json = string.Empty;
                    Byte[] jsonBytes = Encoding.UTF8.GetBytes(json);
                    this.RunData = jsonBytes;
                    // RunRules reads both Data and RunData, so RunData must be assigned first.
                    this.RunRules();
                }
                else
                {
                    Status = RunStatus.Failed;
                    RunLog += "No Workbook parameters Data available";
                }
            }
            catch (Exception ex)
            {
                this.RunData = new Byte[0];
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs after success or failure alike, so EndTime is always stamped.
                this.EndTime = DateTime.Now;
                // Covers both a capture that came back empty and the catch path, which clears
                // RunData; RunLog is replaced here, not appended to.
                if (this.RunData == null || this.RunData.Length == 0)
                {
                    Status = RunStatus.Failed;
                    RunLog = "No Workbook parameters Data available";
                }
            }

        }

        /// <summary>
        /// Applies the stored benchmark parameters to the viz. Status ends as Success after
        /// applying when at least one entry is selected, Warning when no list is read or none is
        /// selected, None when Data is null, and Failed with Data cleared if an exception escapes.
        /// </summary>
        public override async Task Set(ITestCaseModel testCase)
        {
            try
            {
                RunLog = string.Empty;
                // A null argument keeps any test case set earlier, which ApplyParametersAction
                // then uses.
                if (testCase != null)
                    Testcase = testCase;
                StartTime = DateTime.Now;
                Status = RunStatus.Running;
                if (Data != null)
                {
                    string json = Encoding.UTF8.GetString(Data);
                    var parametersList = JsonConvert.DeserializeObject<List<TableauParameter>>(json.ToString());
                    // Only Selected is checked here, while ApplyParametersAction also drops system
                    // parameters. A list whose only selected entries are system ones therefore
                    // still reports Success without applying anything.
                    if (parametersList != null && parametersList.Where(p => p.Selected).Count() > 0)
                    {
                        await ApplyParametersAction(parametersList);
                        Status = RunStatus.Success;
                    }
                    else
                    {
                        Status = RunStatus.Warning;
                    }
                }
                else
                {
                    Status = RunStatus.None;
                }
            }
            catch (Exception ex)
            {
                // Clearing Data on failure also removes the stored benchmark bytes.
                Data = new Byte[0];
                Logger4Net.WriteException(ex);
                RunLog = "Error Occured while setting parameters.";
                Status = RunStatus.Failed;
            }
            finally
            {
                EndTime = DateTime.Now;
            }
        }
       
        /// <summary>
        /// Returns the captured parameter list as an object, or an empty string if an exception
        /// reaches this method, so callers must check the runtime type. Task.Run unwraps the inner
        /// task, so the awaited value is the list itself.
        /// </summary>
        public async Task<object> GetData(ITestCaseModel testcase)
        {
            try
            {
                IsVerified = false;
                List<TableauParameter> parametersList = await Task.Run(() => GetTableauWorkbookParameters(testcase));
                return parametersList;
            }
            catch (Exception exp)
            {
                IsVerified = false;
                Logger4Net.WriteException(exp);
            }
            return string.Empty;

        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Loads the viz for the test case's workbook, runs the parameter-reading script steps in
        /// the chosen browser and parses the Workbook_Parameters entry of the response. The list
        /// starts empty and is returned even when something throws, so callers get an empty list
        /// rather than null; Status and IsVerified record the failure.
        /// </summary>
        private async Task<List<TableauParameter>> GetTableauWorkbookParameters(ITestCaseModel testcase)
        {
            List<TableauParameter> parametersList = new List<TableauParameter>();
            try
            {
                var functionalTC = testcase as FunctionalTestCaseModel;
                int waitTimeInMilliSeconds = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out waitTimeInMilliSeconds);
                // The workbook path from the test case's Tableau object is set as the content URL
                // on the model returned by Clone, and that model, not BIConnection, is what the
                // runners below receive.
                var biConnectionModel = (BIModel)functionalTC.BIConnection.Clone();
                // BiObject must be a TableauObject; any other type makes this cast throw, which
                // the catch below logs and marks as Failed.
                TableauObject tableauObject = (TableauObject)functionalTC.BiObject;
                biConnectionModel.tableau_content_url = tableauObject.Path;
                TableauDataService vds = new TableauDataService();
                TableauJSApiManager tableauJSApiManager = new TableauJSApiManager();
                string fullDashboardUrl = vds.ConstructDashboardUrl(biConnectionModel);

                TableauInitializationParameters tableauInitializationParameters = new TableauInitializationParameters(fullDashboardUrl); 
                tableauInitializationParameters.WorksheetName = "";
                tableauInitializationParameters.MaxRows = 0; // do not scape data

                if (functionalTC.BIConnection.SelectedBrowser == Common.Browser.Edge)
                    tableauInitializationParameters.ShowCaptureButton = false;//show capture button only for browsers CEF/IE

                // The template's values are copied into the command table by ItemArray because a
                // DataRow that belongs to one DataTable cannot be added to another.
                List < DataRow > selD_StepsTemplate= vds.GetVizParameters_StepsTemplate(false, tableauInitializationParameters);

                DataTable resultsTable = vds.SeleniumCommandsSchemaStructure;
                foreach (DataRow dr in selD_StepsTemplate)
                {
                    resultsTable.Rows.Add(dr.ItemArray);
                }

                BrowserProperties browserProperties = new BrowserProperties(functionalTC.UniqueKey, functionalTC.BIConnection.SelectedBrowser, waitTimeInMilliSeconds, functionalTC.BIConnection.Mapping);
                object vizData = null;
                // Same routing as ApplyParametersAction, but the cloned model is passed, and the
                // runner's return value is kept as the raw response.
                if (!GlobalSharedData.Instance.IsServer && (functionalTC.BIConnection.SelectedBrowser == Common.Browser.Firefox))
                {
                    vizData = vds.ExecuteUsing_Cefsharp_WPFBrowser(biConnectionModel, browserProperties, resultsTable);
                }
                else if (functionalTC.BIConnection.SelectedBrowser == Common.Browser.Chrome)
                {
                    vizData = vds.ExecuteUsing_Cefsharp_HeadlessBrowser(biConnectionModel, resultsTable, functionalTC.UniqueKey);
                }
                else
                {
                    vizData = vds.ExecuteSeleniumSteps(biConnectionModel, browserProperties, resultsTable, null);
                }
                // The response is parsed inside the dispatcher callback, and the Status, RunLog
                // and Message updates happen there.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
              
                    var apiResult = vizData as Dictionary<string, object>;
                    // An Error key sets Failed, puts the error text in RunLog and throws out of
                    // the callback.
                    if (apiResult.ContainsKey("Error"))
                    {
                        RunLog = apiResult["Error"].ToString();
                        Status = RunStatus.Failed;
                        throw new Exception(apiResult["Error"].ToString());
                    }
                    var jsonobject = apiResult;
                    if (jsonobject.ContainsKey("Error"))
                    {
                        Message = jsonobject["Error"].ToString();
                    }
                    Dictionary<string, object> jsonResponse = new Dictionary<string, object>();
                    // With Edge, responseData is first tried as a JSON string and, if that fails,
                    // as a key-value collection; for any other browser it is read only as a
                    // key-value collection. If both Edge attempts fail, jsonResponse stays empty.
                    if (jsonobject.ContainsKey("responseData"))
                    {
                        if (functionalTC.BIConnection.SelectedBrowser == Common.Browser.Edge)
                        {
                            try
                            {
                                jsonResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonobject["responseData"].ToString());
                            }
                            catch
                            {
                                try
                                {
                                    var rd = jsonobject["responseData"] as ICollection<KeyValuePair<string, object>>;
                                    jsonResponse = rd.ToDictionary(e => e.Key, e => e.Value);
                                }
                                catch { }
                            }
                        }
                        else
                        {
                                var rd = jsonobject["responseData"] as ICollection<KeyValuePair<string, object>>;
                                jsonResponse = rd.ToDictionary(e => e.Key, e => e.Value);
                        }
                    }
                    if (jsonResponse.ContainsKey("Workbook_Parameters") && jsonResponse.ContainsKey("Workbook_Parameters"))
                    {
                        // Held as dynamic so the string overload of DeserializeObject is chosen at
                        // run time, which means the value has to be a JSON string. A missing
                        // Workbook_Parameters key leaves the list empty and Status unchanged.
                        dynamic content = jsonResponse["Workbook_Parameters"];
                        if (content != null)
                        {
                            parametersList = JsonConvert.DeserializeObject<List<TableauParameter>>(content);
                        }
                        Status = RunStatus.Success;
                    }
                });
                // Reached only when the dispatch call returns without throwing.
                IsVerified = true;
            }
            catch (Exception e)
            {
                IsVerified = false;
                Status = RunStatus.Failed;
                Logger4Net.WriteException(e);
            }
            return parametersList;
        }
        /// <summary>
        /// Compares the benchmark list from Data with the run list from RunData, then writes the
        /// benchmark list, now carrying a Status and StatusMessage for each parameter, back into
        /// Data. If reading either side throws, as Encoding.GetString does for a null array, that
        /// side stays the empty list created above.
        /// </summary>
        private void RunRules()
        {
            List<TableauParameter> _benchmarkParameters = new List<TableauParameter>();
            List<TableauParameter> _runtimeParameters = new List<TableauParameter>();
            try
            {
                string jsonb = Encoding.UTF8.GetString(Data);
                _benchmarkParameters = JsonConvert.DeserializeObject<List<TableauParameter>>(jsonb.ToString());
            }
            catch (Exception) { }
            try
            {
                string jsonr = Encoding.UTF8.GetString(this.RunData);
                _runtimeParameters = JsonConvert.DeserializeObject<List<TableauParameter>>(jsonr.ToString());
            }
            catch (Exception) { }
            Compare_Parameters(_benchmarkParameters, _runtimeParameters);
            try
            {
                // An empty benchmark serializes to "[]" and is not written back, so Data keeps its
                // previous bytes in that case.
                string json = JsonConvert.SerializeObject(_benchmarkParameters);
                if (json.Trim() == "[]")
                    json = string.Empty;
                if (!String.IsNullOrEmpty(json))
                    Data = Encoding.UTF8.GetBytes(json); 
            }
            catch (Exception) { }
           
        }
        /// <summary>
        /// Matches run parameters to benchmark parameters by Name and records the differences on
        /// the benchmark entries, which RunRules then saves. Each run item found in the benchmark
        /// is checked according to its AllowableValuesType, while a run item absent from the
        /// benchmark is flagged on the run item itself. The job Status is decided in the finally
        /// block from the benchmark entries alone.
        /// </summary>
        public RunStatus Compare_Parameters(List<TableauParameter> _benchmarkParameters, List<TableauParameter> _runtimeParameters)
        {
            RunStatus status = RunStatus.Success;
            string selectedValues ;
            string Values;
            try
            {
                foreach( var runitem in _runtimeParameters)
                {
                    status = RunStatus.Success;
                    var mark = _benchmarkParameters.Where(x => x.Name == runitem.Name).FirstOrDefault();
                    if (mark == null)
                    {
                        RunLog += "Parameter missing from Benchmark.";
                        Status = RunStatus.Error;
                        runitem.StatusMessage = "Parameter missing from Benchmark.";
                        runitem.Status = Selvivik.Entities.RunStatus.Error;
                        continue;
                    }
                    switch (runitem.AllowableValuesType)
                    {
                        case "range":
                            StringBuilder StringBuilderValue = new StringBuilder();
                            // Range example: a run current value of 5 against a benchmark value of
                            // 3 adds "- Selected Value is 5 for Result."; min and max are compared
                            // only when both sides carry a value.
                            if (runitem.CurrentValue.value.ToString() != mark.CurrentValue.value.ToString())
                            {
                                status = RunStatus.Error;
                                StringBuilderValue.AppendLine("- Selected Value is " + runitem.CurrentValue.value + " for Result.");
                            }
                            if (runitem.MinValue != null && mark.MinValue != null && runitem.MinValue.value != null && mark.MinValue.value != null && runitem.MinValue.value.ToString() != mark.MinValue.value.ToString())
                            {
                                status = RunStatus.Error;
                                StringBuilderValue.AppendLine("- Minimum Value is " + runitem.MinValue.value + " for Result.");
                            }
                            if (runitem.MaxValue != null && mark.MaxValue != null && runitem.MaxValue.value != null && mark.MaxValue.value != null && runitem.MaxValue.value.ToString() != mark.MaxValue.value.ToString())
                            {
                                status = RunStatus.Error;
                                StringBuilderValue.AppendLine("- Maximum Value Value is " + runitem.MaxValue.value + " for Result.");

                            }
                            // Range messages are appended to any existing StatusMessage, whereas
                            // the list case replaces it.
                            mark.StatusMessage += StringBuilderValue.ToString();
                            break;

                        case "list":
                            var result = new StringBuilder();
                            var runvalue = runitem.CurrentValue;
                            var benchmarkvalue = mark.CurrentValue;
                            // The list case compares by formattedValue in both directions.
                            // Benchmark values missing from the run go into result, and run values
                            // missing from the benchmark go into runlist.
                            if (benchmarkvalue.formattedValue.ToString() != runvalue.formattedValue.ToString())
                            {
                                status = RunStatus.Error;
                                result = new StringBuilder(string.Format("Current Value Changed to {0} in result", runvalue.formattedValue));
                            }
                            foreach (var cvalue in mark.AllowableValues)
                            {
                                var rValue = runitem.AllowableValues.Where(x => Convert.ToString(x.formattedValue) == Convert.ToString(cvalue.formattedValue)).FirstOrDefault();
                                if (rValue == null)
                                {
                                    status = RunStatus.Error;
                                    runitem.Status = Selvivik.Entities.RunStatus.Error;
                                    result.Append($" {cvalue.formattedValue},");
                                }
                            }
                            if(result.ToString().Length >0)
                            {
                                selectedValues = result.ToString();
                                // Example: the benchmark allows A, B and C while the run allows A,
                                // B and D. Result becomes "Values in Benchmark" followed by "- C",
                                // and runlist becomes "Values in Result" followed by "- D". A
                                // changed-current-value message, if present, ends up at the start
                                // of that same "- " line.
                                result = new StringBuilder("Values in Benchmark" + Environment.NewLine);
                                result.AppendLine("- "+ selectedValues.Trim().Trim(','));
                            }
                            var runlist = new StringBuilder();                            
                            foreach (var cvalue in runitem.AllowableValues)
                            {
                                var bValue = mark.AllowableValues.Where(x => x.formattedValue.ToString() == cvalue.formattedValue.ToString()).FirstOrDefault();
                                if (bValue == null)
                                {
                                    status = RunStatus.Error;

                                    runitem.Status = Selvivik.Entities.RunStatus.Error;
                                    runlist.Append($" {cvalue.formattedValue},");
                                }
                            }
                            if(runlist.ToString().Length >0)
                            {
                                Values = runlist.ToString();
                                runlist = new StringBuilder("Values in Result" + Environment.NewLine);
                                runlist.AppendLine("- "+Values.Trim().Trim(','));
                            }
                            // StatusMessage is replaced with the run-side differences first, then
                            // the benchmark-side ones.
                            mark.StatusMessage = runlist.ToString() + Environment.NewLine + result.ToString();
                            break;
                        case "all":
                            var rvalue = runitem.CurrentValue;
                            var bvalue = mark.CurrentValue;
                            // The all case compares the raw values with Equals rather than their
                            // string forms as the other cases do.
                            if (!bvalue.value.Equals(rvalue.value))
                            {
                                status = RunStatus.Error;
                                runitem.Status = Selvivik.Entities.RunStatus.Error;
                                mark.StatusMessage += $"Benchmark Values {Environment.NewLine}{bvalue.value}, Run Values{Environment.NewLine}{rvalue.value} ";
                            }
                            break;
                    }
                    // The benchmark entry's status reflects only this comparison and overwrites
                    // any earlier value.
                    mark.Status = status == RunStatus.Error ? Selvivik.Entities.RunStatus.Error : Selvivik.Entities.RunStatus.Success;
                }
                // Benchmark entries with no run match are marked as missing and appended to the
                // run list; entries that do match keep what the first loop set.
                foreach (var bmitem in _benchmarkParameters)
                {
                    status = RunStatus.Success;
                    var mark = _runtimeParameters.Where(x => x.Name == bmitem.Name).FirstOrDefault();
                    if (mark == null)
                    {
                        bmitem.StatusMessage = "Parameter missing in Result.";
                        bmitem.Status = Selvivik.Entities.RunStatus.Error;
                        _runtimeParameters.Add(bmitem);
                        continue;
                    }
                }   
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Because this rule looks only at benchmark entries, a run parameter absent from
                // the benchmark does not by itself leave the final Status at Error, even though
                // Error was set when it was found.
                Status = _benchmarkParameters.Where(p => p.Status == Selvivik.Entities.RunStatus.Error).Count() == 0 ? RunStatus.Success: RunStatus.Error ;
                if(Status == RunStatus.Error)
                {
                    RunLog += "Differences in Workbook Parameters.";
                }
            }
            return status;
        }

        #endregion

    }
    
}
