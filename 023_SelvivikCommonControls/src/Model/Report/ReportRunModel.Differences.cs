using System;
using System.Data;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.Report
{
    public partial class ReportRunModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Runs the comparison's queries where its two result sets were loaded (the repository,
        /// as the duplicate check does) and keeps, for each kind, the number of rows, the rows as
        /// XML and a status: a row found only on one side, differing by key or standing twice fails;
        /// matched rows pass. A blank query counts as no rows.
        /// </summary>
        private void ExecuteDifferenceQueries(WorkschemaModel workschema)
        {
            DataTable table = RunDifferenceQuery(Only_In_Src_Query);
            ONLY_IN_SRC_Count = table.Rows.Count; ONLY_IN_SRC_Data = ConvertDatatableToXML(table); ONLY_IN_SRC_STATUS = table.Rows.Count > 0 ? EStatus.Fail : EStatus.Pass;
            table = RunDifferenceQuery(Only_In_Target_Query);
            ONLY_IN_TGT_Count = table.Rows.Count; ONLY_IN_TGT_Data = ConvertDatatableToXML(table); ONLY_IN_TGT_STATUS = table.Rows.Count > 0 ? EStatus.Fail : EStatus.Pass;
            table = RunDifferenceQuery(Data_Diff_Query);
            KEY_DATA_DIFF_Count = table.Rows.Count; KEY_DATA_DIFF_Data = ConvertDatatableToXML(table); KEY_DATA_DIFF_STATUS = table.Rows.Count > 0 ? EStatus.Fail : EStatus.Pass;
            table = RunDifferenceQuery(Matched_Data_Query);
            MATCHED_VAL_Count = table.Rows.Count; MATCHED_VAL_Data = ConvertDatatableToXML(table); MATCHED_VAL_STATUS = EStatus.Pass;
            table = RunDifferenceQuery(DuplicateQuerySource);
            DUPLICATE_SOURCE_CNT = table.Rows.Count; DUPLICATE_SOURCE_DATA = ConvertDatatableToXML(table); DUPLICATE_SOURCE_STATUS = table.Rows.Count > 0 ? EStatus.Fail : EStatus.Pass;
            table = RunDifferenceQuery(DuplicateQueryTarget);
            DUPLICATE_TARGET_CNT = table.Rows.Count; DUPLICATE_TARGET_DATA = ConvertDatatableToXML(table); DUPLICATE_TARGET_STATUS = table.Rows.Count > 0 ? EStatus.Fail : EStatus.Pass;
        }

        private DataTable RunDifferenceQuery(string sql)
        {
            if (string.IsNullOrWhiteSpace(sql))
                return new DataTable();
            DataSet ds = ExceuteQuery(Test_Plan, this, sql);
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }
    }
}
