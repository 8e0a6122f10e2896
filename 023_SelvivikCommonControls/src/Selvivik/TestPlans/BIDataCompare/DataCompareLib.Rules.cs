using System.Collections.Generic;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare
{
    public sealed partial class DataCompareLib
    {
        /// <summary>
        /// Creates the work table for a worksheet job's source data and fills it, as for the
        /// source report of a data compare; returns the table's column names.
        /// </summary>
        public List<string> CreateMainTable(DataJob job, MappingColumnCollection columnCollection, string table_name, int testPlan_Id, int testCase_Id)
        {
            DataCompareModel source = new DataCompareModel { Source_DataTable = job.Source_DataTable };
            return CreateMainTable(source, columnCollection, table_name, DataCompareModelType.SourceReport, testPlan_Id, testCase_Id);
        }
    }
}
