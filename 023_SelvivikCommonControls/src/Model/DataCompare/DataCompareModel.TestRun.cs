using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.DataCompare
{
    public partial class DataCompareModel
    {
        /// <summary>Whether the test case is the one open in its steps.</summary>
        public StateEnum State { get; set; }

        /// <summary>The source columns the test case maps (its saved source column mapping).</summary>
        public string Source_Mapping_Fields
        {
            get { return Source_Columns; }
        }

        /// <summary>The target columns the test case maps (its saved target column mapping).</summary>
        public string Target_Mapping_Fields
        {
            get { return Target_Columns; }
        }

        public string Source_Page_id { get; set; }

        public string Target_Page_id { get; set; }

        public string Source_DataSet { get; set; }

        public System.Collections.Generic.IList<string> Source_Row_Level_Security { get; set; }

        public string DBCONN_ID_One_Authentication_Type { get; set; }

        public string DBCONN_ID_Two_Authentication_Type { get; set; }

        /// <summary>
        /// True when the other test case is the same one with the same sources, queries and column mappings.
        /// </summary>
        public bool IsEqualTo(DataCompareModel other)
        {
            return other != null && other.TestCaseId == TestCaseId
                && other.Source_Path == Source_Path && other.Target_Path == Target_Path
                && other.Source_Query == Source_Query && other.Target_Query == Target_Query
                && other.Source_Columns == Source_Columns && other.Target_Columns == Target_Columns;
        }
    }
}
