/*
 * Builds ordered lists of Selenium-style command rows (Command, Target, Value) that drive a page's
 * JavaScript to load a viz, read its worksheets, filters, marks and parameters, apply filters,
 * marks and parameters, and capture an image. Every builder starts from a fresh empty three-column
 * table from SeleniumCommandsSchemaStructure, appends rows in run order and returns them as a list
 * of DataRow. Most script calls are followed by a runScriptAndWait row on a window flag, so the
 * flag one call sets gates the next row. Several builders read the
 * ReplaceCharactersInWorksheetName setting to turn %2F and %5C back into slashes in worksheet
 * names, and JSON and worksheet names placed into script calls pass through
 * TableauDataService.ToScriptString.
 */
using Selvivik.Entities;
using Newtonsoft.Json;
using Selvivik.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Selvivik.Data
{
    public class TableauTemplateService
    {
        /// <summary>
        /// Each read builds a new table and returns its Clone, which copies the three string
        /// columns but no rows, so every builder gets its own empty table and rows added by one
        /// call never show up in another call's list.
        /// </summary>
        private static DataTable SeleniumCommandsSchemaStructure
        {
            get
            {
                // The object arrays added by the builders map to these columns by position: index
                // 0 is Command, 1 is Target and 2 is Value.
                var table = new DataTable
                {
                    Columns =
                    {
                        new DataColumn("Command"), new DataColumn("Target"),new DataColumn("Value")
                    }
                };
                //Create a copy of the table and return it
                return table.Clone();
            }

        }

        /// <summary>
        /// Produces six rows whether or not initParameters is null; only the InitializeViz argument
        /// differs. Calling GetLaunch_StepsTemplate with no arguments binds to the filter overload
        /// below, not to this one.
        /// </summary>
        public static List<DataRow> GetLaunch_StepsTemplate(TableauInitializationParameters initParameters)
        {
            DataTable table = SeleniumCommandsSchemaStructure;

            var filtersSteps = new List<DataRow>();
            //Only suitable to Dashboard.
            table.Rows.Add(new object[] { "starttimer", "SelvivikEmbed", "InitStart" });
            if (initParameters != null)
            {
                // The serialized JSON is placed between single quotes inside the script
                // text, with backslashes and apostrophes escaped for that literal.
                var json = JsonConvert.SerializeObject(initParameters);
                table.Rows.Add(new object[] { "runScript", "window.InitializeViz(" + TableauDataService.ToScriptString(json) + ");", string.Empty });
            }
            else
            {
                table.Rows.Add(new object[] { "runScript", "window.InitializeViz();", string.Empty });
            }
            // The endtimer row comes straight after the InitializeViz call and before any wait, so
            // the InitStart/InitEnd span covers the script call only, not the viz finishing its
            // load.
            table.Rows.Add(new object[] { "endtimer", "", "InitEnd" });
            // In runScriptAndWait and VerifyValue rows the Value column holds the text "true" to
            // pair with the flag being read; the load, interactivity and data flags are checked in
            // that order.
            table.Rows.Add(new object[] { "runScriptAndWait", "return window.vizLoadComplete;", "true" });
            table.Rows.Add(new object[] { "VerifyValue", "return window.isVizInteractive;", "true" });
            table.Rows.Add(new object[] { "runScriptAndWait", "return window.dataLoaded;", "true" });

            // AsEnumerable yields rows in insertion order, so the list order is the run order; the
            // rows remain attached to the local table.
            filtersSteps = table.AsEnumerable().ToList();
            return filtersSteps;
        }

        /// <summary>
        /// A null or omitted launchFilters gives the bare InitializeViz() call. Example: for a
        /// non-Safari browser the list has 8 rows; for SafariWebApp it has 9, the extra one a
        /// repeat of the InitializeViz row.
        /// </summary>
        public static List<DataRow> GetLaunch_StepsTemplate(List<TableauFilter> launchFilters = null)
        {
            DataTable table = SeleniumCommandsSchemaStructure;
            var filtersSteps = new List<DataRow>();

            table.Rows.Add(new object[] { "StartTimer", "", "VizLoadStartTimer" });
            string browserType = ConfigSharedData.Instance.ConfigSettings["SeleniumBrowserType"].ToString();
            // Enum.Parse is case-sensitive here and throws ArgumentException when the
            // SeleniumBrowserType setting is not a Browser member name, so the whole template
            // fails before any filter handling.
            Browser browser = (Browser)Enum.Parse(typeof(Browser), browserType);
            if (launchFilters != null)
            {
                // The filter list is serialized to JSON once and the same script text is reused
                // for both InitializeViz rows.
                var filterstring = TableauDataService.ToScriptString(JsonConvert.SerializeObject(launchFilters));
                table.Rows.Add(new object[] { "runScript", "window.InitializeViz(" + filterstring + ");", string.Empty });
                // For SafariWebApp the identical InitializeViz row is added a second time right
                // after the first, with no wait between them.
                if (browser == Browser.SafariWebApp)
                {
                    table.Rows.Add(new object[] { "runScript", "window.InitializeViz(" + filterstring + ");", string.Empty });
                }
            }
            else
            {
                table.Rows.Add(new object[] { "runScript", "window.InitializeViz();", string.Empty });
                if (browser == Browser.SafariWebApp)
                {
                    table.Rows.Add(new object[] { "runScript", "window.InitializeViz();", string.Empty });
                }
            }
            table.Rows.Add(new object[] { "runScriptAndWait", "return window.vizLoadComplete;", "true" });
            table.Rows.Add(new object[] { "VerifyValue", "return window.isVizInteractive;", "true" });
            // These two runScript rows reread the flags just checked, labelling the results
            // IsLoaded and IsInteractive in the Value column; they fall inside the
            // StartTimer/StopTimer span, while the dataLoaded wait at the end falls outside it.
            table.Rows.Add(new object[] { "runScript", "return window.vizLoadComplete;", "IsLoaded" });
            table.Rows.Add(new object[] { "runScript", "return window.isVizInteractive;", "IsInteractive" });
            table.Rows.Add(new object[] { "StopTimer", "", "VizLoadEndTimer" });

            table.Rows.Add(new object[] { "runScriptAndWait", "return window.dataLoaded;", "true" });

            filtersSteps = table.AsEnumerable().ToList();
            return filtersSteps;
        }

        /// <summary>
        /// Returns an empty list when initParameters is null, since the list is only filled inside
        /// the if; the StartTimer row added first is then dropped with the local table. Otherwise
        /// the result is 7 rows, or 8 when RefreshData adds the final dataLoaded wait.
        /// </summary>
        public static List<DataRow> GetVizLaunch_Steps(TableauInitializationParameters initParameters)
        {
            DataTable table = SeleniumCommandsSchemaStructure;
            var filtersSteps = new List<DataRow>();
            table.Rows.Add(new object[] { "StartTimer", "", "VizLoadStartTimer" });
            if (initParameters != null)
            {
                // Initialize_Vizualization is only run after IsDOMReady returns true, and the
                // timer stops once the viz reports interactive, before the browser resize.
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.IsDOMReady;", "true" });
                table.Rows.Add(new object[] { "runScript", "window.Initialize_Vizualization(" + TableauDataService.ToScriptString(JsonConvert.SerializeObject(initParameters)) + ");", string.Empty });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.vizLoadComplete;", "true" });
                table.Rows.Add(new object[] { "VerifyValue", "return window.isVizInteractive;", "true" });
                table.Rows.Add(new object[] { "StopTimer", "", "VizLoadEndTimer" });
                table.Rows.Add(new object[] { "RESIZEBROWSER", "", string.Empty });
                if (initParameters.RefreshData)
                {
                    table.Rows.Add(new object[] { "runScriptAndWait", "return window.dataLoaded;", "true" });
                }
                filtersSteps = table.AsEnumerable().ToList();
            }
            return filtersSteps;
        }
        /**
         Template to get all the worksheets in a given viz files.
         Assumes browser is open and viz is loaded with all the fitlers and parameters.

         It invokes the same function (window.Get_WorkbookSheetsList) that would be called from the designer page to read the whole list of available worksheets.
         */

        public static List<DataRow> GetViz_Worksheets_StepsTemplate(bool isStoryPoint, int storyPointIndex)
        {
            DataTable table = SeleniumCommandsSchemaStructure;

            var filtersSteps = new List<DataRow>();
            // Clearing ErrorMessage and sessionStorage first means the Worksheets and ErrorMessage
            // values read at the end can only come from the calls that follow, not from an earlier
            // run in the same page.
            table.Rows.Add(new object[] { "runScript", "window.ErrorMessage='';", string.Empty });
            table.Rows.Add(new object[] { "runScript", "window.sessionStorage.clear();", string.Empty });

            // The following function will fill the  sessionStorge object "Worksheets" with the list of worksheets
            if (isStoryPoint == true)
            {
                // The int storyPointIndex is concatenated inside single quotes, so 2 gives
                // window.Get_StoryPointWorksheets('2'); the workbook branch passes an empty string
                // instead. Both branches then wait on dataLoaded with an empty Value and read
                // sessionStorage.Worksheets under the label WorkSheetsList.
                table.Rows.Add(new object[] { "runScript", "window.Get_StoryPointWorksheets('" + storyPointIndex + "');", "Reading Worksheets List." });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.dataLoaded;", string.Empty });
                table.Rows.Add(new object[] { "runScript", "return sessionStorage.Worksheets;", "WorkSheetsList" });
            }
            else
            {
                table.Rows.Add(new object[] { "runScript", "window.Get_WorkbookSheetsList('');", "Reading Worksheets List." });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.dataLoaded;", string.Empty });
                table.Rows.Add(new object[] { "runScript", "return sessionStorage.Worksheets;", "WorkSheetsList" });
            }
            // Capture the possible worksheets error messages thrown at the browser during the initialization"
            table.Rows.Add(new object[] { "runScript", "return window.ErrorMessage;", "ErrorLog" });
            filtersSteps = table.AsEnumerable().ToList();
            return filtersSteps;
        }

        /**
         Template to get all the filters of a given worksheet.
         Assumes browser is open and viz is loaded with all the fitlers and parameters.

         Returning filter step list which would capture (call Viz_GetFilters javascript funtion ) available filters in a given worksheet.

         final step is to : Filters -> captured from Viz_GetFilters -> window.sessionStorage.Filters
         */
        public static List<DataRow> GetVizFilters_StepsTemplate(bool includeVizLoad, string worksheetName, string storyPointIndex)
        {
            var replaceCharacters = false;
            // Boolean.TryParse leaves the flag false when the setting is not true or false in any
            // letter case, so decoding stays off unless it is set. With it on, "Sales%2FEast"
            // becomes "Sales/East", and a null worksheetName throws NullReferenceException at
            // Replace.
            Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out replaceCharacters);
            if (replaceCharacters == true)
                worksheetName = worksheetName.Replace("%2F", "/").Replace("%5C", "\\");

            DataTable table = SeleniumCommandsSchemaStructure;
            var filtersSteps = new List<DataRow>();

            // With includeVizLoad the four load rows come first, without an assertTitle check; the
            // list is 9 rows with loading and 5 without.
            if (includeVizLoad == true)
            {
                table.Rows.Add(new object[] { "runScript", "window.InitializeViz();", string.Empty });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.vizLoadComplete;", "true" });
                table.Rows.Add(new object[] { "VerifyValue", "return window.isVizInteractive;", "true" });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.dataLoaded;", "true" });
            }

            table.Rows.Add(new object[] { "runScript", "window.ErrorMessage='';", "ErrorLog" });
            // worksheetName goes through ToScriptString while storyPointIndex is placed as it
            // stands between single quotes. The FiltersCaptured wait after it carries an empty
            // Value, unlike GetVizFilters_Steps, where it carries "true".
            table.Rows.Add(new object[] { "runScript", @"window.Viz_GetFilters(" + TableauDataService.ToScriptString(worksheetName) + ",'" + storyPointIndex + "');", string.Empty });
            table.Rows.Add(new object[] { "runScriptAndWait", "return window.FiltersCaptured;", string.Empty });
            // Filters are read back from sessionStorage here, whereas GetVizFilters_Steps reads
            // them from window.responseData.
            table.Rows.Add(new object[] { "runScript", "return window.sessionStorage.Filters;", "Filters" });

            // Capture the possible worksheets error messages thrown at the browser during the initialization"
            table.Rows.Add(new object[] { "runScript", "return window.ErrorMessage;", "ErrorLog" });
            filtersSteps = table.AsEnumerable().ToList();
            return filtersSteps;
        }

        /**
         Template to get all the filters of a given worksheet.
         Optionally loads the viz first with the given initialization parameters.

         Returning filter step list which would capture (call Viz_GetFilters javascript funtion ) available filters in a given worksheet.

         final step is to : variableName -> captured from window.responseData
         */
        public static List<DataRow> GetVizFilters_Steps(bool includeVizLoad, TableauInitializationParameters initParams, string worksheetName, string storyPointIndex, bool readResponse = true, string variableName = "Filters")
        {
            // Only the load branch touches initParams: with includeVizLoad true,
            // initParams.RefreshData is read, so a null initParams throws NullReferenceException
            // there; with it false, initParams is ignored. The worksheet name is decoded only
            // inside the script argument, leaving the parameter itself unchanged.
            DataTable table = SeleniumCommandsSchemaStructure;
            var filtersSteps = new List<DataRow>();
            if (includeVizLoad)
            {
                // The title check comes before any script runs, so a page with a different title
                // stops the sequence before the viz is initialized.
                table.Rows.Add(new object[] { "assertTitle", "Selvivik Embed", string.Empty });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.IsDOMReady;", "true" });
                table.Rows.Add(new object[] { "runScript", "window.Initialize_Vizualization(" + TableauDataService.ToScriptString(JsonConvert.SerializeObject(initParams)) + ");", string.Empty });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.vizLoadComplete;", "true" });
                table.Rows.Add(new object[] { "VerifyValue", "return window.isVizInteractive;", "true" });
                if (initParams.RefreshData)
                {
                    table.Rows.Add(new object[] { "runScriptAndWait", "return window.dataLoaded;", "true" });
                }
            }
            bool replaceCharacters = false;
            Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out replaceCharacters);
            if (replaceCharacters == true)
                table.Rows.Add(new object[] { "runScript", "window.Viz_GetFilters(" + TableauDataService.ToScriptString(worksheetName.Replace("%2F", "/").Replace("%5C", "\\")) + ",'" + storyPointIndex + "');", string.Empty });
            else
                table.Rows.Add(new object[] { "runScript", "window.Viz_GetFilters(" + TableauDataService.ToScriptString(worksheetName) + ",'" + storyPointIndex + "');", string.Empty });
            table.Rows.Add(new object[] { "runScriptAndWait", "return window.FiltersCaptured;", "true" });
            // The GetCompleteLog result is collected with an empty Value; when readResponse is
            // true, window.responseData is then read under variableName (Filters by default), and
            // with it false the list ends at the log row.
            table.Rows.Add(new object[] { "runScript", "return window.GetCompleteLog();", string.Empty });
            if (readResponse)
            {
                table.Rows.Add(new object[] { "runScript", "return window.responseData;", variableName });
            }
            filtersSteps = table.AsEnumerable().ToList();
            return filtersSteps;
        }
        //
        //  Sequential steps to set filter values on SetFilter test.
        //    
        //[1]   window.ErrorMessage='';
        //[2]   window.FiltersApplied=false;  
        //[3]   window.Viz_ApplyFilters(worksheetName, storyPointIndex, filter, type);
        //[4]   wait for window.FiltersApplied;
        //[5]   window.FiltersApplied=false;  
        //[6]   return window.ErrorMessage;

        public static List<DataRow> SetVizFilters_StepsTemplate(bool includeVizLoad)
        {
            // The apply rows hold the literal placeholders {WorkSheet}, {spindex}, {Filter},
            // {Type} and {FilterName}; this method fills none of them, so they reach the returned
            // rows unchanged. The list is 11 rows with loading and 6 without.
            DataTable table = SeleniumCommandsSchemaStructure;
            List<DataRow> filtersSteps = new List<DataRow>();
            if (includeVizLoad == true)
            {
                table.Rows.Add(new object[] { "assertTitle", "Selvivik Embed", string.Empty });
                table.Rows.Add(new object[] { "runScript", "window.InitializeViz();", string.Empty });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.vizLoadComplete;", "true" });
                table.Rows.Add(new object[] { "VerifyValue", "return window.isVizInteractive;", "true" });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.dataLoaded;", "true" });
            }
            // Resolve worksheet filters as per list identified in Launch & Filters step page variables.
            table.Rows.Add(new object[] { "runScript", "window.ErrorMessage='';", "ErrorLog" });
            // Setting FiltersApplied to false before the apply call keeps the wait from passing on
            // a true left over from an earlier application; resetting it again afterwards leaves
            // it false for the next one.
            table.Rows.Add(new object[] { "runScript", "window.FiltersApplied = false;", string.Empty });
            table.Rows.Add(new object[] { "runScript", "window.Viz_ApplyFilters('{WorkSheet}','{spindex}','{Filter}','{Type}');", "Applying Filter : {FilterName}" });

            table.Rows.Add(new object[] { "runScriptAndWait", "return window.FiltersApplied;", string.Empty });
            table.Rows.Add(new object[] { "runScript", "window.FiltersApplied = false;", string.Empty });
            table.Rows.Add(new object[] { "runScript", "return window.ErrorMessage;", "ErrorLog" });

            filtersSteps = table.AsEnumerable().ToList();
            return filtersSteps;
        }

        /// <summary>
        /// Uses the same worksheet-name decoding as GetVizFilters_StepsTemplate, waits on
        /// MarksSelected with an empty Value and reads the result from sessionStorage.Marks; unlike
        /// the filter readers, it adds no ErrorMessage reset or read.
        /// </summary>
        public static List<DataRow> GetVizMarks_StepsTemplate(bool includeVizLoad, string worksheetName, string storyPointIndex)
        {
            var replaceCharacters = false;
            Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out replaceCharacters);
            if (replaceCharacters == true)
                worksheetName = worksheetName.Replace("%2F", "/").Replace("%5C", "\\");

            DataTable table = SeleniumCommandsSchemaStructure;

            var filtersSteps = new List<DataRow>();

            if (includeVizLoad == true)
            {
                table.Rows.Add(new object[] { "runScript", "window.InitializeViz();", string.Empty });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.vizLoadComplete;", "true" });
                table.Rows.Add(new object[] { "VerifyValue", "return window.isVizInteractive;", "true" });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.dataLoaded;", "true" });
            }

            table.Rows.Add(new object[] { "runScript", "window.Viz_GetMarks(" + TableauDataService.ToScriptString(worksheetName) + ",'" + storyPointIndex + "');", string.Empty });
            table.Rows.Add(new object[] { "runScriptAndWait", "return window.MarksSelected;", string.Empty });
            table.Rows.Add(new object[] { "runScript", "return window.sessionStorage.Marks;", "Marks" });


            var filterSteps = table.AsEnumerable().ToList();
            return filterSteps;
        }

        /// <summary>
        /// Applying a mark follows the same reset, call, wait, reset pattern on MarksApplied that
        /// filters use on FiltersApplied. The script keeps the literal placeholders {WorkSheet},
        /// {View}, {Mark}, {Type} and {MarkName}, which this method does not fill.
        /// </summary>
        public static List<DataRow> SetVizMarks_StepsTemplate(bool includeVizLoad, string worksheetName, string storyPointIndex)
        {
            var replaceCharacters = false;
            Boolean.TryParse(ConfigSharedData.Instance.ConfigSettings["ReplaceCharactersInWorksheetName"].ToString(), out replaceCharacters);
            if (replaceCharacters == true)
                worksheetName = worksheetName.Replace("%2F", "/").Replace("%5C", "\\");

            DataTable table = SeleniumCommandsSchemaStructure;

            var filtersSteps = new List<DataRow>();

            if (includeVizLoad == true)
            {
                table.Rows.Add(new object[] { "assertTitle", "Selvivik Embed", string.Empty });
                table.Rows.Add(new object[] { "runScript", "window.InitializeViz();", string.Empty });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.vizLoadComplete;", "true" });
                table.Rows.Add(new object[] { "VerifyValue", "return window.isVizInteractive;", "true" });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.dataLoaded;", "true" });
            }

            // Resolve worksheet marks as per list identified in Launch & Filters step page variables.
            table.Rows.Add(new object[] { "runScript", "window.MarksApplied=false;", string.Empty });
            table.Rows.Add(new object[] { "runScript", "window.Viz_ApplyMarks('{WorkSheet}','{View}','{Mark}','{Type}');", "Selecting mark : {MarkName}" });
            table.Rows.Add(new object[] { "runScriptAndWait", "return window.MarksApplied;", string.Empty });
            table.Rows.Add(new object[] { "runScript", "window.MarksApplied = false;", string.Empty });

            var filterSteps = table.AsEnumerable().ToList();
            return filterSteps;
        }

        /**
       Template to get all the Parameters of a given Work Workbook .
       Assumes browser is open and viz is loaded with Meta data.

       Returning parameter step list which would capture (call Get_WorkbookParameters javascript funtion ) available Parameters in a given Workbook.

       final step is to : Parameters -> captured from Get_WorkbookParameters -> window.sessionStorage.Parameters
       */
        public static List<DataRow> GetVizParameters_StepsTemplate(bool includeVizLoad)
        {
            // Unlike the other load branches, this one ends with RESIZEBROWSER, so the browser is
            // resized before parameters are read. The parameter list is taken from
            // sessionStorage.Parameters once parametersCaptured comes back, and ErrorMessage is
            // then collected under ErrorLog.
            DataTable table = SeleniumCommandsSchemaStructure;
            var parameterSteps = new List<DataRow>();

            if (includeVizLoad == true)
            {
                table.Rows.Add(new object[] { "assertTitle", "Selvivik Embed", string.Empty });
                table.Rows.Add(new object[] { "runScript", "window.InitializeViz();", string.Empty });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.vizLoadComplete;", "true" });
                table.Rows.Add(new object[] { "VerifyValue", "return window.isVizInteractive;", "true" });
                table.Rows.Add(new object[] { "runScriptAndWait", "return window.dataLoaded;", "true" });
                table.Rows.Add(new object[] { "RESIZEBROWSER", "", string.Empty });
            }

            table.Rows.Add(new object[] { "runScript", "window.ErrorMessage='';", "ErrorLog" });         
            table.Rows.Add(new object[] { "runScript", " window.Get_WorkbookParameters();", string.Empty });                   
            table.Rows.Add(new object[] { "runScriptAndWait", "return window.parametersCaptured;", string.Empty });
            table.Rows.Add(new object[] { "runScript", "return window.sessionStorage.Parameters;", "Parameters" });

            // Capture the possible worksheets error messages thrown at the browser during the initialization"
            table.Rows.Add(new object[] { "runScript", "return window.ErrorMessage;", "ErrorLog" });

            var parameterStep = table.AsEnumerable().ToList();
            return parameterStep;
        }

        /**
        Starting the function with updating "ParametersChanged" variable to false.
        This variable is used to ensure the automation flow is waiting until all the intended parameters got proper value.
        Invoking "ChangeParameterValues()" function which assigns the values of the given parameter.
        Once the Parameters are set and updated the "ParametersChanged" variable will be "true".
        */
        public static List<DataRow> GetVizSetParameter_StepTemplate(bool includeVizLoad)
        {
            // Always returns the same three rows; {Parameter} and {ParameterName} stay as literal
            // placeholders in the returned rows.
            DataTable table = SeleniumCommandsSchemaStructure;

            var parameterSteps = new List<DataRow>();
            // As the Parameters came from designer which has the info captured from tableau core spec after the initialization time.
            table.Rows.Add(new object[] { "runScript", "window.ParametersChanged=false;", string.Empty });
            table.Rows.Add(new object[] { "runScript", "window.ChangeParameterValues('{Parameter}');", "Applying Parameter : {ParameterName}" });
            table.Rows.Add(new object[] { "runScriptAndWait", "return window.ParametersChanged;", string.Empty });

            var parameterStep = table.AsEnumerable().ToList();
            return parameterStep;
        }

        /**
         Get the Image screenshot bytes
         */
        public static List<DataRow> GetImage_ScreenshotBytesSteps(string ImageName)
        {
            // The viz must report interactive before anything else runs. HideMargins runs just
            // before the getimage row and ShowMargins right after it, so only the capture is taken
            // with margins hidden; ImageName goes in the Value column with an empty Target.
            DataTable table = SeleniumCommandsSchemaStructure;
            var stepsList = new List<DataRow>();
            table.Rows.Add(new object[] { "VerifyValue", "return window.isVizInteractive;", "true" });
            table.Rows.Add(new object[] { "runScript", "window.HideMargins();", string.Empty });
            table.Rows.Add(new object[] { "getimage", string.Empty, ImageName });
            table.Rows.Add(new object[] { "runScript", "window.ShowMargins();", string.Empty });
            stepsList = table.AsEnumerable().ToList();
            return stepsList;
        }
    }
}
