/*
 * Builds command tables and runs them in browser hosts to drive an embedded report page through
 * window-level JavaScript functions. Builders fill a fresh Command/Target/Value table, usually
 * starting with the rows of PowerJSApiManager.dataTable, and end with a row whose Value names the
 * key that the page's window.responseData is returned under. Execute methods save such a table as
 * XML under the TEMP folder and pass it to a headless, Edge, CefSharp or WebDriver host. They then
 * block on an AutoResetEvent until the host signals and return its response dictionary. Headless
 * processes persist in PowerBIServiceContext.Instance.pools, keyed by pool id with spaces turned
 * into underscores.
 */
using System;
using System.Data;
using Selvivik.Common.Logging;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Threading;
using System.Text;
using System.Web;
using Selvivik.Common;
using Selvivik.Entities;
using System.IO;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Configuration;
using Selvivik.Controls.EdgeBrowser.Views;
using Selvivik.Controls.Browser.Views;
using Selvivik.Controls.EdgeBrowser;
using System.Reflection;
using System.Xml;
using System.Diagnostics;
using Selvivik.Controls.HeadlessBrowser;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Controls.HeadlessBrowser.Pooling;
using Telerik.Windows.Controls;

namespace Selvivik.Data
{
    /// <summary>
    /// Keeps a BIModel and offers two kinds of members: builders that return command tables without
    /// running them, and Execute methods that run a table in a browser host. Builders reach shared
    /// state only through PowerJSApiManager and TreeModelData lookups. The headless Execute methods
    /// also read and write the pools dictionary on PowerBIServiceContext.Instance, so every
    /// instance of this service sees the same pooled processes.
    /// </summary>
    public class PowerBiDataService : IDisposable
    {
        #region private variables

        /// <summary>
        /// Backing field of Model; set by the constructor and by the Model setter, neither of which
        /// checks for null.
        /// </summary>
        private BIModel _Model;
       
        #endregion

      

       

        #region properties
        /// <summary>
        /// Stores the given model as it is; a null argument is accepted and simply leaves Model
        /// null.
        /// </summary>
        public PowerBiDataService(BIModel BiModel)
        {
           
            Model = BiModel;
            
        }
        /// <summary>
        /// Each get creates a table with Command, Target and Value columns and returns its Clone,
        /// which has the same columns and no rows. Every builder therefore works on its own table.
        /// Rows.Add with three values fills the columns in that order: Add("runScript",
        /// "window.Start();", "") gives Command runScript, Target the script and Value empty.
        /// </summary>
        public DataTable SeleniumCommandsSchemaStructure
        {
            get
            {
                DataTable SeleniumCommand = new DataTable()
                {
                    Columns = { new DataColumn("Command"), new DataColumn("Target"),
                        new DataColumn("Value")}
                }.Clone();
                return SeleniumCommand;
            }
        }

     

        public BIModel Model
        {
            get
            {
                return _Model;
            }

            set
            {
                _Model = value;
            }
        }
        #endregion
        #region IDisposable

        /// <summary>
        /// Holds nothing to release. Pooled browser processes live in
        /// PowerBIServiceContext.Instance.pools and are handled by the Execute methods, so
        /// disposing this service leaves the pool untouched.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion


        #region Viz Level Methods
        /// <summary>
        /// Builds the command table that loads a visualisation for biModel with the connection's
        /// access token and, when getFilters is set, asks the page for report filters. The final
        /// runScript row reads window.responseData with Value "{Project_Name}_Filters", so
        /// Project_Name "Sales" gives "Sales_Filters".
        /// </summary>
        public DataTable Load_Embed_Viz(BIModel biModel, bool getFilters)
        {
            List<DataRow> dataRows = new List<DataRow>();
            // Refreshes PowerJSApiManager.dataTable before it is copied below; the copy reflects
            // whatever that call leaves in the shared table.
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            // Select() without a filter returns every row. Copying each ItemArray puts the API
            // table's own rows ahead of the steps added here, so they run first. Rows.Add throws
            // if a copied row carries more than three values.
            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            // Finds the connection node with the same Id to read its AccessToken. FirstOrDefault
            // yields null when none matches, and the next line then throws NullReferenceException
            // to the caller.
            BIModel connModel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == biModel.Id).FirstOrDefault();
            // JsText escapes the value so it stays inside the single-quoted JavaScript literal; a
            // token such as ab'c is written as ab\'c.
            Commands.Rows.Add("runScript", "window.AccessToken='" + JsText(connModel.AccessToken) + "';", string.Empty);
            Commands.Rows.Add("runScript", "window.TokenDuration='" + JsText(biModel.Token_Duration) + "';", string.Empty);
            // Resets window.responseData to an empty object before the load, so the object read by
            // the last row holds only what this sequence produced.
            Commands.Rows.Add("runScript", "window.responseData={};", string.Empty);
            // LoadEmbeddedObject receives, in order, the embed URL, the connection access token,
            // Project_Id, ModelType, '0' and an empty string. The '0' goes with the connection
            // token here; Load_Embed_Report_Viz passes '1' when it sends a separate embed token
            // instead.
            Commands.Rows.Add("runScript", "window.LoadEmbeddedObject('" + JsText(biModel.EmbedUrl) + "','" + JsText(connModel.AccessToken) + "','" + JsText(biModel.Project_Id) + "','" + JsText(biModel.ModelType) + "','0','');", "Loading Visualisation...");
            // First runScriptAndWait on window.dataLoaded, paired with Value "true". It sits
            // between the load call and the filter request, so the host reaches getReportFilters
            // only after this step.
            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            if (getFilters)
            {
                // Project_Name is escaped here because it becomes script text. It is used raw in
                // the key on the final row, since that key is plain data.
                Commands.Rows.Add("runScript", "window.getReportFilters('" + JsText(biModel.Project_Name) + "');", "Retrieving Filters...");
            }
            // A second dataLoaded wait, this time with an empty Value, follows the optional filter
            // request and comes before responseData is read.
            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);
            Commands.Rows.Add("runScript", "return window.responseData;", string.Format("{0}_{1}", biModel.Project_Name, "Filters"));

            return Commands;
        }
        /// <summary>
        /// Same sequence as Load_Embed_Viz but for a named report, with the load token chosen by
        /// EmbedToken and the result keyed "{ReportName}_Details". The headless and WebDriver
        /// Execute methods look for that same key when their Name argument, after URL decoding,
        /// equals ReportName.
        /// </summary>
        public DataTable Load_Embed_Report_Viz(BIModel biModel, bool getFilters, string ReportName, string ReportID, string EmbedUrl, bool ApplyFilters, string EmbedToken = null)
        {
            List<DataRow> dataRows = new List<DataRow>();
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            // The connection is looked up in both cases but only dereferenced in the branch
            // without an EmbedToken. With an EmbedToken, a missing connection causes no error.
            BIModel connModel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == biModel.Id).FirstOrDefault();

            // For a null or empty EmbedToken, the connection's AccessToken is sent with type '0';
            // otherwise EmbedToken is sent with type '1'. ReportID goes in the third argument and
            // the object kind is fixed to 'Report'.
            if (string.IsNullOrEmpty(EmbedToken))
                Commands.Rows.Add("runScript", "window.LoadEmbeddedObject('" + JsText(EmbedUrl) + "','" + JsText(connModel.AccessToken) + "','" + JsText(ReportID) + "','Report','0','');", "Loading Visualisation...");
            else
                Commands.Rows.Add("runScript", "window.LoadEmbeddedObject('" + JsText(EmbedUrl) + "','" + JsText(EmbedToken) + "','" + JsText(ReportID) + "','Report','1','');", "Loading Visualisation...");
            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            if (getFilters)
            {
                Commands.Rows.Add("runScript", "window.getReportFilters('" + JsText(ReportName) + "');", "Retrieving Filters...");
            }
            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", string.Empty);
            // ReportName "Finance" gives the key "Finance_Details", which an Execute method called
            // with Name "Finance" looks up.
            Commands.Rows.Add("runScript", "return window.responseData;", string.Format("{0}_{1}", ReportName, "Details"));
            return Commands;
        }
        #endregion


        #region NEW CEF
        /// <summary>
        /// Disposes and removes the pooled headless process stored under poolKey. Spaces become
        /// underscores, the same rewrite the Execute methods apply before they store a process, so
        /// "My Pool" reaches the entry stored as "My_Pool". An unknown key does nothing.
        /// </summary>
        public void ClearPool(string poolKey)
        {

            try
            {
                BrowserProcess process = null;
                // Holds a lock on the pools dictionary for the lookup, dispose and remove. Any
                // exception is swallowed; if Dispose throws, Remove is skipped and the entry stays
                // in the dictionary.
                lock (PowerBIServiceContext.Instance.pools)
                {
                    poolKey = poolKey.Replace(" ", "_");
                    if (PowerBIServiceContext.Instance.pools.TryGetValue(poolKey, out process))
                    {
                        Logger4Net.Write(LogLevel.Warn, "Clearing pool " + poolKey);
                        process.Dispose();
                        PowerBIServiceContext.Instance.pools.Remove(poolKey);
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Runs scriptsTable in a headless BrowserProcess and returns a
        /// Dictionary&lt;string,object&gt; typed as object. With no process pooled under poolId, it
        /// creates one, runs the table and adds the process to the pool, retrying creation while
        /// the constructor reports pool exhaustion; otherwise it reruns the pooled process. In both
        /// branches the run is saved as XML, the call blocks until the process signals, an error or
        /// a missing load end time can trigger a snapshot, and finally ReleasePoolingObject is
        /// called.
        /// </summary>
        public object ExecuteUsing_Cefsharp_HeadlessBrowser(BIModel connModel, DataTable scriptsTable, string poolId, string ConnectionType = "Other", bool ispowerbistressrun = false, string Name = "")
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            BrowserProcess browserProcess = null;
            // Normalises the key. Spaces become underscores first, and Trim then removes only
            // other surrounding whitespace, so " a b " becomes "_a_b_".
            poolId = poolId.Replace(' ', '_').Trim();

            // Starts unsignalled. The process sets it when its run ends, and WaitOne is given no
            // timeout, so this call blocks until then.
            AutoResetEvent waitHandle = new AutoResetEvent(false);

            // Stays an empty dictionary unless a run completes; the failure path in the creation
            // loop can still add a snapshot to it.
            Dictionary<string, object> apiResponse = new Dictionary<string, object>();

            try
            {
                // Fills PowerJSApiManager.dataTable so that row 0's Target column can serve as the
                // URL the new process opens. If that table is empty, Rows[0] throws and the outer
                // catch returns an empty result.
                PowerJSApiManager.AddApiParameters();

                string vizualisationUrl = PowerJSApiManager.dataTable.Rows[0][1].ToString();

                // A miss leaves browserProcess null, which starts the creation loop; a hit goes to
                // the else branch that reuses the pooled process.
                if (!PowerBIServiceContext.Instance.pools.TryGetValue(poolId, out browserProcess))
                {

                    if (!PowerBIServiceContext.Instance.pools.TryGetValue(poolId, out browserProcess))
                    {
                        // The loop repeats only while browserProcess is null, that is, when the
                        // constructor itself threw. An exception after construction still goes
                        // through the catch, but the loop then ends because browserProcess is set.
                        // Messages other than the stale and exhaustion texts end the loop early
                        // with an Error result.
                        while (browserProcess == null)
                        {
                            try
                            {
                                   
                                
                            // The process receives this call's waitHandle, the same handle that
                            // WaitOne waits on below.
                            browserProcess = new BrowserProcess(vizualisationUrl, poolId, waitHandle, true);

                                try
                                {
                                    using (StringWriter sw = new StringWriter())
                                    {
                                        DataSet ds = new DataSet();
                                        // The table stays attached to this DataSet after the using
                                        // block ends. On a retry pass, Tables.Add therefore throws
                                        // ArgumentException for the same scriptsTable; the catch
                                        // logs it and the run goes ahead without a saved copy.
                                        ds.Tables.Add(scriptsTable);
                                        ds.WriteXml(sw);
                                        // Writes the table's XML as a file under TEMP. Any failure
                                        // in serialising or saving is only logged, so the run
                                        // still proceeds.
                                        Save_RunScript(sw.ToString());
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger4Net.WriteException(ex);
                                    //do nothing
                                }

                                // Starts the run; the response is read from ResponseData only
                                // after the wait handle is signalled.
                                browserProcess.Execute_Script(scriptsTable, ConnectionType);
                                
                                waitHandle.WaitOne();

                                // The cast requires ResponseData to be a
                                // Dictionary<string,object>; any other type throws
                                // InvalidCastException into the catch below.
                                apiResponse = (Dictionary<string, object>)browserProcess.ResponseData;
                                // capturedData becomes true when the response holds an Error key.
                                // It also becomes true when the response holds the Name_Details
                                // entry but that entry lacks a readable load end time.
                                bool capturedData = false;
                                if (apiResponse.ContainsKey("Error"))
                                {
                                    // no matter issue captured only if error
                                    capturedData = true;
                                }
                                else if (apiResponse.ContainsKey(string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")))
                                {
                                    // Name is URL-decoded before the keys are built, so Name
                                    // "Q1%20Sales" looks for "Q1 Sales_Details" and, inside it,
                                    // "Q1 Sales_Load_EndTime".
                                    dynamic details = apiResponse[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")];
                                    //check if it has load end time
                                    try
                                    {
                                        // Assigning the dynamic value to
                                        // IDictionary<string,object> throws when the details
                                        // object is not such a dictionary, and the catch treats
                                        // that like a missing end time.
                                        IDictionary<string, object> resultObjects = details;
                                        // The converted time is not kept; the call only proves
                                        // that the value parses as a long and fits in DateTime. A
                                        // missing key, text such as "n/a", or a value outside the
                                        // DateTime range throws and sets capturedData.
                                        FromUnixTime(long.Parse(resultObjects[HttpUtility.UrlDecode(Name) + "_Load_EndTime"].ToString()));
                                    }
                                    catch
                                    {
                                        //this object doesnot have result. so save the snapshot
                                        capturedData = true;
                                    }
                                }

                                //take snapshot
                                if (ispowerbistressrun || capturedData)
                                {
                                    // Setting text that bool.TryParse cannot read, such as "yes",
                                    // leaves value false, so no snapshot is taken.
                                    bool value = false;
                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshot"].ToString(), out value);

                                    if (value)
                                    {
                                        // Times GetSnapshot with the system clock; IgnoreTime
                                        // holds the seconds it took, so a 1250 ms capture gives
                                        // 1.25. Dictionary.Add throws if either key is already
                                        // present, which sends the call to the catch below.
                                        DateTime takeScreenShotStart = DateTime.Now;
                                        apiResponse.Add("Snapshot", browserProcess.GetSnapshot());
                                        DateTime takeScreenShotEnd = DateTime.Now;
                                        apiResponse.Add("IgnoreTime", (takeScreenShotEnd - takeScreenShotStart).TotalSeconds);
                                    }
                                }
                                // Merges the response into result before ResponseData is cleared
                                // on the next line.
                                result.AddRange(apiResponse);
                                browserProcess.ResponseData.Clear();

                                // The ContainsKey check avoids the ArgumentException that
                                // Dictionary.Add throws on a duplicate key. If an entry under this
                                // id already exists, it keeps its place and this process is not
                                // pooled.
                                if (!PowerBIServiceContext.Instance.pools.ContainsKey(poolId))
                                {
                                    PowerBIServiceContext.Instance.pools.Add(poolId, browserProcess);
                                }
                }

                            catch (Exception ex)
                            {
                                //Add Filter when pool exceeds
                                if (ex.GetType() == typeof(InvalidOperationException) && ex.Message == "Pool exhausted")
                                {
                                    //continue loop and try again
                                }
                                else
                                {
                                    // Reached for every exception except an
                                    // InvalidOperationException whose message is "Pool exhausted".
                                    // That one skips logging and the message branches and falls
                                    // straight through to the sleep and retry.
                                    Logger4Net.WriteException(ex);
                                    bool value = false;

                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshot"].ToString(), out value);

                                    // The snapshot goes into apiResponse only; result is not
                                    // refreshed from apiResponse on this path.
                                    if (value && browserProcess != null)
                                    {
                                        DateTime takeScreenShotStart = DateTime.Now;
                                        // A failure inside the constructor leaves browserProcess
                                        // null, and no snapshot is taken then.
                                        apiResponse.Add("Snapshot", browserProcess.GetSnapshot());
                                        DateTime takeScreenShotEnd = DateTime.Now;
                                        apiResponse.Add("IgnoreTime", (takeScreenShotEnd - takeScreenShotStart).TotalSeconds);
                                    }
                                    // A stale-driver message, or a pool-exhausted message from an
                                    // exception type other than InvalidOperationException, clears
                                    // the pool in BrowserObjectPoolManager and falls through to
                                    // the sleep. The loop then retries only if browserProcess is
                                    // still null.
                                    if (ex.Message == "Driver went stale")
                                    {
                                        BrowserObjectPoolManager.Instance.ClearPool(poolId);
                                    }
                                    else
                                        if (ex.Message == "Pool exhausted")
                                    {
                                        BrowserObjectPoolManager.Instance.ClearPool(poolId);
                                    }
                                    else
                                    {
                                        // Any other message replaces result with a single entry,
                                        // such as {"Error": "Timeout"}, and break leaves the loop
                                        // without sleeping. The finally block still releases a
                                        // process that was created before the failure.
                                        result = new Dictionary<string, object>()
                                    { { "Error", ex.Message } };
                                        break;
                                    }

                                }
                                // Half-second pause before the next pass of the creation loop.
                                Thread.Sleep(500);
                            }
                        }
                    }
                }
                else
                {
                    // Re-reads the pooled entry. If it has been removed since the first lookup,
                    // browserProcess stays null, nothing runs and an empty result is returned.
                    PowerBIServiceContext.Instance.pools.TryGetValue(poolId, out browserProcess);

                    if (browserProcess != null)
                    {

                        //Save the Script Run
                        try
                        {
                            using (StringWriter sw = new StringWriter())
                            {
                                DataSet ds = new DataSet();
                                ds.Tables.Add(scriptsTable);
                                ds.WriteXml(sw);
                                Save_RunScript(sw.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger4Net.WriteException(ex);
                            //do nothing
                        }
                        // The pooled process still holds the handle of the call that created it.
                        // Pointing it at this call's waitHandle lets the WaitOne below be released
                        // by this run.
                        browserProcess._waitHandle = waitHandle;
                        browserProcess.Execute_Script(scriptsTable, ConnectionType);
                        waitHandle.WaitOne();

                        // This copies the response into result here, and the copy below sets each
                        // key again from the same dictionary, so keys added after this point are
                        // also returned.
                        result.AddRange((Dictionary<string, object>)browserProcess.ResponseData);
                        // From here apiResponse is the process's ResponseData, so snapshot keys
                        // added below land there and are then copied into result by the loop
                        // further down.
                        apiResponse = browserProcess.ResponseData;
                        //check for Error and LoadTime
                        bool capturedData = false;
                        if (apiResponse.ContainsKey("Error"))
                        {
                            // no matter issue captured only if error
                            capturedData = true;
                        }
                        else if (apiResponse.ContainsKey(string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")))
                        {
                            dynamic details = apiResponse[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")];
                            //check if it has load end time
                            try
                            {
                                IDictionary<string, object> resultObjects = details;
                                FromUnixTime(long.Parse(resultObjects[HttpUtility.UrlDecode(Name) + "_Load_EndTime"].ToString()));
                            }
                            catch
                            {
                                //this object doesnot have result. so save the snapshot
                                capturedData = true;
                            }
                        }
                        //take snapshot
                        if (ispowerbistressrun || capturedData)
                        {
                            bool value = false;

                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshot"].ToString(), out value);

                            if (value)
                            {
                                DateTime takeScreenShotStart = DateTime.Now;
                                apiResponse.Add("Snapshot", browserProcess.GetSnapshot());
                                DateTime takeScreenShotEnd = DateTime.Now;
                                apiResponse.Add("IgnoreTime", (takeScreenShotEnd - takeScreenShotStart).TotalSeconds);
                            }
                        }
                        try
                        {
                            // Indexer assignment adds or overwrites, so keys already merged above
                            // do not throw. An exception here is swallowed and result keeps what
                            // it already had.
                            foreach (KeyValuePair<string, object> entry in apiResponse)
                                result[entry.Key] = entry.Value;
                        }
                        catch { }
                        // Empties ResponseData so the next call that reuses this pooled process
                        // starts with no keys.
                        browserProcess.ResponseData.Clear();

                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the exception and sets the wait handle; result is returned as filled so
                // far, which may be empty.
                Logger4Net.WriteException(ex);
                waitHandle.Set();
                //do nothing
            }
            finally
            {

                // Runs after both branches and after failures, releasing the process whether it
                // was just created or taken from the pool. A constructor failure that ended the
                // loop leaves browserProcess null, so nothing is released.
                if (browserProcess != null)
                {
                   browserProcess.ReleasePoolingObject();
                }


            }
            // Returned as object, so callers cast it to Dictionary<string,object>. Keys are those
            // of the response, plus Snapshot and IgnoreTime when taken, or only Error after a
            // failure that broke the loop.
            return result;
        }



        /// <summary>
        /// This follows the same flow as ExecuteUsing_Cefsharp_HeadlessBrowser, with each
        /// process's run written as its own block. The process is not disposed here; it is added
        /// to pools or released in finally.
        /// </summary>
        public object ExecuteUsing_Cefsharp_HeadlessBrowser_Embed_Change_New(BIModel connModel, DataTable scriptsTable, string poolId, string ConnectionType = "Other", bool ispowerbistressrun = false, string Name = "")
        {
            // Filled by merging the process's ResponseData, or replaced by a one-entry Error
            // dictionary when a failure ends the creation loop.
            Dictionary<string, object> result = new Dictionary<string, object>();

            BrowserProcess browserProcess = null;
            // Same key normalisation as the other Execute methods and ClearPool, so all of them
            // address one entry for a given pool name.
            poolId = poolId.Replace(' ', '_').Trim();

            AutoResetEvent waitHandle = new AutoResetEvent(false);

            Dictionary<string, object> apiResponse = new Dictionary<string, object>();

            try
            {
                PowerJSApiManager.AddApiParameters();

                // Target of the first API row; it is only used when a new process has to be
                // created.
                string vizualisationUrl = PowerJSApiManager.dataTable.Rows[0][1].ToString();

                if (!PowerBIServiceContext.Instance.pools.TryGetValue(poolId, out browserProcess))
                {

                    if (!PowerBIServiceContext.Instance.pools.TryGetValue(poolId, out browserProcess))
                    {
                        // Retry loop driven by browserProcess being null. A constructor failure
                        // with the pool-exhausted InvalidOperationException leaves it null and
                        // leads to another attempt after 500 ms.
                        while (browserProcess == null)
                        {
                            try
                            {
                                // The new process is kept alive once its run is over, so it can
                                // be added to pools below.
                                browserProcess = new BrowserProcess(vizualisationUrl, poolId, waitHandle, true);
                                {
                                    try
                                    {
                                        using (StringWriter sw = new StringWriter())
                                        {
                                            DataSet ds = new DataSet();
                                            // scriptsTable joins this DataSet and keeps that
                                            // membership, so a second attempt's Tables.Add fails
                                            // and only the save is skipped.
                                            ds.Tables.Add(scriptsTable);
                                            ds.WriteXml(sw);
                                            Save_RunScript(sw.ToString());
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                        //do nothing
                                    }

                                    browserProcess.Execute_Script(scriptsTable, ConnectionType);
                                    // Blocks without a timeout until the process sets this call's
                                    // handle.
                                    waitHandle.WaitOne();

                                    // Response of the first run on the new process; it is cleared
                                    // after merging, so the process enters the pool with no keys.
                                    apiResponse = (Dictionary<string, object>)browserProcess.ResponseData;

                                    bool capturedData = false;
                                    if (apiResponse.ContainsKey("Error"))
                                    {
                                        // no matter issue captured only if error
                                        capturedData = true;
                                    }
                                    else if (apiResponse.ContainsKey(string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")))
                                    {
                                        // dynamic lets the details object be read whatever its
                                        // static type; the conversion on the next lines decides
                                        // whether it is usable.
                                        dynamic details = apiResponse[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")];
                                        //check if it has load end time
                                        try
                                        {
                                            IDictionary<string, object> resultObjects = details;
                                            // "12345" parses and leaves capturedData false; ""
                                            // fails the parse and marks the response for a
                                            // snapshot.
                                            FromUnixTime(long.Parse(resultObjects[HttpUtility.UrlDecode(Name) + "_Load_EndTime"].ToString()));
                                        }
                                        catch
                                        {
                                            //this object doesnot have result. so save the snapshot
                                            capturedData = true;
                                        }
                                    }

                                    //take snapshot
                                    if (ispowerbistressrun || capturedData)
                                    {
                                        bool value = false;

                                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshot"].ToString(), out value);

                                        if (value)
                                        {
                                            DateTime takeScreenShotStart = DateTime.Now;
                                            // A snapshot is taken for stress runs, or for any run
                                            // flagged by capturedData, but only when the setting
                                            // reads true.
                                            apiResponse.Add("Snapshot", browserProcess.GetSnapshot());
                                            DateTime takeScreenShotEnd = DateTime.Now;
                                            apiResponse.Add("IgnoreTime", (takeScreenShotEnd - takeScreenShotStart).TotalSeconds);
                                        }
                                    }
                                    result.AddRange(apiResponse);
                                    browserProcess.ResponseData.Clear();
                                } // Usage

                                // Reached only when every step above succeeded; the process can
                                // then be reused by later calls with the same poolId.
                                if (!PowerBIServiceContext.Instance.pools.ContainsKey(poolId))
                                {
                                    PowerBIServiceContext.Instance.pools.Add(poolId, browserProcess);
                                }


                            }
                            catch (Exception ex)
                            {
                                //Add Filter when pool exceeds
                                if (ex.GetType() == typeof(InvalidOperationException) && ex.Message == "Pool exhausted")
                                {
                                    //continue loop and try again
                                }
                                else
                                {
                                    // Logged for every failure except the pool-exhausted
                                    // InvalidOperationException, which retries without a log
                                    // entry.
                                    Logger4Net.WriteException(ex);
                                    bool value = false;

                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshot"].ToString(), out value);

                                    if (value && browserProcess != null)
                                    {
                                        DateTime takeScreenShotStart = DateTime.Now;
                                        apiResponse.Add("Snapshot", browserProcess.GetSnapshot());
                                        DateTime takeScreenShotEnd = DateTime.Now;
                                        apiResponse.Add("IgnoreTime", (takeScreenShotEnd - takeScreenShotStart).TotalSeconds);
                                    }
                                    if (ex.Message == "Driver went stale")
                                    {
                                        // This is ClearPool on BrowserObjectPoolManager, not the
                                        // ClearPool of this class, so
                                        // PowerBIServiceContext.Instance.pools is left as it is.
                                        BrowserObjectPoolManager.Instance.ClearPool(poolId);
                                    }
                                    else
                                        if (ex.Message == "Pool exhausted")
                                    {
                                        BrowserObjectPoolManager.Instance.ClearPool(poolId);
                                    }
                                    else
                                    {
                                        // Error result; on this path any Snapshot collected in
                                        // apiResponse is not part of what is returned.
                                        result = new Dictionary<string, object>()
                                    { { "Error", ex.Message } };
                                        break;
                                    }

                                }
                                // Pause only between attempts; a successful pass leaves the loop
                                // at the next condition check.
                                Thread.Sleep(500);
                            }
                        }
                    }
                }
                else
                {
                    // Lookup for the pooled branch; a null result means nothing runs and result
                    // stays empty.
                    PowerBIServiceContext.Instance.pools.TryGetValue(poolId, out browserProcess);

                    if (browserProcess != null)
                    {
                        // The pooled process stays alive when this block ends, and the
                        // finally block below calls ReleasePoolingObject on it.
                        {

                            //Save the Script Run
                            try
                            {
                                using (StringWriter sw = new StringWriter())
                                {
                                    DataSet ds = new DataSet();
                                    ds.Tables.Add(scriptsTable);
                                    ds.WriteXml(sw);
                                    Save_RunScript(sw.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                                //do nothing
                            }
                            // Rebinds the pooled process to this call's handle before the run, so
                            // the WaitOne below is released by it.
                            browserProcess._waitHandle = waitHandle;
                            browserProcess.Execute_Script(scriptsTable, ConnectionType);
                            waitHandle.WaitOne();

                            // First merge of the response; the loop further down writes the same
                            // keys again, plus any snapshot keys.
                            result.AddRange((Dictionary<string, object>)browserProcess.ResponseData);

                            apiResponse = browserProcess.ResponseData;

                            //check for Error and LoadTime
                            bool capturedData = false;
                            if (apiResponse.ContainsKey("Error"))
                            {
                                // no matter issue captured only if error
                                capturedData = true;
                            }
                            else if (apiResponse.ContainsKey(string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")))
                            {
                                dynamic details = apiResponse[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")];
                                //check if it has load end time
                                try
                                {
                                    IDictionary<string, object> resultObjects = details;
                                    // Same end-time check as in the creation branch, applied to
                                    // the pooled process's response.
                                    FromUnixTime(long.Parse(resultObjects[HttpUtility.UrlDecode(Name) + "_Load_EndTime"].ToString()));
                                }
                                catch
                                {
                                    //this object doesnot have result. so save the snapshot
                                    capturedData = true;
                                }
                            }
                            //take snapshot
                            if (ispowerbistressrun || capturedData)
                            {
                                bool value = false;

                                // A setting that is false or cannot be parsed adds no Snapshot or
                                // IgnoreTime keys.
                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshot"].ToString(), out value);

                                if (value)
                                {
                                    DateTime takeScreenShotStart = DateTime.Now;
                                    apiResponse.Add("Snapshot", browserProcess.GetSnapshot());
                                    DateTime takeScreenShotEnd = DateTime.Now;
                                    apiResponse.Add("IgnoreTime", (takeScreenShotEnd - takeScreenShotStart).TotalSeconds);
                                }
                            }
                            try
                            {
                                // Snapshot and IgnoreTime, when added, reach result only through
                                // this loop.
                                foreach (KeyValuePair<string, object> entry in apiResponse)
                                    result[entry.Key] = entry.Value;
                            }
                            catch { }
                            // Leaves the pooled process with an empty ResponseData for its next
                            // caller.
                            browserProcess.ResponseData.Clear();
                        } // Usage
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures outside the creation loop's own catch, such as an empty API table or a
                // failing pooled run, end here; the caller gets whatever result held.
                Logger4Net.WriteException(ex);
                waitHandle.Set();
                //do nothing
            }
            finally
            {
                if (browserProcess != null)
                {
                    // ReleasePoolingObject is called on the process whichever branch ran.
                    browserProcess.ReleasePoolingObject();
                }
            }

            return result;
        }




        /// <summary>
        /// Same flow as ExecuteUsing_Cefsharp_HeadlessBrowser. It reuses the process pooled under
        /// poolId or creates one, saves and runs scriptsTable, and waits for the signal. It flags
        /// errors or missing load end times for a snapshot, merges the response into the result and
        /// releases the process in finally.
        /// </summary>
        public object ExecuteUsing_Cefsharp_HeadlessBrowser_New(BIModel connModel, DataTable scriptsTable, string poolId, string ConnectionType = "Other", bool ispowerbistressrun = false, string Name = "")
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            BrowserProcess browserProcess = null;
            // Spaces become underscores, then Trim runs, so "Pool 1" is stored as "Pool_1".
            poolId = poolId.Replace(' ', '_').Trim();

            AutoResetEvent waitHandle = new AutoResetEvent(false);

            Dictionary<string, object> apiResponse = new Dictionary<string, object>();

            try
            {
                PowerJSApiManager.AddApiParameters();

                string vizualisationUrl = PowerJSApiManager.dataTable.Rows[0][1].ToString();

                // The lookup in the shared pools dictionary decides between the create branch and
                // the reuse branch.
                if (!PowerBIServiceContext.Instance.pools.TryGetValue(poolId, out browserProcess))
                {

                    if (!PowerBIServiceContext.Instance.pools.TryGetValue(poolId, out browserProcess))
                    {
                        while (browserProcess == null)
                        {
                            try
                            {
                                // Only a constructor failure leaves browserProcess null and
                                // restarts the loop; a pool-exhausted InvalidOperationException
                                // restarts it without a log entry.
                                browserProcess = new BrowserProcess(vizualisationUrl, poolId, waitHandle, true);
                                {
                                    try
                                    {
                                        using (StringWriter sw = new StringWriter())
                                        {
                                            DataSet ds = new DataSet();
                                            ds.Tables.Add(scriptsTable);
                                            ds.WriteXml(sw);
                                            // The run is saved before it executes, so a file
                                            // exists even if the run later fails.
                                            Save_RunScript(sw.ToString());
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger4Net.WriteException(ex);
                                        //do nothing
                                    }

                                    // ConnectionType is passed through unchanged; its default is
                                    // "Other".
                                    browserProcess.Execute_Script(scriptsTable, ConnectionType);
                                    waitHandle.WaitOne();

                                    apiResponse = (Dictionary<string, object>)browserProcess.ResponseData;

                                    bool capturedData = false;
                                    // An Error key alone is enough to flag the response.
                                    if (apiResponse.ContainsKey("Error"))
                                    {
                                        // no matter issue captured only if error
                                        capturedData = true;
                                    }
                                    else if (apiResponse.ContainsKey(string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")))
                                    {
                                        dynamic details = apiResponse[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")];
                                        //check if it has load end time
                                        try
                                        {
                                            IDictionary<string, object> resultObjects = details;
                                            // A details entry whose end time parses leaves
                                            // capturedData false, so a normal run with
                                            // ispowerbistressrun false takes no snapshot.
                                            FromUnixTime(long.Parse(resultObjects[HttpUtility.UrlDecode(Name) + "_Load_EndTime"].ToString()));
                                        }
                                        catch
                                        {
                                            //this object doesnot have result. so save the snapshot
                                            capturedData = true;
                                        }
                                    }

                                    //take snapshot
                                    if (ispowerbistressrun || capturedData)
                                    {
                                        bool value = false;

                                        bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshot"].ToString(), out value);

                                        if (value)
                                        {
                                            DateTime takeScreenShotStart = DateTime.Now;
                                            apiResponse.Add("Snapshot", browserProcess.GetSnapshot());
                                            DateTime takeScreenShotEnd = DateTime.Now;
                                            apiResponse.Add("IgnoreTime", (takeScreenShotEnd - takeScreenShotStart).TotalSeconds);
                                        }
                                    }
                                    // The merge happens before ResponseData is cleared on the next
                                    // line.
                                    result.AddRange(apiResponse);
                                    browserProcess.ResponseData.Clear();
                                } // Usage

                                // The process is pooled only after the run, so other calls can
                                // find it only once its first run has completed.
                                if (!PowerBIServiceContext.Instance.pools.ContainsKey(poolId))
                                {
                                    PowerBIServiceContext.Instance.pools.Add(poolId, browserProcess);
                                }


                            }
                            catch (Exception ex)
                            {
                                //Add Filter when pool exceeds
                                if (ex.GetType() == typeof(InvalidOperationException) && ex.Message == "Pool exhausted")
                                {
                                    //continue loop and try again
                                }
                                else
                                {
                                    // Failures other than the pool-exhausted
                                    // InvalidOperationException are logged first.
                                    Logger4Net.WriteException(ex);
                                    bool value = false;

                                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshot"].ToString(), out value);

                                    // A snapshot on failure needs a constructed process; a
                                    // constructor failure leaves browserProcess null and skips it.
                                    if (value && browserProcess != null)
                                    {
                                        DateTime takeScreenShotStart = DateTime.Now;
                                        apiResponse.Add("Snapshot", browserProcess.GetSnapshot());
                                        DateTime takeScreenShotEnd = DateTime.Now;
                                        apiResponse.Add("IgnoreTime", (takeScreenShotEnd - takeScreenShotStart).TotalSeconds);
                                    }
                                    // Both clearing messages end in the sleep below. The string
                                    // comparison is exact, so a message with extra text falls into
                                    // the Error branch.
                                    if (ex.Message == "Driver went stale")
                                    {
                                        BrowserObjectPoolManager.Instance.ClearPool(poolId);
                                    }
                                    else
                                        if (ex.Message == "Pool exhausted")
                                    {
                                        BrowserObjectPoolManager.Instance.ClearPool(poolId);
                                    }
                                    else
                                    {
                                        // The Error result replaces anything merged before, and
                                        // break skips the sleep.
                                        result = new Dictionary<string, object>()
                                    { { "Error", ex.Message } };
                                        break;
                                    }

                                }
                                // Fixed 500 ms pause with no attempt limit, so repeated
                                // pool-exhausted failures keep the loop running.
                                Thread.Sleep(500);
                            }
                        }
                    }
                }
                else
                {
                    PowerBIServiceContext.Instance.pools.TryGetValue(poolId, out browserProcess);

                    if (browserProcess != null)
                    {
                        {

                            //Save the Script Run
                            try
                            {
                                using (StringWriter sw = new StringWriter())
                                {
                                    DataSet ds = new DataSet();
                                    ds.Tables.Add(scriptsTable);
                                    ds.WriteXml(sw);
                                    Save_RunScript(sw.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                                //do nothing
                            }
                            // The handle swap must come before Execute_Script, since the process
                            // signals the handle it holds when the run ends.
                            browserProcess._waitHandle = waitHandle;
                            browserProcess.Execute_Script(scriptsTable, ConnectionType);
                            waitHandle.WaitOne();

                            result.AddRange((Dictionary<string, object>)browserProcess.ResponseData);

                            apiResponse = browserProcess.ResponseData;

                            //check for Error and LoadTime
                            bool capturedData = false;
                            if (apiResponse.ContainsKey("Error"))
                            {
                                // no matter issue captured only if error
                                capturedData = true;
                            }
                            else if (apiResponse.ContainsKey(string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")))
                            {
                                dynamic details = apiResponse[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")];
                                //check if it has load end time
                                try
                                {
                                    IDictionary<string, object> resultObjects = details;
                                    // Parse check only, as in the other Execute methods.
                                    FromUnixTime(long.Parse(resultObjects[HttpUtility.UrlDecode(Name) + "_Load_EndTime"].ToString()));
                                }
                                catch
                                {
                                    //this object doesnot have result. so save the snapshot
                                    capturedData = true;
                                }
                            }
                            //take snapshot
                            if (ispowerbistressrun || capturedData)
                            {
                                bool value = false;

                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshot"].ToString(), out value);

                                if (value)
                                {
                                    DateTime takeScreenShotStart = DateTime.Now;
                                    apiResponse.Add("Snapshot", browserProcess.GetSnapshot());
                                    DateTime takeScreenShotEnd = DateTime.Now;
                                    apiResponse.Add("IgnoreTime", (takeScreenShotEnd - takeScreenShotStart).TotalSeconds);
                                }
                            }
                            try
                            {
                                // Overwrites by key; a swallowed exception leaves result as merged
                                // above.
                                foreach (KeyValuePair<string, object> entry in apiResponse)
                                    result[entry.Key] = entry.Value;
                            }
                            catch { }
                            // Cleared for the next reuse of this pooled process.
                            browserProcess.ResponseData.Clear();
                        } // Usage
                    }
                }
            }
            catch (Exception ex)
            {
                // Catch-all for the method; errors are logged and not rethrown.
                Logger4Net.WriteException(ex);
                waitHandle.Set();
                //do nothing
            }
            finally
            {
                if (browserProcess != null)
                {
                    // Released in finally, so a failing run still calls ReleasePoolingObject.
                    browserProcess.ReleasePoolingObject();
                }
            }

            return result;
        }


        #endregion

        #region NEW EDGE



        /// <summary>
        /// Runs scriptsTable in a new EdgeBrowserProcess on each call, optionally hands its browser
        /// control to the caller through CallBackDelegate, and returns the process's ResponseData
        /// with a LoginDuration entry. Nothing is stored in PowerBIServiceContext pools; poolId is
        /// only passed to the process and, on failure, to BrowserObjectPoolManager.ClearPool.
        /// </summary>
        public object ExecuteUsing_EdgeBrowser(BIModel connModel, DataTable scriptsTable, string sheetParameters, string poolId, bool isCapture, EdgeBrowserControl browserControl = null, DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            AutoResetEvent waitHandle = new AutoResetEvent(false);


            try
            {
                PowerJSApiManager.AddApiParameters();
                // URL from the first API row, as in the headless methods; an empty table throws
                // into the outer catch and returns an empty result.
                string vizualisationUrl = PowerJSApiManager.dataTable.Rows[0][1].ToString();

                EdgeBrowserProcess _edgeBrowser = null;
                // Loops while _edgeBrowser is null, which happens only when the constructor threw.
                // Unlike the headless methods, there is no pause between attempts.
                while (_edgeBrowser == null)
                {
                    try
                    {
                        // Started before construction and stopped once the browser is usable, so
                        // LoginDuration covers creation and readiness but not the script run.
                        Stopwatch sw = new Stopwatch();
                        sw.Start();
                        // The using block disposes the process at its end; Dispose is also called
                        // explicitly inside the block.
                        using (_edgeBrowser = new EdgeBrowserProcess(vizualisationUrl, string.Empty, null, poolId, waitHandle, true, isCapture, false, browserControl, CallBackDelegate))
                        {
                            try
                            {
                                using (StringWriter sw1 = new StringWriter())
                                {
                                    // Tables.Add makes scriptsTable part of this DataSet; a table
                                    // already in a DataSet throws here, and only the save is
                                    // skipped.
                                    DataSet ds = new DataSet();
                                    ds.Tables.Add(scriptsTable);
                                    ds.WriteXml(sw1);
                                    Save_RunScript(sw1.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                                //do nothing
                            }
                            // When a callback is given, the browser control is handed over on the
                            // application dispatcher as a FRAMEWORK_RESOURCE_CALLBACK named
                            // "Browser".
                            if (CallBackDelegate != null)
                            {
                                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl BrowserControl = _edgeBrowser.GetBrowserResource();

                                    CallBackDelegate(new CustomDelegateArgs()
                                    {
                                        Type = CustomEventArgType.FRAMEWORK_RESOURCE_CALLBACK,
                                        Name = "Browser",
                                        Data = BrowserControl
                                    });
                                });
                            }


                            // Spins without sleeping until CanUseBrowser is true, writing a
                            // warning on every pass; this wait runs whether or not a callback was
                            // given.
                            while (!(_edgeBrowser.CanUseBrowser))
                            {
                                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Warn, "waiting for edge to initialize.");
                            }

                            sw.Stop();

                            _edgeBrowser.Execute_Script(scriptsTable);

                            waitHandle.WaitOne();
                            // LoginDuration holds the Stopwatch's TimeSpan, such as 3.5 seconds
                            // for a three-and-a-half-second start-up. Add throws if the response
                            // already has that key.
                            if (sw != null)
                                _edgeBrowser.ResponseData.Add("LoginDuration", sw.Elapsed);

                            // The cast makes no copy; result is the dictionary object that
                            // ResponseData returned.
                            result = (Dictionary<string, object>)_edgeBrowser.ResponseData;

                            _edgeBrowser.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        //Add Filter when pool exceeds
                        if (ex.GetType() == typeof(InvalidOperationException) && ex.Message == "Pool exhausted")
                        {
                            //continue loop and try again
                        }
                        else
                        {
                            // Logged for every failure except the pool-exhausted
                            // InvalidOperationException; this host attempts no snapshot.
                            Logger4Net.WriteException(ex);

                            if (ex.Message == "Driver went stale")
                            {
                                // A stale or exhausted message clears the pool and the loop
                                // continues, retrying only if construction failed.
                                BrowserObjectPoolManager.Instance.ClearPool(poolId);
                            }
                            else
                              if (ex.Message == "Pool exhausted")
                            {
                                BrowserObjectPoolManager.Instance.ClearPool(poolId);
                            }
                            else
                            {
                                // Any other message ends the loop with a single Error entry.
                                result = new Dictionary<string, object>()
                                    { { "Error", ex.Message } };
                                break;
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                waitHandle.Set();
            }
            return result;
        }
        #endregion




        #region NEW CEF BROWSER
        /// <summary>
        /// Runs scriptsTable in a new CefSharp BrowserProcess opened on the caller's
        /// vizualisationUrl under browserId, and returns its ResponseData. With a CallBackDelegate,
        /// the browser view is sent to the caller first, and the method waits for the browser to be
        /// usable and for a V8 context before running. Without a callback it runs at once. Failures
        /// follow the same message rules as the other hosts, with a 500 ms pause between attempts.
        /// </summary>
        public object ExecuteUsing_Cefsharp_WPFBrowser(BIModel connModel, string browserId, DataTable scriptsTable, string vizualisationUrl, DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            AutoResetEvent waitHandle = new AutoResetEvent(false);

            try
            {

                Selvivik.Controls.Browser.BrowserProcess _wpfBrowser = null;

                while (_wpfBrowser == null)
                {
                    try
                    {
                        // The process gets this call's waitHandle, so the WaitOne below is
                        // released by it.
                        using (_wpfBrowser = new Selvivik.Controls.Browser.BrowserProcess(vizualisationUrl, string.Empty, null, browserId, false, waitHandle, true, null))
                        {

                            if (CallBackDelegate != null)
                            {
                                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    CefBrowserView BrowserControl = _wpfBrowser.GetPoolingResource();

                                    CallBackDelegate(new CustomDelegateArgs()
                                    {
                                        Type = CustomEventArgType.FRAMEWORK_RESOURCE_CALLBACK,
                                        Name = "Browser",
                                        Data = BrowserControl
                                    });
                                });

                                // Both readiness loops spin with no delay, writing a debug line on
                                // every pass, and they run only in the callback case.
                                while (!(_wpfBrowser.CanUseBrowser))
                                {
                                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "waiting for cef to initialize.");
                                }



                                while (!(_wpfBrowser.IsV8ContextAvailable()))
                                {
                                    Logger4Net.Write(LogLevel.Debug, " waiting for V8Context.");
                                }
                            }

                            try
                            {
                                using (StringWriter sw1 = new StringWriter())
                                {
                                    DataSet ds = new DataSet();
                                    ds.Tables.Add(scriptsTable);
                                    ds.WriteXml(sw1);
                                    Save_RunScript(sw1.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                                //do nothing
                            }
                            // useV8Check is turned off just before the run, after the callback
                            // path, if taken, has already waited on IsV8ContextAvailable.
                            _wpfBrowser.useV8Check = false;
                            _wpfBrowser.Execute_Script(scriptsTable);

                            waitHandle.WaitOne();
                            // result is the process's ResponseData object as returned; the cast
                            // makes no copy.
                            result = (Dictionary<string, object>)_wpfBrowser.ResponseData;

                            _wpfBrowser.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        //Add Filter when pool exceeds
                        if (ex.GetType() == typeof(InvalidOperationException) && ex.Message == "Pool exhausted")
                        {
                            //continue loop and try again
                        }
                        else
                        {
                            Logger4Net.WriteException(ex);

                            if (ex.Message == "Driver went stale")
                            {
                                // Clears browserId in the HeadlessBrowser pooling manager, which
                                // is named here by its full namespace.
                                Selvivik.Controls.HeadlessBrowser.Pooling.BrowserObjectPoolManager.Instance.ClearPool(browserId);
                            }
                            else
                                if (ex.Message == "Pool exhausted")
                            {
                                Selvivik.Controls.HeadlessBrowser.Pooling.BrowserObjectPoolManager.Instance.ClearPool(browserId);
                            }
                            else
                            {
                                // Error result and loop exit, skipping the 500 ms sleep.
                                result = new Dictionary<string, object>()
                                    { { "Error", ex.Message } };
                                break;
                            }

                        }
                        // Pause before retrying; reached after the pool-exhausted
                        // InvalidOperationException and after the two clearing messages.
                        Thread.Sleep(500);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                waitHandle.Set();
            }
            return result;
        }

        /// <summary>
        /// Returns a new CefBrowserView only when the Browser.Misc pool manager has no active pool
        /// for Id; otherwise it returns null without creating anything. The view comes from a
        /// BrowserProcess made on the application dispatcher, which is disposed before the view is
        /// handed back.
        /// </summary>
        public CefBrowserView GetBrowserInstanceFromPool(string Id, BIModel _model, string EmbedUrl)
        {
            CefBrowserView _browserControl = null;
            Selvivik.Controls.Browser.BrowserProcess _process = null;
            bool hasPool = Selvivik.Controls.Browser.Misc.BrowserObjectPoolManager.Instance.HasActivePool(Id);
            if (!hasPool)
            {
                AutoResetEvent waitHandle = new AutoResetEvent(false);
                // Process creation and GetPoolingResource run through ApplicationDispatcher;
                // _browserControl and _process are captured variables that are read after Dispatch
                // returns.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    PowerJSApiManager.AddApiParameters();
                    DataTable Commands = SeleniumCommandsSchemaStructure;
                    // The page URL is the API manager's base URL plus "?uri=" plus EmbedUrl
                    // without encoding, so base B and EmbedUrl E give "B?uri=E".
                    string vizualisationUrl = PowerJSApiManager.urlBuilder.ToString() + "?uri=" + EmbedUrl;
                    _process = new Selvivik.Controls.Browser.BrowserProcess(vizualisationUrl, string.Empty, null, Id, false, waitHandle, true, null);
                    _browserControl = _process.GetPoolingResource();

                });
                if (_browserControl != null)
                {
                    // Waits at most two seconds for initialisation; SpinUntil returns false on
                    // timeout, and the view is returned either way.
                    if (!_browserControl.IsResourceInitialized)
                    {
                        Logger4Net.Write(LogLevel.Warn, "Browser not initialized");
                        SpinWait.SpinUntil(() => _browserControl.IsResourceInitialized, TimeSpan.FromSeconds(2));
                    }
                }
                if (_process != null)
                {
                    // The process is disposed once the view has been taken, so only the view stays
                    // with the caller.
                    _process.Dispose();
                }




            }
            return _browserControl;
        }
        /// <summary>
        /// Converts milliseconds since the Unix epoch, read as UTC, into local time; 90000 adds one
        /// minute thirty seconds to the epoch before ToLocalTime. Values beyond the DateTime range
        /// make AddMilliseconds throw ArgumentOutOfRangeException, which the Execute methods catch
        /// as a missing end time.
        /// </summary>
        public DateTime FromUnixTime(long unixTimeMillis)
        {
            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            date = date.AddMilliseconds(unixTimeMillis);
            return date.ToLocalTime();
        }

        /// <summary>
        /// Like ExecuteUsing_Cefsharp_WPFBrowser, but the URL comes from the first API row, and
        /// poolId names both the process and the pool cleared on failure. With a callback it waits
        /// only for CanUseBrowser, and every run waits a fixed 500 ms before saving and executing
        /// the table.
        /// </summary>
        public object ExecuteUsing_Cefsharp_WPFBrowser_Embedded(BIModel connModel, DataTable scriptsTable, string poolId, bool isCapture, DelegateFactory.PostMessageDelegate CallBackDelegate = null)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            AutoResetEvent waitHandle = new AutoResetEvent(false);

            try
            {
                PowerJSApiManager.AddApiParameters();
                string vizualisationUrl = PowerJSApiManager.dataTable.Rows[0][1].ToString();
                Selvivik.Controls.Browser.BrowserProcess _wpfBrowser = null;

                while (_wpfBrowser == null)
                {
                    try
                    {
                        using (_wpfBrowser = new Selvivik.Controls.Browser.BrowserProcess(vizualisationUrl, string.Empty, null, poolId, false, waitHandle, true, null))
                        {

                            if (CallBackDelegate != null)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    // The debug line shows the URL being loaded; the view is then
                                    // passed to the callback on the dispatcher.
                                    Logger4Net.Write(LogLevel.Debug, ":::cef::::: CallBack Invoke " + vizualisationUrl);
                                    Selvivik.Controls.Browser.Views.CefBrowserView BrowserControl = _wpfBrowser.GetPoolingResource();
                                  
                                    CallBackDelegate(new CustomDelegateArgs()
                                    {
                                        Type = CustomEventArgType.FRAMEWORK_RESOURCE_CALLBACK,
                                        Name = "Browser",
                                        Data = BrowserControl
                                    });
                                });

                                // Spins with no delay until the browser is usable; skipped
                                // entirely when there is no callback.
                                while (!(_wpfBrowser.CanUseBrowser))
                                {
                                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, "waiting for cef to initialize.");
                                }
                            }

                            try
                            {
                                // added wait for run for 500 ms because embedded browser need time invoke completely to register event observers
                                System.Threading.Thread.Sleep(500);
                                using (StringWriter sw1 = new StringWriter())
                                {
                                    DataSet ds = new DataSet();
                                    ds.Tables.Add(scriptsTable);
                                    ds.WriteXml(sw1);
                                    Save_RunScript(sw1.ToString());
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                                //do nothing
                            }
                            // Starts the run; waitHandle, given at construction, is the handle the
                            // next line waits on.
                            _wpfBrowser.Execute_Script(scriptsTable);

                            waitHandle.WaitOne();
                            result = (Dictionary<string, object>)_wpfBrowser.ResponseData;

                            _wpfBrowser.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        //Add Filter when pool exceeds
                        if (ex.GetType() == typeof(InvalidOperationException) && ex.Message == "Pool exhausted")
                        {
                            //continue loop and try again
                        }
                        else
                        {
                            Logger4Net.WriteException(ex);

                            if (ex.Message == "Driver went stale")
                            {
                                // Uses the Browser.Misc pool manager, the same one
                                // GetBrowserInstanceFromPool queries.
                                Selvivik.Controls.Browser.Misc.BrowserObjectPoolManager.Instance.ClearPool(poolId);
                            }
                            else
                                if (ex.Message == "Pool exhausted")
                            {
                                Selvivik.Controls.Browser.Misc.BrowserObjectPoolManager.Instance.ClearPool(poolId);
                            }
                            else
                            {
                                // Error result; break leaves the loop. No pause separates retries
                                // in this method.
                                result = new Dictionary<string, object>()
                                    { { "Error", ex.Message } };
                                break;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                waitHandle.Set();
            }
            return result;
        }



        #endregion NEW CEF BROWSER

        #region NEW Webdriver.Chromium

        /// <summary>
        /// Runs executionSteps in an AutomationManager created for Chrome and returns a
        /// Dictionary&lt;string,object&gt; as object, or null when an exception escapes the loop's
        /// own handling. Unlike the CEF hosts, this method passes the steps to the manager as the
        /// XML text of a DataSet. The Name rules for snapshots match the headless methods.
        /// </summary>
        public object ExecuteSeleniumSteps_Chromium(BIModel biModel, DataTable executionSteps, bool usePooling, string PoolId, bool ispowerbistressrun = false, string Name = "")
        {
            object Result = null;
            Dictionary<string, object> apiResponse = new Dictionary<string, object>();
            // Entry and exit are logged with the method's name, obtained through reflection.
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
            try
            {
                AutomationManager automationManager = null;


                // Loops while the manager is null, that is, while its constructor keeps failing
                // with a pool-exhausted InvalidOperationException or a stale-driver message.
                while (automationManager == null)
                {
                    try
                    {
                        AutoResetEvent waitHandle = new AutoResetEvent(false);
                        int waitTime = 0;
                        // SeleniumBrowserTimeOut text that int.TryParse cannot read, such as
                        // "30s", gives a waitTime of 0.
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out waitTime);
                        using (automationManager = new AutomationManager(PoolId, Selvivik.Common.Browser.Chrome, waitTime, usePooling, waitHandle, biModel.Mapping))
                        {

                            DataSet ds = new DataSet();

                            DataTable ChromiumCommand = new DataTable();
                            // Merge copies the caller's rows into a new table, and the DataSet
                            // takes that copy. executionSteps itself is never attached to a
                            // DataSet, so retries can reuse it.
                            ChromiumCommand.Merge(executionSteps, true);
                            ds.Tables.Add(ChromiumCommand);
                            using (StringWriter sw = new StringWriter())
                            {
                                ds.WriteXml(sw);
                                Save_RunScript(sw.ToString());
                                // Reset clears any earlier signal before the run starts, so the
                                // WaitOne below returns only for a signal given after this point.
                                waitHandle.Reset();
                                // The manager executes the same XML string that was just saved.
                                automationManager.Execute_Script(sw.ToString());
                            }

                            waitHandle.WaitOne();
                            // apiResponse is the manager's ResponseData; snapshot keys added below
                            // go into it, and Result points to it.
                            apiResponse = automationManager.ResponseData;
                            bool capturedData = false;
                            if (apiResponse.ContainsKey("Error"))
                            {
                                // no matter issue captured only if error
                                capturedData = true;
                            }
                            else if (apiResponse.ContainsKey(string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")))
                            {
                                dynamic details = apiResponse[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")];
                                //check if it has load end time
                                try
                                {

                                    IDictionary<string, object> resultObjects = details;
                                    FromUnixTime(long.Parse(resultObjects[HttpUtility.UrlDecode(Name) + "_Load_EndTime"].ToString()));
                                }
                                catch
                                {
                                    //this object doesnot have result. so save the snapshot
                                    capturedData = true;
                                }
                            }

                            //take snapshot
                            if (ispowerbistressrun || capturedData)
                            {
                                bool value = false;

                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshot"].ToString(), out value);

                                if (value)
                                {
                                    DateTime takeScreenShotStart = DateTime.Now;
                                    apiResponse.Add("Snapshot", automationManager.GetSnapshot());
                                    DateTime takeScreenShotEnd = DateTime.Now;
                                    apiResponse.Add("IgnoreTime", (takeScreenShotEnd - takeScreenShotStart).TotalSeconds);
                                }
                            }
                            // Result is set inside the using block; the manager is disposed when
                            // the block ends, and the loop exits because automationManager is set.
                            Result = apiResponse;

                        }
                    }
                    catch (Exception ex)
                    {
                        //Add Filter when pool exceeds
                        if (ex.GetType() == typeof(InvalidOperationException) && ex.Message == "Pool exhausted")
                        {
                            //continue loop and try again
                        }
                        else
                        {
                            // Logged for every failure except the pool-exhausted
                            // InvalidOperationException, which retries without a log entry.
                            Logger4Net.WriteException(ex);

                            bool value = false;

                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshot"].ToString(), out value);

                            // A snapshot taken on failure sets Result to apiResponse, but any
                            // message other than the stale-driver one then replaces Result with an
                            // Error entry.
                            if (value && automationManager != null)
                            {
                                DateTime takeScreenShotStart = DateTime.Now;
                                // If the AutomationManager constructor threw, automationManager is
                                // null and no snapshot is taken.
                                apiResponse.Add("Snapshot", automationManager.GetSnapshot());
                                DateTime takeScreenShotEnd = DateTime.Now;
                                apiResponse.Add("IgnoreTime", (takeScreenShotEnd - takeScreenShotStart).TotalSeconds);
                                Result = apiResponse;
                            }
                            if (ex.Message == "Driver went stale")
                            {
                                // Only the stale-driver message clears the
                                // SeleniumDriverPoolManager pool and retries. A pool-exhausted
                                // message from another exception type ends the loop with an Error,
                                // unlike in the CEF methods.
                                SeleniumDriverPoolManager.Instance.ClearPool(PoolId);
                            }
                            else
                            {
                                Result = new Dictionary<string, object>()
                                    { { "Error", ex.Message } };
                                break;
                            }

                        }
                        // Half-second pause before the next attempt.
                        Thread.Sleep(500);
                    }
                }
            }
            catch (Exception ex)
            {
                // Result stays null when the failure escapes the inner handling, for example one
                // thrown while the inner catch handles an earlier exception.
                Logger4Net.WriteException(ex);
                //do nothing
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0}", MethodBase.GetCurrentMethod().Name));
            return Result;
        }
        /// <summary>
        /// Same as ExecuteSeleniumSteps_Chromium, except that the browser comes from
        /// biModel.SelectedBrowser instead of being fixed to Chrome.
        /// </summary>
        public object ExecuteSeleniumSteps(BIModel biModel, DataTable executionSteps, bool usePooling, string PoolId, bool ispowerbistressrun = false, string Name = "")
        {
            object Result = null;
            Dictionary<string, object> apiResponse = new Dictionary<string, object>();
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Entry:{0} .", MethodBase.GetCurrentMethod().Name));
            try
            {
                AutomationManager automationManager = null;


                while (automationManager == null)
                {
                    try
                    {
                        AutoResetEvent waitHandle = new AutoResetEvent(false);
                        int waitTime = 0;
                        int.TryParse(ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserTimeOut"].ToString(), out waitTime);
                        // biModel.SelectedBrowser chooses the browser; biModel.Mapping is passed
                        // through just as in the Chromium variant.
                        using (automationManager = new AutomationManager(PoolId, biModel.SelectedBrowser, waitTime, usePooling, waitHandle, biModel.Mapping))
                        {

                            DataSet ds = new DataSet();

                            // Holds a Merge copy of executionSteps for the selected browser; the
                            // copy keeps the caller's table out of the DataSet.
                            DataTable ChromiumCommand = new DataTable();
                            ChromiumCommand.Merge(executionSteps, true);
                            ds.Tables.Add(ChromiumCommand);
                            using (StringWriter sw = new StringWriter())
                            {
                                ds.WriteXml(sw);
                                Save_RunScript(sw.ToString());
                                waitHandle.Reset();
                                automationManager.Execute_Script(sw.ToString());
                            }

                            waitHandle.WaitOne();
                            apiResponse = automationManager.ResponseData;
                            bool capturedData = false;
                            if (apiResponse.ContainsKey("Error"))
                            {
                                // no matter issue captured only if error
                                capturedData = true;
                            }
                            else if (apiResponse.ContainsKey(string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")))
                            {
                                dynamic details = apiResponse[string.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")];
                                //check if it has load end time
                                try
                                {

                                    IDictionary<string, object> resultObjects = details;
                                    // Load end time check as in the Chromium variant; a failed
                                    // parse flags the response for a snapshot.
                                    FromUnixTime(long.Parse(resultObjects[HttpUtility.UrlDecode(Name) + "_Load_EndTime"].ToString()));
                                }
                                catch
                                {
                                    //this object doesnot have result. so save the snapshot
                                    capturedData = true;
                                }
                            }

                            //take snapshot
                            if (ispowerbistressrun || capturedData)
                            {
                                bool value = false;

                                bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshot"].ToString(), out value);

                                if (value)
                                {
                                    DateTime takeScreenShotStart = DateTime.Now;
                                    apiResponse.Add("Snapshot", automationManager.GetSnapshot());
                                    DateTime takeScreenShotEnd = DateTime.Now;
                                    apiResponse.Add("IgnoreTime", (takeScreenShotEnd - takeScreenShotStart).TotalSeconds);
                                }
                            }
                            Result = apiResponse;

                        }
                    }
                    catch (Exception ex)
                    {
                        //Add Filter when pool exceeds
                        if (ex.GetType() == typeof(InvalidOperationException) && ex.Message == "Pool exhausted")
                        {
                            //continue loop and try again
                        }
                        else
                        {
                            Logger4Net.WriteException(ex);

                            bool value = false;

                            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["PBIStressTakeSnapshot"].ToString(), out value);

                            if (value && automationManager != null)
                            {
                                DateTime takeScreenShotStart = DateTime.Now;
                                apiResponse.Add("Snapshot", automationManager.GetSnapshot());
                                DateTime takeScreenShotEnd = DateTime.Now;
                                apiResponse.Add("IgnoreTime", (takeScreenShotEnd - takeScreenShotStart).TotalSeconds);
                                Result = apiResponse;
                            }
                            if (ex.Message == "Driver went stale")
                            {
                                // For a stale driver, clears this PoolId in
                                // SeleniumDriverPoolManager and retries after the pause, provided
                                // construction failed.
                                SeleniumDriverPoolManager.Instance.ClearPool(PoolId);
                            }
                            else
                            {
                                Result = new Dictionary<string, object>()
                                    { { "Error", ex.Message } };
                                break;
                            }

                        }
                        Thread.Sleep(500);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                //do nothing
            }
            Logger4Net.Write(LogLevel.Debug, string.Format("Method Exit:{0}", MethodBase.GetCurrentMethod().Name));
            // Null only when an exception escaped to the outer catch.
            return Result;
        }


        #endregion

        #region Report Level Methods

        /// <summary>
        /// Returns a filter-capture step list as DataRows rather than a table. With includeVizLoad,
        /// the list opens with a title check, InitializeViz and readiness steps. FiltersCaptured is
        /// then reset and sessionStorage cleared before Viz_GetFilters runs, so the later wait and
        /// read see only this capture. Results come back under the Values "Filters" and "ErrorLog".
        /// </summary>
        public List<DataRow> GetVizFilters_StepsTemplate(bool includeVizLoad,string PageName, string storyPointIndex)
        {
            DataTable Commands = SeleniumCommandsSchemaStructure;
            List<DataRow> dataRows = new List<DataRow>();
            if (includeVizLoad)
            {
                Commands.Rows.Add("assertTitle", "Selvivik | Tableau Embed", string.Empty);
                Commands.Rows.Add("runScript", "window.InitializeViz();", string.Empty);
                Commands.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
                Commands.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
                Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            }
            Commands.Rows.Add("runScript", "return window.FiltersCaptured = false;", string.Empty);
            Commands.Rows.Add("runScript", "window.sessionStorage.clear();", string.Empty);
            // storyPointIndex is passed as a quoted string after escaping, so "2" becomes '2'.
            Commands.Rows.Add("runScript", "window.Viz_GetFilters('" + JsText(PageName) + "','" + JsText(storyPointIndex) + "');", string.Empty);
            Commands.Rows.Add("runScriptAndWait", "return window.FiltersCaptured;", "true");
            Commands.Rows.Add("runScript", "return window.sessionStorage.Filters;", "Filters");
            Commands.Rows.Add("runScript", "return window.ErrorMessage;", "ErrorLog");

            // AsEnumerable().ToList() returns the table's own DataRow objects, which keep Commands
            // as their Table.
            dataRows = Commands.AsEnumerable().ToList();
            return dataRows;
        }
        /// <summary>
        /// Converts the value to text and escapes it for a single-quoted JavaScript literal.
        /// Convert.ToString turns null into an empty string, so a null argument yields ''. For
        /// example, a\b'c becomes a\\b\'c. No surrounding quotes are added, so callers supply them.
        /// </summary>
        private static string JsText(object value)
        {
            return HttpUtility.JavaScriptStringEncode(Convert.ToString(value));
        }
        /// <summary>
        /// Writes apiData, which must be well-formed XML, to a new file named by a GUID in the TEMP
        /// folder under the application directory, creating the folder on first use. The method
        /// contains no await, so the write completes before the caller continues. Malformed XML and
        /// I/O failures are logged and not returned. This method only adds files and never removes
        /// them.
        /// </summary>
        private static async void Save_RunScript(string apiData)
        {
            try
            {
                bool LogPBIRunxml = true;
              string SaveDTPath = Path.Combine(ConfigurationHelper.AppDirectory, "TEMP");
                    if (!Directory.Exists(SaveDTPath))
                        Directory.CreateDirectory(SaveDTPath);
              XmlDocument xml_data = new XmlDocument();
              // LoadXml throws XmlException on text that is not XML, and the catch logs it.
              xml_data.LoadXml(apiData);
                     string path = Path.Combine(SaveDTPath, Guid.NewGuid().ToString() + ".xml");
                  xml_data.Save(path);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Only ResultDataType.LISTVIEW adds the _report_GetPage_Data call; any other mode yields a
        /// table with just the responseData read. The key is "{PageName}_{DataMode}", such as
        /// "Summary_LISTVIEW", and DataMode's name also goes unescaped into the script.
        /// </summary>
        public System.Data.DataTable GetPage_Data(BIModel biModel, string PageName, ResultDataType DataMode)
        {
            List<DataRow> dataRows = new List<DataRow>();

            DataTable Commands = SeleniumCommandsSchemaStructure;
            if (DataMode.Equals(ResultDataType.LISTVIEW))
            {
                Commands.Rows.Add("runScript", "window._report_GetPage_Data('"
                    + JsText(PageName) + "','" + DataMode + "');", string.Empty);

            }

            Commands.Rows.Add("runScript", "return window.responseData;", string.Format("{0}_{1}", PageName, DataMode));

            return Commands;
        }
        /// <summary>
        /// Calls _report_VisualList with the escaped page name and FilterList, waits on dataLoaded,
        /// and returns responseData under "{PageName}_Details".
        /// </summary>
        public System.Data.DataTable GetPage_VisualList(BIModel biModel, string PageName, string FilterList)
        {
            List<DataRow> dataRows = new List<DataRow>();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            Commands.Rows.Add("runScript", "window._report_VisualList('"
                + JsText(PageName) + "','" + JsText(FilterList) + "');", "Loading Data...");
            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            Commands.Rows.Add("runScript", "return window.responseData;", string.Format("{0}_{1}", PageName, "Details"));

            return Commands;
        }
        /// <summary>
        /// Starts bookmark capture and waits on window.bookMarksCaptured instead of dataLoaded; the
        /// result key is "{ReportName}_Details".
        /// </summary>
        public DataTable GetReport_BookmarkState(string ReportName)
        {
            List<DataRow> dataRows = new List<DataRow>();

            DataTable Commands = SeleniumCommandsSchemaStructure;

            Commands.Rows.Add("runScript", "window._report_Capture_Bookmark();", "Loading Data...");
            Commands.Rows.Add("runScriptAndWait", "return window.bookMarksCaptured;", "true");
            Commands.Rows.Add("runScript", "return window.responseData;", string.Format("{0}_{1}", ReportName, "Details"));
            return Commands;
        }
        /// <summary>
        /// Builds the visual-data sequence: optional filter retrieval, optional filter application,
        /// the _report_GetVisualData call, a dataLoaded wait, and the read under
        /// "{PageName}_Visual_Data". Unlike the otherwise identical Get_Visual_Data_Parallel, it
        /// first sets window.dataLoaded to an empty string, so the wait reads a value set during
        /// this sequence.
        /// </summary>
        public System.Data.DataTable Get_Visual_Data1(BIModel biModel, string PageName, string VisualName,
            bool IslastVisual, PBIResultDataType ResultType, int RowLimit, string VisualFiltersList, bool visual_get_Filters)
        {
            List<DataRow> dataRows = new List<DataRow>();

            DataTable Commands = SeleniumCommandsSchemaStructure;
            Commands.Rows.Add("runScript", "window.dataLoaded='';", string.Empty);
            if (visual_get_Filters)
            {
                Commands.Rows.Add("runScript", "window._report_GetVisualFilters('" + JsText(PageName) + "','" + JsText(VisualName) + "');", string.Empty);
                Commands.Rows.Add("runScriptAndWait", "return window.filtersLoaded;", "true");
            }

            // VisualFiltersList must not be null, because Length is read directly; an empty string
            // skips the apply steps.
            if (VisualFiltersList.Length > 0)
            {
                Commands.Rows.Add("runScript", "window._report_Visual_ApplyFilters('"
                    + JsText(PageName) + "','" + JsText(VisualName) + "','" + JsText(VisualFiltersList) + "');", string.Empty);
                Commands.Rows.Add("runScriptAndWait", "return window.filtersApplied;", "true");
            }
            // PBI_WaitTime and PBI_RecursiveCount must hold integers. Convert.ToInt32 throws
            // FormatException on other text, so the builder fails instead of returning a table.
            string waitTimeStr = ConfigSharedData.Instance.ConfigSettings["PBI_WaitTime"].ToString();
            int Wait_For_Storyboard_Visual =  Convert.ToInt32(waitTimeStr);
            string RecursiveCount = ConfigSharedData.Instance.ConfigSettings["PBI_RecursiveCount"].ToString();
            int Visual_RecursiveCount = Convert.ToInt32(RecursiveCount);
            // Numeric arguments are written bare and text arguments quoted. Page P, visual V, last
            // visual true, LISTVIEW, RowLimit 100, wait 5 and count 3 give
            // window._report_GetVisualData('P','V','True','LISTVIEW',100,5,3);.
            Commands.Rows.Add("runScript", "window._report_GetVisualData('"
                + JsText(PageName) + "','" + JsText(VisualName) + "','" + IslastVisual + "','" + ResultType.ToString().ToUpper() + "'," + RowLimit + "," + Wait_For_Storyboard_Visual + "," + Visual_RecursiveCount + ");" , string.Empty);

            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            Commands.Rows.Add("runScript", "return window.responseData;", string.Format("{0}_{1}_{2}", PageName, "Visual", "Data"));

            return Commands;
        }


        /// <summary>
        /// Same as Get_Visual_Data1, without the initial dataLoaded reset.
        /// </summary>
        public System.Data.DataTable Get_Visual_Data_Parallel(BIModel biModel, string PageName, string VisualName,
      bool IslastVisual, PBIResultDataType ResultType, int RowLimit, string VisualFiltersList, bool visual_get_Filters)
        {
            List<DataRow> dataRows = new List<DataRow>();

            DataTable Commands = SeleniumCommandsSchemaStructure;

            if (visual_get_Filters)
            {
                Commands.Rows.Add("runScript", "window._report_GetVisualFilters('" + JsText(PageName) + "','" + JsText(VisualName) + "');", string.Empty);
                Commands.Rows.Add("runScriptAndWait", "return window.filtersLoaded;", "true");
            }

            if (VisualFiltersList.Length > 0)
            {
                Commands.Rows.Add("runScript", "window._report_Visual_ApplyFilters('"
                    + JsText(PageName) + "','" + JsText(VisualName) + "','" + JsText(VisualFiltersList) + "');", string.Empty);
                Commands.Rows.Add("runScriptAndWait", "return window.filtersApplied;", "true");
            }
            string waitTimeStr = ConfigSharedData.Instance.ConfigSettings["PBI_WaitTime"].ToString();
            int Wait_For_Storyboard_Visual = Convert.ToInt32(waitTimeStr);
            string RecursiveCount = ConfigSharedData.Instance.ConfigSettings["PBI_RecursiveCount"].ToString();
            int Visual_RecursiveCount = Convert.ToInt32(RecursiveCount);
            Commands.Rows.Add("runScript", "window._report_GetVisualData('"
                + JsText(PageName) + "','" + JsText(VisualName) + "','" + IslastVisual + "','" + ResultType.ToString().ToUpper() + "'," + RowLimit + "," + Wait_For_Storyboard_Visual + "," + Visual_RecursiveCount + ");", string.Empty);

            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            Commands.Rows.Add("runScript", "return window.responseData;", string.Format("{0}_{1}_{2}", PageName, "Visual", "Data"));

            return Commands;
        }

        /// <summary>
        /// Builds only the filter steps and the _report_GetVisualData call, with no wait or read.
        /// Check_Page_Export_Complete supplies a dataLoaded wait and a read under the same
        /// "{PageName}_Visual_Data" key.
        /// </summary>
        public System.Data.DataTable Get_Visual_Data(BIModel biModel, string PageName, string VisualName,
           bool IslastVisual, PBIResultDataType ResultType, int RowLimit, string VisualFiltersList, bool visual_get_Filters)
        {
            List<DataRow> dataRows = new List<DataRow>();

            DataTable Commands = SeleniumCommandsSchemaStructure;

            if (visual_get_Filters)
            {
                Commands.Rows.Add("runScript", "window._report_GetVisualFilters('" + JsText(PageName) + "','" + JsText(VisualName) + "');", string.Empty);
                Commands.Rows.Add("runScriptAndWait", "return window.filtersLoaded;", "true");
            }

            if (VisualFiltersList.Length > 0)
            {
                Commands.Rows.Add("runScript", "window._report_Visual_ApplyFilters('"
                    + JsText(PageName) + "','" + JsText(VisualName) + "','" + JsText(VisualFiltersList) + "');", string.Empty);
                Commands.Rows.Add("runScriptAndWait", "return window.filtersApplied;", "true");
            }

            string waitTimeStr = ConfigSharedData.Instance.ConfigSettings["PBI_WaitTime"].ToString();
            int Wait_For_Storyboard_Visual = Convert.ToInt32(waitTimeStr);
            string RecursiveCount = ConfigSharedData.Instance.ConfigSettings["PBI_RecursiveCount"].ToString();
            int Visual_RecursiveCount = Convert.ToInt32(RecursiveCount);

            // IslastVisual is a C# bool, so it appears as 'True' or 'False' in quotes; ResultType
            // is upper-cased.
            Commands.Rows.Add("runScript", "window._report_GetVisualData('"
                + JsText(PageName) + "','" + JsText(VisualName) + "','" + IslastVisual + "','" + ResultType.ToString().ToUpper() + "'," + RowLimit + "," + Wait_For_Storyboard_Visual + "," + Visual_RecursiveCount + ");", string.Empty);

            return Commands;
        }




        /// <summary>
        /// Same sequence as Get_Visual_Data_Parallel, but it calls window._report_GetVisualData1
        /// instead of _report_GetVisualData.
        /// </summary>
        public System.Data.DataTable Get_Visual_Data_1(BIModel biModel, string PageName, string VisualName,
          bool IslastVisual, PBIResultDataType ResultType, int RowLimit, string VisualFiltersList, bool visual_get_Filters)
        {
            List<DataRow> dataRows = new List<DataRow>();

            DataTable Commands = SeleniumCommandsSchemaStructure;

            if (visual_get_Filters)
            {
                Commands.Rows.Add("runScript", "window._report_GetVisualFilters('" + JsText(PageName) + "','" + JsText(VisualName) + "');", string.Empty);
                Commands.Rows.Add("runScriptAndWait", "return window.filtersLoaded;", "true");
            }

            if (VisualFiltersList.Length > 0)
            {
                Commands.Rows.Add("runScript", "window._report_Visual_ApplyFilters('"
                    + JsText(PageName) + "','" + JsText(VisualName) + "','" + JsText(VisualFiltersList) + "');", string.Empty);
                Commands.Rows.Add("runScriptAndWait", "return window.filtersApplied;", "true");
            }

            string waitTimeStr = ConfigSharedData.Instance.ConfigSettings["PBI_WaitTime"].ToString();
            int Wait_For_Storyboard_Visual = Convert.ToInt32(waitTimeStr);
            string RecursiveCount = ConfigSharedData.Instance.ConfigSettings["PBI_RecursiveCount"].ToString();
            int Visual_RecursiveCount = Convert.ToInt32(RecursiveCount);

            Commands.Rows.Add("runScript", "window._report_GetVisualData1('"
                + JsText(PageName) + "','" + JsText(VisualName) + "','" + IslastVisual + "','" + ResultType.ToString().ToUpper() + "'," + RowLimit + "," + Wait_For_Storyboard_Visual + "," + Visual_RecursiveCount + ");", string.Empty);
            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            Commands.Rows.Add("runScript", "return window.responseData;", string.Format("{0}_{1}_{2}", PageName, "Visual", "Data"));

            return Commands;
        }
        /// <summary>
        /// Two steps: a wait on dataLoaded, then a read of responseData under
        /// "{PageName}_Visual_Data" with runscriptandpost, the command that the later builders also
        /// use for their final read.
        /// </summary>
        public System.Data.DataTable Check_Page_Export_Complete(string PageName)
        {
            DataTable Commands = SeleniumCommandsSchemaStructure;

            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            Commands.Rows.Add("runscriptandpost", "return window.responseData;", string.Format("{0}_{1}_{2}", PageName, "Visual", "Data"));
            return Commands;
        }
        /// <summary>
        /// Like Check_Page_Export_Complete, but waits on the result of window.check_Visual_Status()
        /// instead of the dataLoaded flag.
        /// </summary>
        public System.Data.DataTable Check_Page_Export_Complete1(string PageName)
        {
            DataTable Commands = SeleniumCommandsSchemaStructure;
            Commands.Rows.Add("runScriptAndWait", "return window.check_Visual_Status();", "true");
            Commands.Rows.Add("runscriptandpost", "return window.responseData;", string.Format("{0}_{1}_{2}", PageName, "Visual", "Data"));
            return Commands;
        }
        /// <summary>
        /// Activates a page through _report_SetActive with the escaped FilterList and Get_Filters
        /// as 'True' or 'False'. It then waits on dataLoaded, on filtersApplied when FilterList is
        /// not empty, and on filtersLoaded when Get_Filters is set. With Get_Page_PDF, a
        /// getreportpagepdf row carries PdfName in Value. The result key is "{PageName}_Data", and
        /// FilterList must not be null.
        /// </summary>
        public System.Data.DataTable Set_Page_Active(string PageName, BIModel biModel, bool clearlogs,
            string FilterList, bool Get_Filters, bool Get_Page_PDF = false, string PdfName = null)
        {
            List<DataRow> dataRows = new List<DataRow>();

            DataTable Commands = SeleniumCommandsSchemaStructure;

            Commands.Rows.Add("runScript", "window._report_SetActive('"
                    + JsText(PageName) + "','" + JsText(FilterList) + "','" + Get_Filters.ToString() + "');", "Loading Data...");

            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            if (FilterList.Length > 0)
            {
                Commands.Rows.Add("runScriptAndWait", "return window.filtersApplied;", "true");
            }

            if (Get_Filters)
            {
                Commands.Rows.Add("runScriptAndWait", "return window.filtersLoaded;", "true");
            }
            if (Get_Page_PDF)
            {
                Commands.Rows.Add("getreportpagepdf", "", PdfName);
            }

            Commands.Rows.Add("runScript", "return window.responseData;", string.Format("{0}_{1}", PageName, "Data"));

            return Commands;
        }

        /// <summary>
        /// Waits on both dataLoaded and filtersLoaded after _report_GetVisualFilters, and keys the
        /// result "{PageName}_{VisualName}_Data", such as "P_V_Data".
        /// </summary>
        public System.Data.DataTable Get_Visual_Filters(BIModel biModel, string PageName, string VisualName)
        {
            List<DataRow> dataRows = new List<DataRow>();

            DataTable Commands = SeleniumCommandsSchemaStructure;

            Commands.Rows.Add("runScript", "window._report_GetVisualFilters('"
                    + JsText(PageName) + "','" + JsText(VisualName) + "');", string.Empty);
            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            Commands.Rows.Add("runScriptAndWait", "return window.filtersLoaded;", "true");
            Commands.Rows.Add("runScript", "return window.responseData;", string.Format("{0}_{1}_{2}", PageName, VisualName, "Data"));

            return Commands;
        }
        /// <summary>
        /// Builds the filter-applying report load for the Edge host. bookmarkState survives only
        /// when ApplyBookmark is true and CaptureBookmark is false; every other combination sends
        /// an empty state. The capture argument in the script is always the literal 'false', but
        /// the wait on bookMarksCaptured is still added when CaptureBookmark is set and IsRun is
        /// not.
        /// </summary>
        public System.Data.DataTable Load_Embed_Report_Viz_ApplyFilters_Edge(BIModel biModel, bool getFilters,
            string ReportName, string ReportID, string EmbedUrl, string List, bool IsRun, string EmbedToken = null, bool CaptureBookmark = false,
            bool ApplyBookmark = false, string bookmarkState = null)
        {
            List<DataRow> dataRows = new List<DataRow>();
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            if (!ApplyBookmark)
            {
                bookmarkState = string.Empty;
            }
            // Capture takes precedence over apply: ApplyBookmark true with CaptureBookmark true
            // still clears the state.
            if (CaptureBookmark)
            {
                bookmarkState = string.Empty;
            }
            // Both rows clear session storage before the load call, so the page starts this load
            // without earlier session entries.
            Commands.Rows.Add("runScript", "window.sessionStorage.clear();", string.Empty);
            Commands.Rows.Add("runScript", "sessionStorage.clear();", string.Empty);
            BIModel connModel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == biModel.Id).FirstOrDefault();
            if (string.IsNullOrEmpty(EmbedToken))
            {

                // Argument order: URL, token, ReportID, 'Report', token type, empty string,
                // escaped List, getFilters, ReportName, capture flag, ApplyBookmark,
                // bookmarkState. getFilters and ApplyBookmark appear as 'True' or 'False'.
                Commands.Rows.Add("runScript", "window.LoadEmbeddedObject_ApplyFilters('"
                                 + JsText(EmbedUrl) + "','" + JsText(connModel.AccessToken) + "','" + JsText(ReportID) + "','Report','0','','" + JsText(List) + "','" + getFilters.ToString() + "','" + JsText(ReportName) + "','false','" + ApplyBookmark.ToString() + "','" + JsText(bookmarkState) + "');", "Loading Visualisation...");
            }
            else
            {
                Commands.Rows.Add("runScript", "window.LoadEmbeddedObject_ApplyFilters('"
                                 + JsText(EmbedUrl) + "','" + JsText(EmbedToken) + "','" + JsText(ReportID) + "','Report','1','','" + JsText(List) + "','" + getFilters.ToString() + "','" + JsText(ReportName) + "','false','" + ApplyBookmark.ToString() + "','" + JsText(bookmarkState) + "');", "Loading Visualisation...");
            }
            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            if (CaptureBookmark && !IsRun)
            {
                Commands.Rows.Add("runScriptAndWait", "return window.bookMarksCaptured;", "true");
            }

            if (getFilters)
            {
                Commands.Rows.Add("runScriptAndWait", "return window.filtersLoaded;", "true");
            }

            // List must not be null; an empty List adds no filtersApplied wait.
            if (List.Length > 0)
            {
                Commands.Rows.Add("runScriptAndWait", "return window.filtersApplied;", "true");
            }



            // runscriptandpost reads responseData under "{ReportName}_Details".
            Commands.Rows.Add("runscriptandpost", "return window.responseData;", string.Format("{0}_{1}", ReportName, "Details"));
            return Commands;
        }
        /// <summary>
        /// Same as the Edge variant, except that the real CaptureBookmark value is sent to the page
        /// and the connection is looked up before anything else.
        /// </summary>
        public System.Data.DataTable Load_Embed_Report_Viz_ApplyFilters(BIModel biModel, bool getFilters, string ReportName, string ReportID,
            string EmbedUrl, string List, bool IsRun, string EmbedToken = null, bool CaptureBookmark = false,
            bool ApplyBookmark = false, string bookmarkState = null)
        {
            // FirstOrDefault yields null when no connection matches; that only matters in the
            // branch without an EmbedToken, which reads AccessToken.
            BIModel connModel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == biModel.Id).FirstOrDefault();
            List<DataRow> dataRows = new List<DataRow>();
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            if (!ApplyBookmark)
            {
                bookmarkState = string.Empty;
            }
            if (CaptureBookmark)
            {
                bookmarkState = string.Empty;
            }
            Commands.Rows.Add("runScript", "window.sessionStorage.clear();", string.Empty);
            Commands.Rows.Add("runScript", "sessionStorage.clear();", string.Empty);
            if (string.IsNullOrEmpty(EmbedToken))
            {
                Commands.Rows.Add("runScript", "window.LoadEmbeddedObject_ApplyFilters('"
                 + JsText(EmbedUrl) + "','" + JsText(connModel.AccessToken) + "','" + JsText(ReportID) + "','Report','0','','"
                  + JsText(List) + "','" + getFilters.ToString() + "','" + JsText(ReportName) + "','" + CaptureBookmark.ToString() + "','" + ApplyBookmark.ToString() + "','" + JsText(bookmarkState) + "');", "Loading Visualisation...");
            }
            else
            {
                Commands.Rows.Add("runScript", "window.LoadEmbeddedObject_ApplyFilters('"
                                + JsText(EmbedUrl) + "','" + JsText(EmbedToken) + "','" + JsText(ReportID) + "','Report','1','','" + JsText(List) + "','" + getFilters.ToString() + "','" + JsText(ReportName) + "','" + CaptureBookmark.ToString() + "','" + ApplyBookmark.ToString() + "','" + JsText(bookmarkState) + "');", "Loading Visualisation...");
             }
            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            // Bookmark capture is awaited only when IsRun is false.
            if (CaptureBookmark && !IsRun)
            {
                Commands.Rows.Add("runScriptAndWait", "return window.bookMarksCaptured;", "true");
            }

            if (getFilters)
            {
                Commands.Rows.Add("runScriptAndWait", "return window.filtersLoaded;", "true");
            }

            if (List.Length > 0)
            {
                Commands.Rows.Add("runScriptAndWait", "return window.filtersApplied;", "true");
            }


            Commands.Rows.Add("runscriptandpost", "return window.responseData;", string.Format("{0}_{1}", ReportName, "Details"));
            return Commands;
        }
        /// <summary>
        /// Stress variant of the filter-applying load. It has no bookmark handling, passes pagename
        /// as the last argument to LoadEmbeddedObject_ApplyFilters_Stress, and ends with a plain
        /// runScript read rather than runscriptandpost.
        /// </summary>
        public System.Data.DataTable Load_Embed_Report_Viz_ApplyFilters_Stress(BIModel biModel, bool getFilters,
            string ReportName, string ReportID, string EmbedUrl, string List, bool IsRun, string pagename, string EmbedToken = null)
        {
            List<DataRow> dataRows = new List<DataRow>();
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            Commands.Rows.Add("runScript", "window.sessionStorage.clear();", string.Empty);
            Commands.Rows.Add("runScript", "sessionStorage.clear();", string.Empty);
            BIModel connModel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == biModel.Id).FirstOrDefault();
            if (string.IsNullOrEmpty(EmbedToken))
            {

                Commands.Rows.Add("runScript", "window.LoadEmbeddedObject_ApplyFilters_Stress('"
                                 + JsText(EmbedUrl) + "','" + JsText(connModel.AccessToken) + "','" + JsText(ReportID) + "','Report','0','','" + JsText(List) + "','" + getFilters.ToString() + "','" + JsText(ReportName) + "','" + JsText(pagename) + "');", "Loading Visualisation...");
            }
            else
            {
                Commands.Rows.Add("runScript", "window.LoadEmbeddedObject_ApplyFilters_Stress('"
                                 + JsText(EmbedUrl) + "','" + JsText(EmbedToken) + "','" + JsText(ReportID) + "','Report','1','','" + JsText(List) + "','" + getFilters.ToString() + "','" + JsText(ReportName) + "','" + JsText(pagename) + "');", "Loading Visualisation...");
            }
            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            if (getFilters)
            {
                Commands.Rows.Add("runScriptAndWait", "return window.filtersLoaded;", "true");
            }

            if (List.Length > 0)
            {
                Commands.Rows.Add("runScriptAndWait", "return window.filtersApplied;", "true");
            }


            Commands.Rows.Add("runScript", "return window.responseData;", string.Format("{0}_{1}", ReportName, "Details"));
            return Commands;
        }
        #endregion


        /// <summary>
        /// Loads a report page to list its visuals through Extract_Visual_List, using
        /// model.Parent.EmbedUrl and model.Report_Id, so model.Parent must be set. EMBED apps send
        /// model.Embed_Token with type 1. Any other app type sends the model's own AccessToken with
        /// type 0, without a connection lookup. The result key is "{Report_Id}_Details".
        /// </summary>
        internal DataTable Extract_Visuals_Script(BIModel model)
        {
            List<DataRow> dataRows = new List<DataRow>();
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            int tokenType = 0;
            string EMBED_TOKEN = model.AccessToken;
            if (model.App_Type.Equals(PowerBiAppType.EMBED))
            {
                tokenType = 1;
                EMBED_TOKEN = model.Embed_Token;
            }
            // tokenType is written as '0' or '1' in quotes; Page_Id is escaped and may be empty.
            Commands.Rows.Add("runScript", "window.Extract_Visual_List('"
                + JsText(model.Parent.EmbedUrl)+"','"+JsText(EMBED_TOKEN)+"','"+JsText(model.Report_Id)+"','"+tokenType.ToString()+"','"+JsText(model.Page_Id)+"');", "Loading Visualisation...");
            Commands.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
            Commands.Rows.Add("runScript", "return window.responseData;", string.Format("{0}_{1}", model.Report_Id, "Details"));
            return Commands;
        }




        #region Service Methods

        /// <summary>
        /// Sets window globals in one script, calls window.Start(), waits on Return_Variable and
        /// posts responseData under "{Parent.Name}_Details". All three filter switches are false
        /// here. Apps that are not EMBED take the token from the connection whose Id matches
        /// model.Id.
        /// </summary>
        internal DataTable Extract_Visuals_Script_New(BIModel model)
        {
            List<DataRow> dataRows = new List<DataRow>();
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            System.Text.StringBuilder strBuild = new StringBuilder();
            // responseData and Return_Variable are reset before Start, so the wait and the final
            // read reflect this run.
            strBuild.Append("window.responseData = {};window.Return_Variable=false;");
            strBuild.Append("window.EMBED_URL='" + JsText(model.Parent.EmbedUrl) + "';");
            strBuild.Append("window.Get_Report_Filters=false;");
            strBuild.Append("window.Get_Page_Filters=false;");
            strBuild.Append("window.Get_Visual_Filters=false;");
            strBuild.Append("window.REPORT_ID='" + JsText(model.Report_Id) + "';");
            strBuild.Append("window.ReportName='" + JsText(model.Parent.Name) + "';");
            if (model.App_Type.Equals(PowerBiAppType.EMBED))
            {
                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(model.Embed_Token) + "';");
                strBuild.Append("window.TOKEN_TYPE=1;");
            }
            else
            {
                BIModel connModel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == model.Id).FirstOrDefault();

                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(connModel.AccessToken) + "';");
                strBuild.Append("window.TOKEN_TYPE=0;");

            }
            // window.PageName is set only when Page_Id has text; otherwise this script leaves it
            // unset.
            if (!string.IsNullOrEmpty(model.Page_Id))
            {
                strBuild.Append("window.PageName='" + JsText(model.Page_Id) + "';");
            }

            // All globals go in as a single runScript, so they are in place before window.Start()
            // runs on the next row.
            Commands.Rows.Add("runScript", strBuild.ToString(), string.Empty);
            Commands.Rows.Add("runScript", "window.Start();", string.Empty);
            Commands.Rows.Add("runScriptAndWait", "return window.Return_Variable;", "true");
            Commands.Rows.Add("runscriptandpost", "return window.responseData;", string.Format("{0}_{1}", model.Parent.Name, "Details"));

            return Commands;
        }
        /// <summary>
        /// Chooses one filter scope from PageName and Visual_ID. PageName null turns on report
        /// filters; PageName with text and Visual_ID null turns on page filters; both with text
        /// turn on visual filters. PageName "" with Visual_ID null turns on none of the three.
        /// Get_Visual_Filters false also writes Get_Visuals=false, while true writes nothing for
        /// it.
        /// </summary>
        public DataTable Get_Filters_Script(BIModel biModel, string ReportName, string ReportID, string EmbedUrl,
            bool Get_Report_Filters, bool Get_Page_Filters, bool Get_Visual_Filters, string EmbedToken = null, string BookmarkData = null, string PageName = null, string Visual_ID = null)
        {
            List<DataRow> dataRows = new List<DataRow>();
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            System.Text.StringBuilder strBuild = new StringBuilder();
            strBuild.Append("window.EMBED_URL='" + JsText(EmbedUrl) + "';");
            if (PageName == null)
            {
                strBuild.Append("window.Get_Report_Filters=true;");
            }
            // Visual_ID "V" with PageName null turns on only report filters, since both later
            // checks require PageName.
            if (Visual_ID == null && !string.IsNullOrEmpty(PageName))
            {
                strBuild.Append("window.Get_Page_Filters=true;");
            }

            if (!string.IsNullOrEmpty(Visual_ID) && !string.IsNullOrEmpty(PageName))
            {
                strBuild.Append("window.Get_Visual_Filters=true;");
            }
            if (!Get_Visual_Filters)
            {
                strBuild.Append("window.Get_Visuals=false;");
            }
            strBuild.Append("window.REPORT_ID='" + JsText(ReportID) + "';");
            strBuild.Append("window.ReportName='" + JsText(ReportName) + "';");
            // A bookmark is applied only when BookmarkData has text; the flag is the string
            // 'True', not a boolean.
            if (!string.IsNullOrEmpty(BookmarkData))
            {
                strBuild.Append("window.ApplyBookmark='True';");
                strBuild.Append("window.bookmarkState='" + JsText(BookmarkData) + "';");
            }
            if (biModel.App_Type.Equals(PowerBiAppType.EMBED))
            {
                // EMBED apps use the EmbedToken argument, which may be null; JsText turns null
                // into an empty token.
                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(EmbedToken) + "';");
                strBuild.Append("window.TOKEN_TYPE=1;");
            }
            else
            {
                // Other app types take the connection's AccessToken; if no connection matches, the
                // next line throws NullReferenceException.
                BIModel connModel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == biModel.Id).FirstOrDefault();

                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(connModel.AccessToken) + "';");
                strBuild.Append("window.TOKEN_TYPE=0;");

            }
            if (!string.IsNullOrEmpty(PageName))
            {
                strBuild.Append("window.PageName='" + JsText(PageName) + "';");
            }
            if (!string.IsNullOrEmpty(Visual_ID))
            {
                strBuild.Append("window.page_Visual_Ids='" + JsText(Visual_ID) + "';");
            }
            // Visual filter application is switched off for this run.
            strBuild.Append("window.Visual_Has_Filters_To_Apply=false;");
            Commands.Rows.Add("runScript", strBuild.ToString(), string.Empty);
            Commands.Rows.Add("runScript", "window.Start();", string.Empty);
            Commands.Rows.Add("runScriptAndWait", "return window.Return_Variable;", "true");
            Commands.Rows.Add("runscriptandpost", "return window.responseData;", string.Format("{0}_{1}", ReportName, "Details"));
            return Commands;
        }
        /// <summary>
        /// Like Get_Filters_Script, but switches on report, page and visual filters and Get_Visuals
        /// together, regardless of PageName and Visual_ID. Those two only set window.PageName and
        /// page_Visual_Ids when they have text.
        /// </summary>
        public DataTable Get_Filters_Script_All(BIModel biModel, string ReportName, string ReportID, string EmbedUrl,
         string EmbedToken = null, string BookmarkData = null, string PageName = null, string Visual_ID = null)
        {
            List<DataRow> dataRows = new List<DataRow>();
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            System.Text.StringBuilder strBuild = new StringBuilder();
            strBuild.Append("window.EMBED_URL='" + JsText(EmbedUrl) + "';");
            strBuild.Append("window.Get_Report_Filters=true;");
            strBuild.Append("window.Get_Page_Filters=true;");
            strBuild.Append("window.Get_Visual_Filters=true;");
            strBuild.Append("window.Get_Visuals=true;");
            strBuild.Append("window.REPORT_ID='" + JsText(ReportID) + "';");
            strBuild.Append("window.ReportName='" + JsText(ReportName) + "';");
            if (!string.IsNullOrEmpty(BookmarkData))
            {
                strBuild.Append("window.ApplyBookmark='True';");
                strBuild.Append("window.bookmarkState='" + JsText(BookmarkData) + "';");
            }
            if (biModel.App_Type.Equals(PowerBiAppType.EMBED))
            {
                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(EmbedToken) + "';");
                strBuild.Append("window.TOKEN_TYPE=1;");
            }
            else
            {
                BIModel connModel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == biModel.Id).FirstOrDefault();

                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(connModel.AccessToken) + "';");
                strBuild.Append("window.TOKEN_TYPE=0;");

            }
            if (!string.IsNullOrEmpty(PageName))
            {
                strBuild.Append("window.PageName='" + JsText(PageName) + "';");
            }
            if (!string.IsNullOrEmpty(Visual_ID))
            {
                strBuild.Append("window.page_Visual_Ids='" + JsText(Visual_ID) + "';");
            }
            strBuild.Append("window.Visual_Has_Filters_To_Apply=false;");
            Commands.Rows.Add("runScript", strBuild.ToString(), string.Empty);
            Commands.Rows.Add("runScript", "window.Start();", string.Empty);
            Commands.Rows.Add("runScriptAndWait", "return window.Return_Variable;", "true");
            Commands.Rows.Add("runscriptandpost", "return window.responseData;", string.Format("{0}_{1}", ReportName, "Details"));
            return Commands;
        }
        /// <summary>
        /// Sets the embed URL, token and report name, then calls window.Start_Paginated(), waits on
        /// Return_Variable and posts responseData under "{ReportName}_Details". EMBED apps use
        /// Embed_Token_Paginated with type 1.
        /// </summary>
        public DataTable Load_Paginated_Report(BIModel biModel, string ReportName, string ReportID, string EmbedUrl, string Embed_Token_Paginated)
        {
            List<DataRow> dataRows = new List<DataRow>();
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            System.Text.StringBuilder strBuild = new StringBuilder();
            strBuild.Append("window.EMBED_URL='" + JsText(EmbedUrl) + "';");

            if (biModel.App_Type.Equals(PowerBiAppType.EMBED))
            {
                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(Embed_Token_Paginated) + "';");
                strBuild.Append("window.TOKEN_TYPE=1;");
            }
            else
            {
                BIModel connModel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == biModel.Id).FirstOrDefault();

                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(connModel.AccessToken) + "';");
                strBuild.Append("window.TOKEN_TYPE=0;");

            }
            strBuild.Append("window.ReportName='" + JsText(ReportName) + "';");
            Commands.Rows.Add("runScript", strBuild.ToString(), string.Empty);
            Commands.Rows.Add("runScript", "window.Start_Paginated();", string.Empty);
            Commands.Rows.Add("runScriptAndWait", "return window.Return_Variable;", "true");
            Commands.Rows.Add("runscriptandpost", "return window.responseData;", string.Format("{0}_{1}", ReportName, "Details"));
            return Commands;
        }
        /// <summary>
        /// Builds a full multi-page run. The first script sets report-level switches, the token,
        /// report ids and the first page's settings before window.Start(). Each further page gets
        /// its own settings script, window.report_Page_Visual_Data() and a Return_Variable wait.
        /// With a CefSharp browser and Get_Page_PDF, each page adds a getreportpagepdf row named
        /// "{Page_Id}_PDF". A single runscriptandpost at the end reads "{ReportName}_Details".
        /// </summary>
        public DataTable Load_Report_Latest(BIModel biModel, string ReportName, string ReportID, string EmbedUrl,
            string Report_Filters_Json, bool IsRun, bool Get_Report_Filters, bool Get_Page_Filters, bool Get_Visual_Filters, bool Get_Visual_Data,
            bool Get_Page_PDF, PBIResultDataType result_Type, int rowcount,
            string BookmarkData = null, string EmbedToken = null, ObservableCollection<Page_Details> Page_Collection_Details = null
            )
        {
            List<DataRow> dataRows = new List<DataRow>();
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            System.Text.StringBuilder strBuild = new StringBuilder();

            // Booleans are lower-cased so they become unquoted JavaScript true and false literals;
            // IsRun true gives window.is_run=true;.
            strBuild.Append("window.is_run=" + IsRun.ToString().ToLower() + ";");
            strBuild.Append("window.EMBED_URL='" + JsText(EmbedUrl) + "';");
            strBuild.Append("window.Get_Report_Filters=" + Get_Report_Filters.ToString().ToLower() + ";");
            strBuild.Append("window.Get_Page_Filters=" + Get_Page_Filters.ToString().ToLower() + ";");
            strBuild.Append("window.Get_Visual_Filters=" + Get_Visual_Filters.ToString().ToLower() + ";");
            strBuild.Append("window.Get_Visual_Data=" + Get_Visual_Data.ToString().ToLower() + ";");
            if (!string.IsNullOrEmpty(Report_Filters_Json))
            {
                // The JSON filter text is escaped and passed as a string literal, so the page
                // receives it as text.
                strBuild.Append("window.report_Apply_Filter_Json='" + JsText(Report_Filters_Json) + "';");
            }
            if (!string.IsNullOrEmpty(BookmarkData))
            {
                strBuild.Append("window.ApplyBookmark='True';");
                // Text starting with "bookmark" in any letter case, such as "Bookmark7", is sent
                // as a bookmark name; any other text is sent as a bookmark state.
                if (BookmarkData.ToLower().StartsWith("bookmark"))
                    strBuild.Append("window.bookmarkName='" + JsText(BookmarkData) + "';");
                else
                    strBuild.Append("window.bookmarkState='" + JsText(BookmarkData) + "';");
            }
            if (biModel.App_Type.Equals(PowerBiAppType.EMBED))
            {
                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(EmbedToken) + "';");
                strBuild.Append("window.TOKEN_TYPE=1;");
            }
            else
            {
                BIModel connModel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == biModel.Id).FirstOrDefault();

                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(connModel.AccessToken) + "';");
                strBuild.Append("window.TOKEN_TYPE=0;");

            }
            strBuild.Append("window.REPORT_ID='" + JsText(ReportID) + "';");
            strBuild.Append("window.ReportName='" + JsText(ReportName) + "';");
            // Index 0 is read without a check, so a null or empty Page_Collection_Details throws
            // here.
            strBuild.Append("window.PageName='" + JsText(Page_Collection_Details[0].Page_Id) + "';");
            if (!string.IsNullOrEmpty(Page_Collection_Details[0].Page_Filter_Text))
            {
                strBuild.Append("window.page_Apply_Filter_Json='" + JsText(Page_Collection_Details[0].Page_Filter_Text) + "';");
            }
            else
            {
                // The page filter global is always written, as '' when the first page has no
                // filter text.
                strBuild.Append("window.page_Apply_Filter_Json='';");
            }
            if (!string.IsNullOrEmpty(Page_Collection_Details[0].Page_Visual_List))
            {
                strBuild.Append("window.page_Visual_Ids='" + JsText(Page_Collection_Details[0].Page_Visual_List) + "';");
            }
            if (!string.IsNullOrEmpty(Page_Collection_Details[0].Visual_Filter_Text))
            {
                strBuild.Append("window.page_Visual_Apply_Filter_Json='" + JsText(Page_Collection_Details[0].Visual_Filter_Text) + "';");
                // Visual_Has_Filters_To_Apply follows whether Visual_Filter_Text has text.
                strBuild.Append("window.Visual_Has_Filters_To_Apply=true;");

            }
            else
            {
                strBuild.Append("window.page_Visual_Apply_Filter_Json='';");
                strBuild.Append("window.Visual_Has_Filters_To_Apply=false;");
            }

            // rowcount is written bare as a number, as in window.rowLimit=500;.
            strBuild.Append("window.rowLimit=" + rowcount + ";");
            // LISTVIEW maps to Visual_Data_type 0, and every other PBIResultDataType maps to 1.
            if ((result_Type).Equals(PBIResultDataType.LISTVIEW))
            {
                strBuild.Append("window.Visual_Data_type=0;");
            }
            else
            {
                strBuild.Append("window.Visual_Data_type=1;");
            }


            Commands.Rows.Add("runScript", strBuild.ToString(), string.Empty);
            Commands.Rows.Add("runScript", "window.Start();", string.Empty);
            Commands.Rows.Add("runScriptAndWait", "return window.Return_Variable;", "true");

            #region Get Page PDF
            // PDF rows are added only for the CefSharp browser; for other browsers Get_Page_PDF
            // has no effect.
            if (biModel.SelectedBrowser == Selvivik.Common.Browser.CefSharp)
            {
                if (Get_Page_PDF)
                {
                    string pdfDownloadpath = Page_Collection_Details[0].Page_Id + "_PDF";

                    Commands.Rows.Add("getreportpagepdf", "", pdfDownloadpath);
                }
            }
            #endregion


            System.Text.StringBuilder stBuild;
            // Pages after the first reuse the globals set by the first script and overwrite only
            // the page-level ones before calling report_Page_Visual_Data. Three pages with
            // CefSharp and Get_Page_PDF give the API rows, four rows for page 0, four for each of
            // pages 1 and 2, and the final post.
            for (int i = 1; i < Page_Collection_Details.Count(); i++)
            {
                stBuild = new StringBuilder();
                stBuild.Append("window.PageName='" + JsText(Page_Collection_Details[i].Page_Id) + "';");
                if (!string.IsNullOrEmpty(Page_Collection_Details[i].Page_Filter_Text))
                {
                    stBuild.Append("window.page_Apply_Filter_Json='" + JsText(Page_Collection_Details[i].Page_Filter_Text) + "';");
                    stBuild.Append("window.Get_Page_Filters=" + Get_Page_Filters.ToString().ToLower() + ";");
                }
                else
                {
                    stBuild.Append("window.Get_Page_Filters=" + Get_Page_Filters.ToString().ToLower() + ";");
                    // Writes '' so the filter text of the previous page is not carried into this
                    // one.
                    stBuild.Append("window.page_Apply_Filter_Json='';");
                }


                // An empty Page_Visual_List writes nothing, so window.page_Visual_Ids keeps the
                // value from the last page that set it.
                if (!string.IsNullOrEmpty(Page_Collection_Details[i].Page_Visual_List))
                {
                    stBuild.Append("window.page_Visual_Ids='" + JsText(Page_Collection_Details[i].Page_Visual_List) + "';");
                }
                if (!string.IsNullOrEmpty(Page_Collection_Details[i].Visual_Filter_Text))
                {
                    stBuild.Append("window.page_Visual_Apply_Filter_Json='" + JsText(Page_Collection_Details[i].Visual_Filter_Text) + "';");
                    stBuild.Append("window.Visual_Has_Filters_To_Apply=true;");
                }
                else
                {
                    // The visual filter globals are reset for every page, unlike page_Visual_Ids.
                    stBuild.Append("window.page_Visual_Apply_Filter_Json='';");
                    stBuild.Append("window.Visual_Has_Filters_To_Apply=false;");
                }
                Commands.Rows.Add("runScript", stBuild.ToString(), string.Empty);
                Commands.Rows.Add("runScript", "window.report_Page_Visual_Data();", string.Empty);
                Commands.Rows.Add("runScriptAndWait", "return window.Return_Variable;", "true");


                if (biModel.SelectedBrowser == Selvivik.Common.Browser.CefSharp)
                {
                    if (Get_Page_PDF)
                    {
                        string pdfDownloadpath = Page_Collection_Details[i].Page_Id + "_PDF";

                        Commands.Rows.Add("getreportpagepdf", "", pdfDownloadpath);
                    }
                }
            }
            // A single read after all pages returns whatever responseData holds at that point.
            Commands.Rows.Add("runscriptandpost", "return window.responseData;", string.Format("{0}_{1}", ReportName, "Details"));
            return Commands;
        }
        /// <summary>
        /// Loads a report for capture. The script turns on CaptureBookMarks (as the string 'True')
        /// and report and page filters, and passes Page_Id and Visual_Id only when they have text.
        /// It then calls window.Start_Capture() and waits on Return_Variable and then
        /// bookMarksCaptured before posting under "{Name}_Details".
        /// </summary>
        public DataTable Load_Report_to_Capture(BIModel biModel, string Name, string ReportId, string EmbedUrl, string EmbedToken, string Page_Id = null, string Visual_Id = null)
        {
            List<DataRow> dataRows = new List<DataRow>();
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            System.Text.StringBuilder strBuild = new StringBuilder();

            strBuild.Append("window.EMBED_URL='" + JsText(EmbedUrl) + "';");

            if (biModel.App_Type.Equals(PowerBiAppType.EMBED))
            {
                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(EmbedToken) + "';");
                strBuild.Append("window.TOKEN_TYPE=1;");
            }
            else
            {
                BIModel connModel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == biModel.Id).FirstOrDefault();

                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(connModel.AccessToken) + "';");
                strBuild.Append("window.TOKEN_TYPE=0;");

            }
            strBuild.Append("window.REPORT_ID='" + JsText(ReportId) + "';");

            strBuild.Append("window.CaptureBookMarks='True';");
            strBuild.Append("window.Get_Report_Filters=true;");
            strBuild.Append("window.Get_Page_Filters=true;");
            if (!string.IsNullOrEmpty(Visual_Id))
            {
                strBuild.Append("window.page_Visual_Ids='" + JsText(Visual_Id) + "';");
            }
            if (!string.IsNullOrEmpty(Page_Id))
            {
                strBuild.Append("window.PageName='" + JsText(Page_Id) + "';");
            }
            Commands.Rows.Add("runScript", strBuild.ToString(), string.Empty);

            Commands.Rows.Add("runScript", "window.Start_Capture();", string.Empty);
            Commands.Rows.Add("runScriptAndWait", "return window.Return_Variable;", "true");
            Commands.Rows.Add("runScriptAndWait", "return window.bookMarksCaptured;", "true");
            Commands.Rows.Add("runscriptandpost", "return window.responseData;", string.Format("{0}_{1}", Name, "Details"));
            return Commands;
        }
        /// <summary>
        /// Sets the URL, token, report id and optional page, calls window.Get_Bookmarks(), waits on
        /// Return_Variable and posts responseData under "{Name}_Details".
        /// </summary>
        public DataTable Get_Bookmarks_List(BIModel biModel, string Name, string ReportId, string EmbedUrl, string EmbedToken, string Page_Id = null)
        {
            List<DataRow> dataRows = new List<DataRow>();
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            System.Text.StringBuilder strBuild = new StringBuilder();

            strBuild.Append("window.EMBED_URL='" + JsText(EmbedUrl) + "';");

            if (biModel.App_Type.Equals(PowerBiAppType.EMBED))
            {
                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(EmbedToken) + "';");
                strBuild.Append("window.TOKEN_TYPE=1;");
            }
            else
            {
                BIModel connModel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == biModel.Id).FirstOrDefault();

                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(connModel.AccessToken) + "';");
                strBuild.Append("window.TOKEN_TYPE=0;");

            }
            strBuild.Append("window.REPORT_ID='" + JsText(ReportId) + "';");
            if (!string.IsNullOrEmpty(Page_Id))
            {
                strBuild.Append("window.PageName='" + JsText(Page_Id) + "';");
            }

            Commands.Rows.Add("runScript", strBuild.ToString(), string.Empty);

            Commands.Rows.Add("runScript", "window.Get_Bookmarks();", string.Empty);
            Commands.Rows.Add("runScriptAndWait", "return window.Return_Variable;", "true");
            Commands.Rows.Add("runscriptandpost", "return window.responseData;", string.Format("{0}_{1}", Name, "Details"));
            return Commands;
        }



        /// <summary>
        /// Same as Get_Bookmarks_List, but reads the URL, report id and key name from
        /// biModel.Parent and the embed token from biModel itself, so Parent must be set; no page
        /// is set.
        /// </summary>
        public DataTable Get_Bookmarks_List_New(BIModel biModel)
        {
            List<DataRow> dataRows = new List<DataRow>();
            PowerJSApiManager.AddApiParameters();
            DataTable Commands = SeleniumCommandsSchemaStructure;

            foreach (DataRow dr in PowerJSApiManager.dataTable.Select())
            {
                Commands.Rows.Add(dr.ItemArray);
            }
            System.Text.StringBuilder strBuild = new StringBuilder();

            strBuild.Append("window.EMBED_URL='" + JsText(biModel.Parent.EmbedUrl) + "';");

            if (biModel.App_Type.Equals(PowerBiAppType.EMBED))
            {
                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(biModel.Embed_Token) + "';");
                strBuild.Append("window.TOKEN_TYPE=1;");
            }
            else
            {
                BIModel connModel = TreeModelData.Instance.BIConnections.Children.Where(c => c.Id == biModel.Id).FirstOrDefault();

                strBuild.Append("window.EMBED_ACCESS_TOKEN='" + JsText(connModel.AccessToken) + "';");
                strBuild.Append("window.TOKEN_TYPE=0;");

            }
            strBuild.Append("window.REPORT_ID='" + JsText(biModel.Parent.Report_Id) + "';");
           
            Commands.Rows.Add("runScript", strBuild.ToString(), string.Empty);

            Commands.Rows.Add("runScript", "window.Get_Bookmarks();", string.Empty);
            Commands.Rows.Add("runScriptAndWait", "return window.Return_Variable;", "true");
            Commands.Rows.Add("runscriptandpost", "return window.responseData;", string.Format("{0}_{1}", biModel.Parent.Name, "Details"));
            return Commands;
        }



        #endregion

    }
}
