/*
 * Builds a command row that opens a local visualiser page. The page path is resolved next to the
 * executing assembly, turned into a file URI and kept in a static StringBuilder, while a static
 * three-column DataTable receives the command. Both statics are shared by all callers and replaced
 * on every AddApiParameters call, which has to run before AppendParams because that method reads
 * urlBuilder.
 */
using Selvivik.Entities;
using System;
using System.IO;
using System.Reflection;
using System.Text;

using System.Data;


namespace Selvivik.Data
{
    #region "  PowerJSApiManager"
    public class PowerJSApiManager
    {

        #region "    Members    "

        public static DataTable dataTable;
        public static StringBuilder urlBuilder;

        #endregion "    Members    "

        #region "   Public Functions    "


        /// <summary>
        /// To add Parameters to the URL Creator
        /// </summary>
        /// <returns></returns>
        public static string AddApiParameters()
        {
            // Always returns an empty string, and any exception is swallowed, so callers cannot
            // tell failure from success.
            string result = string.Empty;
            try
            {
                initialiseDataTableSchema();
                // Stores the row ("open", current URL, ""); text appended to urlBuilder afterwards
                // does not change this stored string.
                dataTable.Rows.Add("open", urlBuilder.ToString(), string.Empty);
            }
            catch { }
            return result;
        }



        #endregion "   Public Functions    "


        #region "    private Functions    "


        private static string GetTypeString(ResponseData type)
        {
            string result = string.Empty;
            // Enum values with no case fall through and yield an empty string.
            switch (type)
            {
                case ResponseData.summary:
                    result = "summary";
                    break;
                case ResponseData.fulldata:
                    result = "fulldata";
                    break;
                case ResponseData.marks:
                    result = "marks";
                    break;
                case ResponseData.sheetslist:
                    result = "sheets";
                    break;
                case ResponseData.sheetswithdata:
                    result = "sheetsdata";
                    break;
            }
            return result;
        }


        private static void initialiseDataTableSchema()
        {
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), @"Selvivik.PowerBiVisualiser", @"Visualiser.html");
            urlBuilder = new StringBuilder(new Uri(path).AbsoluteUri);
            dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("Command"));
            dataTable.Columns.Add(new DataColumn("Target"));
            dataTable.Columns.Add(new DataColumn("Value"));
        }


        private static void AppendParams(string name, string value)
        {
            // "uri" is the only name that starts the query string, adding "?" unless the URL
            // already ends with one, e.g. "…/Visualiser.html?uri=x".
            if (name == "uri")
            {
                if (!urlBuilder.ToString().EndsWith("?"))
                {
                    urlBuilder.Append("?");
                }
                urlBuilder.Append(string.Format("{0}={1}", name, value));
            }
            else
            {
                // Other pairs are dropped when the URL ends with "?" or when either part is empty;
                // after uri=x, ("page","2") gives "…?uri=x&page=2".
                if (!urlBuilder.ToString().EndsWith("?") && (!string.IsNullOrEmpty(name)) && (!string.IsNullOrEmpty(value)))
                {
                    urlBuilder.Append(string.Format("&{0}={1}", name, value));
                }
            }
        }

        #endregion "    private Functions    "


    }
    #endregion
}
