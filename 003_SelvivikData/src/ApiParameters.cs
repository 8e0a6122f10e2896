namespace Selvivik.Data
{
    /// <summary>
    /// This class represents API functionality of Tableau.
    /// </summary>
    public class ApiParameters
    {
        /// <summary>
        /// Dashboard to open.
        /// </summary>
        public string DashboardPath { get; set; }

        /// <summary>
        /// The name of the worksheet to get the data from. If not mentioned the first worksheet will be used.
        /// </summary>
        public string SheetName { get; set; }

        /// <summary>
        /// The maximum number of rows to return from the worksheet.
        /// </summary>
        public int MaxRows { get; set; }

        /// <summary>
        /// If the result should include the columns used on the worksheet, or all the available columns on the worksheet.
        /// </summary>
        public bool IncludeAllColumns { get; set; }

        /// <summary>
        /// Only applicable if Get Data was chosen for DataSetToReturn
        /// </summary>
        public string WaitForCapture { get; set; }

        /// <summary>
        /// The type of data to return.
        /// </summary>
        public ResponseData DataSetToReturn { get; set; }

        /// <summary>
        /// Appended to the open URL as the "format" parameter, and left out when null or empty.
        /// </summary>
        public string DataFormat { get; set; }

        /// <summary>
        /// Leaves MaxRows at 0, IncludeAllColumns false and every string null, so only the "uri"
        /// parameter is sure to reach the open URL.
        /// </summary>
        public ApiParameters() { }

        /// <summary>
        /// Constructor which loads all the parameters.
        /// </summary>
        /// <param name="dashboardPath"> Workbook/Dashboard path.</param>
        /// <param name="sheetName"> The name of the worksheet to get the data from. If not mentioned the first worksheet will be used. </param>
        /// <param name="maximumRows"> The maximum number of rows to return from the worksheet. </param>
        /// <param name="includeAllColumns"> If the result should include the columns used on the worksheet, or all the available columns on the worksheet.</param>
        /// <param name="dataToReturn"> The type of data to return. </param>
        public ApiParameters(string dashboardPath, string sheetName = "", int maximumRows = 1000, bool includeAllColumns = false, ResponseData dataToReturn = ResponseData.None)
        {
            // WaitForCapture and DataFormat are not set here and stay null unless assigned
            // afterwards.
            DashboardPath = dashboardPath;
            SheetName = sheetName;
            // The default of 1000 goes out as "maxrows=1000"; zero or a negative value is passed
            // on unchanged.
            MaxRows = maximumRows;
            IncludeAllColumns = includeAllColumns;
            // None has no case in GetTypeString, so the "type" parameter is dropped from the URL.
            DataSetToReturn = dataToReturn ;
        }
    }
}
