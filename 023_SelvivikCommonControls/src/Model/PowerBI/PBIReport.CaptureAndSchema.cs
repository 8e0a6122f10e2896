/*
 * Drives a Power BI report through a browser-automation session to read its bookmarks, capture its
 * bookmark state, run its pages' scripts, or confirm the connection before schema work. The first
 * three routines share one pattern: show a busy message, build a PowerBiDataService over BIModel,
 * check the connection, get a script DataTable from the service, run it under an execution id,
 * then read the nested dictionaries that come back, keyed by the URL-decoded report name plus
 * "_Details". Results are written to shared members such as Bookmark_status, BookmarkData, Message
 * and BIModel.BookmarksList. Exceptions are logged and not rethrown, and each finally block clears
 * the driver pool for the execution id.
 */
using CefSharp;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Microsoft.PowerBI.Api.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport : PBITestCaseBase
    {

        public async Task Generate_Bookmarks()
        {
            // Starts empty so the finally block has a value for ClearPool even when the run stops
            // before an id is created.
            string executionid = string.Empty;
            string error_msg;
            
            try
            {
                BusyModel.SetBusyIndicator(true, "Fetching Bookmarks...");
                PowerBiDataService _powerbiservice = new PowerBiDataService(BIModel);
                bool connection = await Connection_Check(_powerbiservice);
                if (connection)
                {
                    error_msg = string.Empty;
                    // Initial_Check fills error_msg, but the gate below is the Message member; a
                    // non-empty Message ends the run quietly and leaves Bookmark_status unchanged.
                    Initial_Check(out error_msg, false, true);
                    if (string.IsNullOrEmpty(Message))
                    {
                        executionid = Guid.NewGuid().ToString();
                        BusyModel.SetBusyIndicator(true, "Loading Visualisation for \"" + Name + "\" Report...");
                        string PageId;
                        PageId = string.Empty;
                        // An empty PageId is passed, and the error_msg from Initial_Check is
                        // handed on to the service.
                        DataTable script = _powerbiservice.Get_Bookmarks_List(BIModel, Name, ReportId, EmbedUrl, error_msg, PageId);
                        dynamic Scriptoutput = null;
                        Scriptoutput = Browser_Executing_code(script, executionid);
                        var result = new Dictionary<string, object>();
                        if (Scriptoutput != null)
                        {
                            result = Scriptoutput as Dictionary<string, object>;
                            // The key joins the decoded name and "_Details". For example, Name
                            // "Sales%20Report" gives "Sales Report_Details". A missing key throws
                            // KeyNotFoundException, which is caught and logged below, and
                            // Bookmark_status is not set.
                            dynamic Report_Result = result[String.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")];
                            if (((IDictionary<string, object>)Report_Result)["Report_Bookmarks"] != null)
                            {
                                var bookmarkcollection = ((IDictionary<string, object>)Report_Result)["Report_Bookmarks"];
                                // The parsed bookmarks become the model's bookmark list.
                                PBIBookmarkCollection Bookmarks = new PBIBookmarkCollection();
                                // The collection is assigned before it is filled, and the Adds
                                // below go into this same object, so the model sees them. When
                                // Report_Bookmarks is null, the earlier list on the model stays.
                                BIModel.BookmarksList = Bookmarks;
                                foreach (var item in (IReadOnlyCollection<object>)(bookmarkcollection as dynamic))
                                {
                                    Bookmark_Powerbi Bookmarkss = new Bookmark_Powerbi();
                                    // Each item must be a dictionary with "name" and
                                    // "displayName". A missing key or a null value throws and ends
                                    // the loop, leaving a partly filled list already on the model.
                                    Bookmarkss.Bookmark_Id = ((IDictionary<string, object>)item)["name"].ToString();
                                    Bookmarkss.Bookmark_DisplayName = ((IDictionary<string, object>)item)["displayName"].ToString();                                        
                                    Bookmarks.Add(Bookmarkss); 
                                }
                            }
                            // Passed is set whenever the script returns any output, even when no
                            // bookmarks came back.
                            Bookmark_status = RunStatus.Passed;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                try
                {
                    // Runs after success, an early exit or an exception. An empty id is passed
                    // when no id was made.
                    SeleniumDriverPoolManager.Instance.ClearPool(executionid);
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }

            }
        }

        public async Task Capture_Report(bool capturewindow)
        {
            string executionid = string.Empty;
            string error_msg;
           
            try
            {
                BusyModel.SetBusyIndicator(true, "Capture Started...");
                PowerBiDataService _powerbiservice = new PowerBiDataService(BIModel);
                bool connection = await Connection_Check(_powerbiservice);
                if (connection)
                {
                    error_msg = string.Empty;
                    Initial_Check(out error_msg, false, true);
                    if (string.IsNullOrEmpty(Message))
                    {                        
                        // With capturewindow the report's UniqueKey becomes the execution id, so
                        // the finally block clears the pool entry under that key. Otherwise a
                        // fresh GUID is used.
                        if (!capturewindow)
                        {
                            executionid = Guid.NewGuid().ToString();
                        }
                        else
                        {
                            executionid = UniqueKey;
                        }
                        BusyModel.SetBusyIndicator(true, "Loading Visualisation for \"" + Name + "\" Report...");
                        string visualId , PageId ;
                        visualId = string.Empty;
                        PageId = string.Empty;
                        // Only the first page and that page's first visual are targeted, and with
                        // no pages both ids stay empty. If the first child is not a PBIVisual, the
                        // cast gives null and reading VisualId throws, which is caught and logged
                        // below.
                        if(Children.Count >0)
                        {
                            PageId = Children[0].PageId;
                            if(Children[0].Children.Count >0)
                            {
                                visualId = (Children[0].Children[0] as PBIVisual).VisualId;
                            }                            
                        }
                        
                        DataTable script = _powerbiservice.Load_Report_to_Capture(BIModel, Name, ReportId, EmbedUrl, error_msg, Page_Id : PageId, Visual_Id : visualId);
                        dynamic Scriptoutput = null;
                        Scriptoutput = Browser_Executing_code(script, executionid, true);
                        var result = new Dictionary<string, object>();
                        if (Scriptoutput != null)
                        {
                            result = Scriptoutput as Dictionary<string, object>;

                            dynamic Report_Result = (IDictionary<string, object>)result[String.Format("{0}_{1}", HttpUtility.UrlDecode(Name), "Details")];
                            // A script-side error maps to a status. A message with both phrases
                            // ends as Missing_Model, because the later check overwrites the
                            // earlier one.
                            if (((IDictionary<string, object>)Report_Result).ContainsKey("Error"))
                            {
                                var message = ((IDictionary<string, object>)Report_Result)["Error"];
                                bookmarkMessage = ReadErrorMessage((IDictionary<string, object>)message);
                                RunStatus status = RunStatus.Failed;
                                if (bookmarkMessage.Contains("Embed Token Generation Failed."))
                                {
                                    status = RunStatus.TOKEN_GENERATION_FAILED;
                                }
                                if (bookmarkMessage.Contains("Couldn't load the model schema associated with this report."))
                                {
                                    status = RunStatus.Missing_Model;
                                }
                                Bookmark_status = status;
                                // Leaving here still runs the finally block, so the pool is
                                // cleared. BookmarkData is left unchanged.
                                return;
                            }
                            // The indexer throws if the key is absent. The catch then logs it, and
                            // Bookmark_status is not set to Passed.
                            if (((IDictionary<string, object>)Report_Result)["BookMarkData"] != null)
                            {
                                BookmarkData = ((IDictionary<string, object>)Report_Result)["BookMarkData"].ToString();
                            }
                            Bookmark_status = RunStatus.Passed;

                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                try
                {
                    SeleniumDriverPoolManager.Instance.ClearPool(executionid);
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }

            }
        }
        public async Task Execute_Visual(bool capturewindow)
        {
            string executionid = string.Empty;
            try
            {
                BusyModel.SetBusyIndicator(true, "Benchmark Started...");
                PowerBiDataService _powerbiservice = new PowerBiDataService(BIModel);
                // A failed connection records the message and a Failed final_status but does not
                // stop the run; the mandatory steps below still run.
                bool connection = await Check_Connection();
                if (!connection)
                {
                    Message = "Failed to get token.";
                    final_status = RunStatus.Failed;
                }
                if (!capturewindow)
                {
                    executionid = Guid.NewGuid().ToString();
                }
                else
                {
                    executionid = UniqueKey;
                }
                // Everything after this point depends on the mandatory steps succeeding. On
                // failure the status is derived from Message in the else branch.
                bool result = await Execute_Mandatory_Steps(false, false, false, executionid, "", false,true,capturewindow);
                if (result)
                {
                    Bookmark_status = RunStatus.Passed;
                    if (Children.Count() > 0)
                    {
                        // Every non-missing page's activation steps are appended to the table
                        // returned by SeleniumCommandsSchemaStructure, so one ExecuteSeleniumSteps
                        // call runs them all.
                        DataTable script = _powerbiservice.SeleniumCommandsSchemaStructure;
                        foreach (PBIPage page in Children.Where(p => !p.IsMissing))
                        {
                            DataTable pageScript = _powerbiservice.Set_Page_Active(page.Name, BIModel, false, string.Empty, true, false, null);
                            foreach (DataRow row in pageScript.Select())
                            {
                                // ItemArray copies the values into a new row, because a DataRow
                                // that belongs to one table cannot be added to another.
                                script.Rows.Add(row.ItemArray);
                            }
                        }

                        BusyModel.SetBusyIndicator(true, "Executing Scripts for \"" + Name + "\" Report...");

                        dynamic output = null;
                        output = _powerbiservice.ExecuteSeleniumSteps(BIModel, script, true, executionid);
                        var outputresult = new Dictionary<string, object>();
                        if (output != null)
                        {
                            outputresult = output as Dictionary<string, object>;
                            // A reported error is stored in Message, yet Extract_Page_Filters
                            // still reads the same output and Bookmark_status stays Passed.
                            if (outputresult.ContainsKey("Error"))
                            {
                                Message = outputresult["Error"].ToString();
                            }
                            Extract_Page_Filters(outputresult);
                        }
                    }
                }
                else
                {
                    RunStatus status = RunStatus.Failed;
                    // This uses the same mapping as the capture path, and the later match wins
                    // when both phrases appear.
                    if (Message.Contains("Embed Token Generation Failed."))
                    {
                        status = RunStatus.TOKEN_GENERATION_FAILED;
                    }
                    if (Message.Contains("Couldn't load the model schema associated with this report."))
                    {
                        status = RunStatus.Missing_Model;
                    }
                    Bookmark_status = status;
                }
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                try
                {
                    SeleniumDriverPoolManager.Instance.ClearPool(executionid);
                }
                catch (Exception e)
                {
                    Logger4Net.WriteException(e);
                }

            }
        }

        public async Task<bool> Generate_Schema()
        {
            // Returns false only when the connection check fails. On success nothing else is done
            // and the busy indicator stays up for the caller.
            bool ret = true;
            BusyModel.SetBusyIndicator(true, "Checking Connection");
            var connection = await Check_Connection();
            if (!connection)
            {
                Message = "Failed to get token.";
                final_status = RunStatus.Failed;
                // ToList makes List.ForEach available. Only children still InProgress become
                // TOKEN_GENERATION_FAILED, and any finished status is kept.
                Children.ToList().ForEach(child => child.Run_status = child.Run_status == RunStatus.InProgress ? RunStatus.TOKEN_GENERATION_FAILED : child.Run_status);
                foreach (PBIPage page in Children)
                {
                    // Visuals under every page get the same treatment, so nothing left InProgress
                    // stays that way after a token failure.
                    page.Children.ToList().ForEach(visual => visual.Run_status = visual.Run_status == RunStatus.InProgress ? RunStatus.TOKEN_GENERATION_FAILED : visual.Run_status);
                }

                // The indicator is hidden only on this failure path.
                BusyModel.SetBusyIndicator(false);
                ret = false;
            }
            return ret;
        }
    }
}
