using System.Collections.Generic;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.DataCompare
{
    // What the target report step keeps on a test case: each side's database connection, the work
    // schemas and column mappings read for it, and how the target report is viewed.
    public partial class DataCompareModel
    {
        /// <summary>The database connection the source side reads from.</summary>
        public DBModel Source_DBCONN_ID { get; set; }

        /// <summary>The database connection the target side reads from.</summary>
        public DBModel Target_DBCONN_ID { get; set; }

        /// <summary>The key of the target connection in <see cref="Target_DB_Mappings"/>.</summary>
        public string Target_DBCONN_Id { get; set; }

        /// <summary>The kind of database each side reads (as shown in the connection list).</summary>
        public string Source_DataBase_Type { get; set; }

        public string Target_DataBase_Type { get; set; }

        /// <summary>The column mappings of the source side's connection; a field, as it is filled through <c>out</c>.</summary>
        public List<MappingModel> Source_DB_Mapping;

        /// <summary>The column mappings of the target side's connection; a field, as it is filled through <c>out</c>.</summary>
        public List<MappingModel> Target_DB_Mapping;

        /// <summary>Column mappings read so far, by connection.</summary>
        public Dictionary<string, List<MappingModel>> Source_DB_Mappings { get; set; }

        public Dictionary<string, List<MappingModel>> Target_DB_Mappings { get; set; }

        /// <summary>The work schemas offered for each side.</summary>
        public List<MappingModel> Source_WorkSchema_List { get; set; }

        public List<MappingModel> Target_WorkSchema_List { get; set; }

        /// <summary>The work schema chosen for the target side.</summary>
        public string Target_WorkSchema { get; set; }

        /// <summary>Reports the target report depends on, by name and id.</summary>
        public Dictionary<string, string> Target_Dependents { get; set; } = new Dictionary<string, string>();

        /// <summary>The test case a captured sub-report belongs to, and the sub-reports captured under this one.</summary>
        public DataCompareModel Parent_Model { get; set; }

        public DataCompareModelCollection Sub_ModelCollection { get; set; } = new DataCompareModelCollection();

        /// <summary>How the target report is viewed (embedded viewer kind).</summary>
        public string Target_Viewer_Type { get; set; }

        /// <summary>Seconds to wait for the target report to render.</summary>
        public int Target_Wait_Duration { get; set; }

        /// <summary>How the test case is edited; the advanced screen loads each side's ETL details.</summary>
        public DataCompareModes DC_Mode { get; set; }

        /// <summary>What a report run does with this test case's report (compare, copy to local, upload).</summary>
        public ExecutionSteps ExecutionSteps { get; set; } = ExecutionSteps.GetData_Compare;

        /// <summary>The target report's attributes, which the step selects or hides all at once.</summary>
        public List<DataCompareAttribute> Target_Attributes { get; set; }

        /// <summary>The ETL details of the test case, one per ETL workflow compared.</summary>
        public List<DataCompareDetail> Details { get; set; } = new List<DataCompareDetail>();

        /// <summary>Whether the source report's bookmarks are applied when it is opened.</summary>
        public bool Source_Apply_Bookmarks { get; set; }
    }
}
