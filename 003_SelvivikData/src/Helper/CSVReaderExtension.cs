/*
 * Extension methods that parse a CSV string through CSVReader, returning either one row as a list
 * of objects or a whole DataTable with an optional header row, both limited by the MaxRowsCount
 * setting.
 */
using System.Collections.Generic;
using System.Data;
using Selvivik.Data.Helper;
using Selvivik.Common;


namespace Selvivik.Data.Helper
{
    public static class CSVReaderExtension
    {
        public static List<object> ReadCSVLine(this string input)
        {
            int rowCount = 0;
            // A MaxRowsCount value that is not an integer leaves rowCount at 0.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rowCount);
            using (CSVReader csvreader = new CSVReader(input, rowCount))
            {
                return csvreader.ReadRow();
            }
        }

        public static DataTable ReadCSVTable(this string input, bool headerRow)
        {
            int rowCount = 0;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rowCount);
            using (CSVReader csvreader = new CSVReader(input, rowCount))
            {
                return csvreader.CreateDataTable(headerRow);
            }
        }
    }
}
