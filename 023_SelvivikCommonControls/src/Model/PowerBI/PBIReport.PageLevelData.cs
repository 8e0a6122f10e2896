/*
 * Takes one page's results from a dynamic key/value bag and writes them onto the page and its
 * selected visuals. IsRun chooses the target fields: the run fields (Run_status, Run_Message,
 * RunData) or the benchmark fields (final_status, Message, BenchmarkData). Every key is built from
 * the URL-decoded page id plus a suffix, and visual keys also include the visual id. A page-level
 * error key marks the page and all its children as failed. Otherwise the method extracts page
 * filters and the visual list, then reads each selected visual's data and filters. A failure
 * inside one visual is logged and skipped, while a failure outside the loop marks the whole page
 * as Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.CommonControls.Model.PowerBI
{
    #region Report
    public partial class PBIReport : PBITestCaseBase
    {
    /// <summary>
    /// data must be castable to IDictionary&lt;String, Object&gt;, which is true of an
    /// ExpandoObject. Any other shape throws here, and the outer catch then sets the page status to
    /// Error.
    /// </summary>
    void Page_Level_Data(PBIPage RPage, dynamic data, bool IsRun = false)
            { 
              try
              {
                // Both values stay null when their keys are absent, and Extract_Filters_New
                // receives them as null.
                dynamic Page_Filters_Json = null;
                dynamic Page_Filters_Missing = null;
                // This runs before any error check, so durations are read even for a page that
                // reports an error.
                Read_Durations_Times(RPage, data, IsRun);
                string PageId = RPage.PageId; 
                // In run mode, a page with a Mapping_Page_Name is looked up under its
                // Mapping_Page_Id. This applies to every key below, including the visual keys.
                if (IsRun && !String.IsNullOrEmpty(RPage.Mapping_Page_Name))
                {
                    PageId = RPage.Mapping_Page_Id;
                }
                // Keys use the decoded id. For example, a page id "a%20b" gives the key "a
                // b_Error".
                if (((IDictionary<String, Object>)data).ContainsKey(HttpUtility.UrlDecode(PageId) + "_" + "Error"))
                {
                    if (IsRun)
                    {
                        // The page error text becomes the run message, and the page's run visual
                        // list and run data are cleared.
                        RPage.Run_Message = ((IDictionary<String, Object>)data)[HttpUtility.UrlDecode(PageId) + "_" + "Error"].ToString();
                        RPage.Run_status = RunStatus.Error;
                        RPage.Run_Visual_List_Json = null;
                        RPage.RunData = null;
                        // Every child is reset here, whether or not it is selected. Each child's
                        // message is the page message prefixed with a newline and a space.
                        RPage.Children.ToList().ForEach(p =>
                        {
                            p.IsSaved = false;
                            p.Run_status = RPage.Run_status;
                            p.RunData = null;
                            p.RunFiltersData = null;
                            p.Run_Message = Environment.NewLine + " " + RPage.Run_Message;
                        });
                    }
                    else
                    {
                        // This is the benchmark counterpart of the branch above. It also copies
                        // the Error status into each child's Access.
                        RPage.Message = ((IDictionary<String, Object>)data)[HttpUtility.UrlDecode(PageId) + "_" + "Error"].ToString();
                        RPage.final_status = RunStatus.Error;
                        RPage.Visual_List_Json = null;
                        RPage.BenchmarkData = null;
                        RPage.Children.ToList().ForEach(p =>
                        {
                            p.IsSaved = false;
                            p.Access = RPage.final_status;
                            p.final_status = RPage.final_status;
                            p.BenchmarkData = null;
                            p.FiltersData = null;
                            p.Message = Environment.NewLine + " " + RPage.Message;
                        });
                    }
                }
                else
                {
                    // Page filter keys use the plural suffix "_Filters", but visual filter keys
                    // further down use "_Filter".
                    if (((IDictionary<String, Object>)data).ContainsKey(HttpUtility.UrlDecode(PageId) + "_" + "Filters"))
                        Page_Filters_Json = ((IDictionary<String, Object>)data)[HttpUtility.UrlDecode(PageId) + "_" + "Filters"];
                    if (((IDictionary<String, Object>)data).ContainsKey(HttpUtility.UrlDecode(PageId) + "_" + "Filter_Error"))
                        Page_Filters_Missing = ((IDictionary<String, Object>)data)[HttpUtility.UrlDecode(PageId) + "_" + "Filter_Error"];
                    // Get_Page_Filters is passed through, so whether page filters are applied is
                    // decided inside Extract_Filters_New.
                    Extract_Filters_New(RPage, Page_Filters_Json, Page_Filters_Missing, IsRun, Get_Page_Filters);                 
                    if (IsRun)
                    {
                        if (((IDictionary<String, Object>)data).ContainsKey(HttpUtility.UrlDecode(PageId) + "_" + "Visual_List"))
                        {
                            dynamic rdata = ((IDictionary<String, Object>)data)[HttpUtility.UrlDecode(PageId) + "_" + "Visual_List"];
                        // In run mode the visual list is stored only when Comp_Visual_List is set.
                        // Otherwise the key is read and the value is dropped.
                        if (Comp_Visual_List)
                                RPage.Run_Visual_List_Json = Extract_Visuals_List_Valiadtion_New(RPage, rdata);                           

                        }
                    }
                    else
                    {
                        if (((IDictionary<String, Object>)data).ContainsKey(HttpUtility.UrlDecode(PageId) + "_" + "Visual_List"))
                        {
                            dynamic vdata = ((IDictionary<String, Object>)data)[HttpUtility.UrlDecode(PageId) + "_" + "Visual_List"];
                            Extract_Visuals_List_New(RPage, vdata);                         
                        }
                    }
                    // Both settings are comma-separated lists of visual types. Each entry is
                    // compared trimmed and lower-cased, so "Card, Slicer" excludes a visual whose
                    // type is "slicer".
                    string CvtTypestr = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["PowerBIExcludeVisualTypes"].ToString();
                    var CvtTypesstrArr = CvtTypestr.Split(',');
                    string FvtTypestr = Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["PowerBIExclude_Full_VisualTypes"].ToString();
                    var FvtTypesArr = FvtTypestr.Split(',');
                    // Only selected visuals are processed. ToList takes a snapshot of the children
                    // before the loop starts.
                    foreach (PBIVisual visual in RPage.Children.ToList().Where(p => p.IsSelected == true))
                    {
                        try
                        {
                            String[] foundcvtStrings = Array.FindAll(CvtTypesstrArr, s => s.ToLower().Trim().Equals(visual.VisualType.ToLower().Trim()));
                            visual.IsSaved = false;
                            // A match on the first list marks the visual Unsupported. The continue
                            // skips data and filter extraction, so the visual's earlier data
                            // fields stay as they were.
                            if (foundcvtStrings.Count() > 0)
                            {
                                if (IsRun)
                                     visual.Run_status = RunStatus.Unsupported;
                                else
                                    visual.final_status = RunStatus.Unsupported;
                                continue;
                            }
                            // The second, full exclusion list applies only when Data_ResultSet is
                            // Rows.
                            if (Data_ResultSet.Equals(PBIResultDataType.Rows))
                            {
                                String[] foundfvtStrings = Array.FindAll(FvtTypesArr, s => s.ToLower().Trim().Equals(visual.VisualType.ToLower().Trim()));
                                if (foundfvtStrings.Count() > 0)
                                {
                                    if (IsRun)
                                        visual.Run_status = RunStatus.Unsupported;
                                    else
                                        visual.final_status = RunStatus.Unsupported;
                                    continue;
                                }
                            }
                            visual.IsSaved = false;
                            // A "_Missing" key records an error and clears the visual's data. The
                            // continue also skips this visual's filter extraction.
                            if (((IDictionary<String, Object>)data).ContainsKey(HttpUtility.UrlDecode(PageId) + "_" + visual.VisualId + "_" + "Missing"))
                            {
                                if (IsRun)
                                {
                                    visual.Run_Message = ((IDictionary<String, Object>)data)[HttpUtility.UrlDecode(PageId) + "_" + visual.VisualId + "_" + "Missing"].ToString();
                                    visual.Run_status = RunStatus.Error;
                                    visual.RunData = null;
                                }
                                else
                                {
                                    visual.Message = ((IDictionary<String, Object>)data)[HttpUtility.UrlDecode(PageId) + "_" + visual.VisualId + "_" + "Missing"].ToString();
                                    visual.final_status = RunStatus.Error;
                                    visual.BenchmarkData = null;
                                }
                                continue;
                            }
                            if (Get_Visual_Data)
                            {
                                dynamic Visual_Data_Json = null;
                                dynamic Visual_Data_Missing = null;
                                // crows stays empty when there is no "_count" key, and it is
                                // passed to Read_Data_New in that form.
                                string crows = String.Empty;

                                if (((IDictionary<String, Object>)data).ContainsKey(HttpUtility.UrlDecode(PageId) + "_" + visual.VisualId + "_" + "count"))
                                {
                                    crows = ((IDictionary<String, Object>)data)[HttpUtility.UrlDecode(PageId) + "_" + visual.VisualId + "_" + "count"].ToString();
                                }
                                if (((IDictionary<String, Object>)data).ContainsKey(HttpUtility.UrlDecode(PageId) + "_" + visual.VisualId))
                                {
                                    Visual_Data_Json = ((IDictionary<String, Object>)data)[HttpUtility.UrlDecode(PageId) + "_" + visual.VisualId];
                                }
                                if (((IDictionary<String, Object>)data).ContainsKey(HttpUtility.UrlDecode(PageId) + "_" + visual.VisualId + "_" + "Error"))
                                {
                                    Visual_Data_Missing = ((IDictionary<String, Object>)data)[HttpUtility.UrlDecode(PageId) + "_" + visual.VisualId + "_" + "Error"];
                                }
                                // The data key is the page id and visual id with no suffix, and
                                // the error key ends in "_Error". Either value may be null when
                                // its key is missing.
                                Read_Data_New(visual, Visual_Data_Json, Visual_Data_Missing, IsRun, crows);
                                // After the read, any non-empty message for the active mode counts
                                // as a failure. In that case the DataTable is not built and the
                                // empty-data check is skipped.
                                bool foundmatch = true;
                                if (IsRun)
                                {
                                    if (!String.IsNullOrEmpty(visual.Run_Message))
                                    {
                                        foundmatch = false;
                                    }
                                }
                                else
                                {
                                    if (!String.IsNullOrEmpty(visual.Message))
                                    {
                                        foundmatch = false;
                                    }
                                }
                                if (foundmatch == true)
                                {
                                    int maxrowscount = 0;
                                    // If MaxRowsCount cannot be parsed, maxrowscount stays 0, and
                                    // that 0 is what gets passed to ReadToDataTable.
                                    Int32.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out maxrowscount);
                                    if(IsRun == false)
                                    {
                                        // The benchmark bytes or the run bytes are parsed as CSV,
                                        // depending on the mode.
                                        visual.visualData = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(visual.BenchmarkData, maxrowscount, true, false, ".csv");
                                    }
                                    else
                                    {
                                        visual.visualData = Selvivik.Data.Helper.ByteDataHelper.ReadToDataTable(visual.RunData, maxrowscount, true, false, ".csv");
                                    }
                                    // A null table and a table with zero rows are handled the same
                                    // way.
                                    if (visual.visualData == null || (visual.visualData != null && visual.visualData.Rows.Count <= 0))
                                    {
                                        bool emptydataaswarning = false;
                                        // If EmptyDataAsWarning is missing or cannot be parsed,
                                        // the value stays false, so empty data falls through to
                                        // Error.
                                        Boolean.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["EmptyDataAsWarning"].ToString(), out emptydataaswarning);
                                        if (emptydataaswarning == true)
                                        {
                                            if (IsRun)
                                            {
                                                visual.Run_status = RunStatus.Warning;
                                                // The message was empty to reach this point, so the
                                                // stored text starts with a newline, for example
                                                // "\nEmpty Data returned for : Sales ".
                                                visual.Run_Message = visual.Run_Message + Environment.NewLine + String.Format("Empty Data returned for : {0} ", visual.Name);
                                            }
                                            else
                                            {
                                                visual.final_status = RunStatus.Warning;
                                                visual.Message = visual.Message + Environment.NewLine + String.Format("Empty Data returned for : {0} ", visual.Name);
                                            }
                                        }
                                        else
                                        {
                                            if (IsRun)
                                            {
                                                visual.Run_status = RunStatus.Error;
                                                visual.Run_Message = visual.Run_Message + Environment.NewLine + String.Format("Empty Data returned for : {0} ", visual.Name);
                                            }
                                            else
                                            {
                                                visual.final_status = RunStatus.Error;
                                                visual.Message = visual.Message + Environment.NewLine + String.Format("Empty Data returned for : {0} ", visual.Name);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // When visual data is turned off, only the data for the active
                                // mode is cleared. Filters are still processed below.
                                if (IsRun)
                                    visual.RunData = null;
                                else
                                    visual.BenchmarkData = null;
                            }
                            dynamic Filters_Json = null;
                            dynamic Filters_Missing = null;
                            if (((IDictionary<String, Object>)data).ContainsKey(HttpUtility.UrlDecode(PageId) + "_" + visual.VisualId + "_" + "Filter"))
                            {
                                Filters_Json = ((IDictionary<String, Object>)data)[HttpUtility.UrlDecode(PageId) + "_" + visual.VisualId + "_" + "Filter"];
                            }
                            if (((IDictionary<String, Object>)data).ContainsKey(HttpUtility.UrlDecode(PageId) + "_" + visual.VisualId + "_" + "Filter_Error"))
                            {
                                Filters_Missing = ((IDictionary<String, Object>)data)[HttpUtility.UrlDecode(PageId) + "_" + visual.VisualId + "_" + "Filter_Error"];
                            }
                            // Apply_Filters_Text runs before the visual's filters are extracted.
                            visual.Apply_Filters_Text();
                            // Get_Visual_Filters is passed through, and its effect is decided
                            // inside Extract_Filters_New.
                            Extract_Filters_New(visual, Filters_Json, Filters_Missing, IsRun, Get_Visual_Filters);
                        }
                        catch (Exception exp)
                        {
                            // The exception is logged and the loop moves on. The visual keeps
                            // whatever status and message were set before the failure.
                            Selvivik.Common.Logging.Logger4Net.WriteException(exp);
                        }
                    }
                    if (IsRun)
                    {
                        // The page is marked Completed whatever happened to its visuals. Access is
                        // set in both modes.
                        RPage.Run_status = RunStatus.Completed;
                        RPage.Access = RunStatus.Completed;
                    }
                    else
                    {
                        RPage.final_status = RunStatus.Completed;
                        RPage.Access = RunStatus.Completed;
                    }
                }
              }
              catch (Exception ex)
              {
                  // This catch handles failures outside the per-visual loop, such as a failed
                  // cast, a missing config key, or an error from Read_Durations_Times or filter
                  // extraction.
                  Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                  if (!IsRun)
                  {
                      // In benchmark mode the page's final_status and Access become Error. Visual
                      // statuses set earlier are left unchanged.
                      RPage.final_status = RunStatus.Error;
                      RPage.Access = RunStatus.Error;
                  }
                  else
                  {
                      RPage.Run_status = RunStatus.Error;
                      RPage.Access = RunStatus.Error;
                  }
              }
        }
    }
}
#endregion
