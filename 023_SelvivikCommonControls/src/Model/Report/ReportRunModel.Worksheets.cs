/*
 * Builds the ordered list of browser-automation steps for one worksheet of a report run and
 * returns it as a DataTable. Each row is a command, a script or target, and an expected value or
 * label. GetSeleniumStepsForRun first calls LoadWorksheetList so that Properties.WorksheetsList
 * has entries and at least one is selected; that selection later decides whether applied filters
 * are captured. The steps set up the embedded view when needed, then apply parameters, filters and
 * marks with layout updates paused, request the sheet data, and end with a step that posts the
 * response.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common;
using Selvivik.CommonControls.Converter;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Text;


namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportRunModel : SelvivikViewModelBase
    {

        internal DataTable GetSeleniumStepsForRun(BIModel model, string worksheetName, TableauInitializationParameters initParams)
        {
            bool replaceinpWrkshtName = false;
            // If the setting's text does not parse as a boolean, TryParse leaves the flag false,
            // so no replacement happens.
            bool.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out replaceinpWrkshtName);
            if (replaceinpWrkshtName)
            {
                // Only these two escape sequences are decoded; for example "Sales%2FRegion"
                // becomes "Sales/Region".
                worksheetName = worksheetName.Replace("%2F", "/").Replace("%5C", "\\");
            }
            // The name produced here is placed in every later script call and compared against
            // WorksheetsList near the end of the method.
            worksheetName = SeleniumDriverPool.Modify_names(worksheetName);
            LoadWorksheetList();
            // When the list has entries but none is selected, the first entry is selected by
            // default; an empty list is left as it is.
            if (this.Properties.WorksheetsList.Count() > 0)
            {
                if (this.Properties.WorksheetsList.Where(w => w.Selected).Count() == 0)
                {
                    this.Properties.WorksheetsList[0].Selected = true;
                }
            }
            // Clone copies the column layout but no rows, so the three values in each Rows.Add
            // call fill those columns by position.
            DataTable seleniumSteps = model.Selenium_Scripts.Clone();

            // For embedded views the sequence checks the page title, waits for DOM readiness,
            // passes the initialisation parameters, then waits for the view to load and become
            // interactive.
            if (this.Model.ModelType == BIModelType.TableauEmbed)
            {
                seleniumSteps.Rows.Add("assertTitle", "Selvivik Embed", string.Empty);
                seleniumSteps.Rows.Add("runScriptAndWait", "return window.IsDOMReady;", "true");
                // The parameters are serialised to JSON and then escaped with
                // JavaScriptStringEncode so they fit inside the single-quoted script argument.
                string tableauJsInitParams = "window.Initialize_Vizualization('" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(initParams)) + "');";
                seleniumSteps.Rows.Add("runScript", tableauJsInitParams, string.Empty);
                seleniumSteps.Rows.Add("runScriptAndWait", "return window.vizLoadComplete;", "true");
                seleniumSteps.Rows.Add("VerifyValue", "return window.isVizInteractive;", "true");
                if(this.Model.RefreshReportData)
                {
                    seleniumSteps.Rows.Add("runScriptAndWait", "return window.dataLoaded;", "true");
                }
            }
            // This resize step is added for every model type, not only embedded ones.
            seleniumSteps.Rows.Add("RESIZEBROWSER", "", string.Empty);
            if (initParams.DownloadDefaultFilters)
            {
                seleniumSteps.Rows.Add("runScriptAndWait", "return window.FiltersCaptured;", "true");
            }
            if (Settings.CompareParameters)
            {
                seleniumSteps.Rows.Add("runScript", $"window.Get_WorkbookParameters()", string.Empty);
            }
            if (Settings.CompareParameters)
            {
                seleniumSteps.Rows.Add("runScriptAndWait", "return window.parametersCaptured;", "true");
            }
            // Layout updates stay paused through the parameter and filter steps and are resumed at
            // the ResumeVizLayoutAutomaticUpdates step, even when no parameter or filter is
            // applied.
            seleniumSteps.Rows.Add("runScript", $"window.PauseVizLayoutAutomaticUpdates();", string.Empty);
            

            if (Settings.GetParameters)
            {
                if (this.Model.ParametersCollection != null && this.Model.ParametersCollection.Count > 0)
                {
                    // Only selected, non-system parameters are applied, in Order_Number order, and
                    // each change is followed by a wait on ParametersChanged, so changes go
                    // through one at a time.
                    var parameters = this.Model.ParametersCollection.Where(p => p.Selected && !p.IsSystemParam).ToList();
                    if(parameters.Count > 0)
                    {
                        foreach (var p in parameters.OrderBy(p => p.Order_Number))
                        {
                            seleniumSteps.Rows.Add("runScript", $"window.ChangeParameterValues('{System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(p))}');", "Applying Parameter : " + p.Name);
                            seleniumSteps.Rows.Add("runScriptAndWait", $"return window.ParametersChanged;", "true");
                        }
                    }
                }
            }

            if (this.Model.FiltersData != null && this.Model.FiltersData.Length > 0)
            {
                if (Settings.GetFilters || Settings.GetAppliedfiltersOnly)
                {
                    string Datastring = System.Text.Encoding.UTF8.GetString(this.Model.FiltersData);
                    // FilterValueConverter is passed to Json.NET for this call; the filters'
                    // FilterValues hold IFilterValue items.
                    var filterslist = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(Datastring,
                                    new FilterValueConverter()
                                    );
                    List<TableauFilter> selectedFilters = new List<TableauFilter>();
                    if (filterslist != null)
                    {
                        selectedFilters = filterslist.Where(f => f.Selected).ToList();
                    }
                    foreach (var f in selectedFilters)
                    {
                        // This changes the deserialised filters in place so that only selected
                        // values are serialised into the script; a selected filter with no
                        // selected values is sent with an empty value list.
                        f.FilterValues = new ObservableCollection<IFilterValue>(f.FilterValues.Where(v => v.Selected).ToList());
                    }
                    
                    if (selectedFilters.Count > 0)
                    {
                        // The mode stays "REPLACE" for every filter, unlike the marks loop below.
                        string isClearedVal = "REPLACE";
                        foreach (var f in selectedFilters.OrderBy(p => p.Order_Number))
                        {
                            // StatusMessage is cleared before the filter is serialised, so it is
                            // sent empty.
                            f.StatusMessage = string.Empty;
                            seleniumSteps.Rows.Add("runScript", "window.Viz_ApplyFilters('" + System.Web.HttpUtility.JavaScriptStringEncode(worksheetName) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(this.Model.Dashboard) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(f)) + "','" + isClearedVal + "');", "Applying Filter : " + f.Name);
                            seleniumSteps.Rows.Add("runScriptAndWait", $"return window.FiltersApplied;", "true");
                        }
                    }
                }
            }
            seleniumSteps.Rows.Add("runScript", $"window.ResumeVizLayoutAutomaticUpdates();", string.Empty);


            if (this.Model.MarksData != null && this.Model.MarksData.Length > 0)
            {
                string Datastring = System.Text.Encoding.UTF8.GetString(this.Model.MarksData);
                var markslist = JsonConvert.DeserializeObject<List<TableauMark>>(Datastring,
                                new MarkValueConverter()
                                );
                // Only selected marks are kept; when none remain, no mark steps are added,
                // including the pause and resume pair.
                markslist = markslist.Where(f => f.Selected).ToList();
                if (markslist.Count > 0)
                {
                    seleniumSteps.Rows.Add("runScript", $"window.PauseVizLayoutAutomaticUpdates();", string.Empty);
                    string isAdd = "REPLACE";
                    foreach (var m in markslist.OrderBy(p => p.Order_Number))
                    {
                        seleniumSteps.Rows.Add("runScript", "window.Viz_ApplyMarks('" + System.Web.HttpUtility.JavaScriptStringEncode(worksheetName) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(this.Model.Dashboard) + "','" + System.Web.HttpUtility.JavaScriptStringEncode(JsonConvert.SerializeObject(m)) + "','" + isAdd + "');", "Selecting mark : " + m.Name);
                        seleniumSteps.Rows.Add("runScriptAndWait", $"return window.MarksApplied;", "true");
                        // The first mark replaces any existing selection and later ones add to it:
                        // marks A, B and C in Order_Number order are sent as REPLACE, ADD, ADD.
                        isAdd = "ADD";
                    }
                    seleniumSteps.Rows.Add("runScript", $"window.ResumeVizLayoutAutomaticUpdates();", string.Empty);
                }
            }

            // An Error result type falls back to summary. A "fulldata" entry in Parameters takes
            // precedence over "summarydata" when both are present, and the result is the
            // lower-cased enum name, such as "full".
            string dataResultSelected = this.Model.Data_ResultSet == ResultDataType.Error ? ResultDataType.Summary.ToString().ToLower() : this.Model.Data_ResultSet.ToString().ToLower();
            if (this.Model.Parameters.Contains("fulldata"))
            {
                dataResultSelected = ResultDataType.Full.ToString().ToLower();
            }
            else if (this.Model.Parameters.Contains("summarydata"))
            {
                dataResultSelected = ResultDataType.Summary.ToString().ToLower();
            }
            // maxRows limits the rows requested to Settings.CompareRowsCount, and
            // includeAllColumns is set to false.
            var dataOptions = new TableauDataOptions
            {
                maxRows = Settings.CompareRowsCount
            };
            dataOptions.includeAllColumns = false;
            seleniumSteps.Rows.Add("runScript", "window.Viz_GetWorkSheetData('" + System.Web.HttpUtility.JavaScriptStringEncode(worksheetName) +
                                                            "','" + System.Web.HttpUtility.JavaScriptStringEncode(this.Model.Dashboard) +
                                                            "','" + dataResultSelected + "','"
                                                            + JsonConvert.SerializeObject(dataOptions) + "');", "Downloading data for Worksheet.");
            // Filters are captured only when the worksheet name matches a selected list entry with
            // a case-sensitive Equals, whereas LoadWorksheetList compares names without regard to
            // case.
            if(Settings.CompareAppliedfilters && this.Properties.WorksheetsList.Where(w => w.Selected && w.Name.Equals(worksheetName)).Count() > 0)
            {
                seleniumSteps.Rows.Add("runScript", "window.Viz_GetFilters('" + System.Web.HttpUtility.JavaScriptStringEncode(worksheetName) +
                                                            "','" + System.Web.HttpUtility.JavaScriptStringEncode(this.Model.Dashboard) + "');", "Downloading Filters for Worksheet.");
                seleniumSteps.Rows.Add("runScriptAndWait", $"return window.FiltersCaptured;", "true");
            }

            // The closing steps wait for the data, fetch the script log, and then read
            // window.responseData with a runScriptAndPost step labelled "responseData".
            seleniumSteps.Rows.Add("runScriptAndWait", $"return window.dataLoaded;", "true");
            seleniumSteps.Rows.Add("runScript", "return window.GetCompleteLog();", string.Empty);
            seleniumSteps.Rows.Add("runScriptAndPost", "return window.responseData;", "responseData");
            return seleniumSteps;
        }

        /// <summary>
        /// Adds missing worksheet entries to Properties.WorksheetsList and never removes any, so
        /// repeated calls add nothing new for the same names. For Power BI it adds one entry for
        /// each sheet run model name, and for embedded Tableau it adds the model's own name; other
        /// model types leave the list unchanged.
        /// </summary>
        public void LoadWorksheetList()
        {
            if(this.Model.ModelType == BIModelType.PowerBI && this.SheetsModelRunCollection.Count > 0)
            {
                for(int i = 0; i < this.SheetsModelRunCollection.Count; i++)
                {
                    // The case-insensitive check keeps duplicates out: a sheet named "sales" is
                    // skipped if "Sales" is already listed.
                    if(this.Properties.WorksheetsList.Where(w => w.Name.Equals(this.SheetsModelRunCollection[i].Model.Name, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                    {
                        this.Properties.WorksheetsList.Add(new VizObject() { Name= this.SheetsModelRunCollection[i].Model.Name });
                    }
                }
            }
            else if(this.Model.ModelType == BIModelType.TableauEmbed)
            {
                if (this.Properties.WorksheetsList.Where(w => w.Name.Equals(this.Model.Name, StringComparison.InvariantCultureIgnoreCase)).Count() == 0)
                {
                    this.Properties.WorksheetsList.Add(new VizObject() { Name = this.Model.Name });
                }
            }
        }
    }
}
