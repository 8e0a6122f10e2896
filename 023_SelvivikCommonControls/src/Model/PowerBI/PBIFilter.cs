using System.Data;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// One filter read from a visual: its name, the table it filters and the values the filter
    /// query returned.
    /// </summary>
    public class PBIFilter
    {
        public PBIFilter()
        {
        }

        public PBIFilter(string filterName, DataTable queryResults, string tableName)
        {
            Filter_Name = filterName;
            Query_Results = queryResults;
            Table_Name = tableName;
        }

        public string Filter_Name { get; set; }
        public DataTable Query_Results { get; set; }
        public string Table_Name { get; set; }
        public string FilterTableName { get { return Table_Name; } }
    }
}
