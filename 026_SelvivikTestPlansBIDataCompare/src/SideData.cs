using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Data.Helper;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>
    /// A side of a test case as its main table takes it: a report read by the report steps through
    /// the connection's own BI client (as the plan's Run reads it) when the automation server gives
    /// them nothing, the columns of a side's rows, and the rows' columns under those columns' names.
    /// </summary>
    public static class SideData
    {
        /// <summary>
        /// Exports the side's report from its connection in the test case's format into the side's
        /// data, once the connection's session is open (signing in where needed); for the DATA
        /// format the side's columns become those of the rows read. False (nothing read) for a side
        /// with no report path or whose session does not open.
        /// </summary>
        public static async Task<bool> ReadReport(DataCompareModel report, bool source, int timeOut)
        {
            BIModel connection = source ? report.BICONN_ID_ONE : report.BICONN_ID_TWO;
            string path = source ? report.Source_Path : report.Target_Path;
            if (string.IsNullOrEmpty(path) || !await BIOperationsManager.Instance.CheckConnectionSession(connection.BI_Type.softwareType, new List<BIModel> { connection }, timeOut))
            {
                return false;
            }
            byte[] data = Export(report, source, timeOut);
            if (source)
                report.Source_Data = data;
            else
                report.Target_Data = data;
            if (report.DefaultFormat.ToUpper().Equals("DATA"))
            {
                int rows = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["MaxRowsCount"].ToString(), out rows);
                MappingColumnCollection columns = Columns(ByteDataHelper.ReadToDataTable(data, rows, true, false, ".csv"));
                if (source)
                    report.Source_ColumnMapping_Col = columns;
                else
                    report.Target_ColumnMapping_Col = columns;
            }
            return true;
        }

        /// <summary>
        /// The side's report exported from its connection in the test case's format, its parameters
        /// added to the address; the connection's session is the caller's to open.
        /// </summary>
        public static byte[] Export(DataCompareModel report, bool source, int timeOut)
        {
            BIModel connection = source ? report.BICONN_ID_ONE : report.BICONN_ID_TWO;
            string parameters = source ? report.Source_Parameters : report.Target_Parameters;
            string url = DataCompareLib.Instance.GetUrl(connection, source ? report.Source_Path : report.Target_Path, report.DefaultFormat);
            if (!string.IsNullOrEmpty(parameters))
            {
                url = url + "&" + parameters;
            }
            return Cookie_Container.Download11GFileBytes(url, connection.Cookie, timeOut, connection, connection.ModelType);
        }

        /// <summary>
        /// The columns of the rows, each under the work-table name the main table gives it (unique
        /// among them, as MappingColumn.GetUpdatedColumn makes it), held as text.
        /// </summary>
        public static MappingColumnCollection Columns(DataTable table)
        {
            MappingColumnCollection columns = new MappingColumnCollection();
            foreach (DataColumn column in table.Columns)
            {
                MappingColumn mapped = new MappingColumn { Column_Name = column.ColumnName, Col_Index = columns.Count, DataType = "STRING", Column_Format = "NONE" };
                mapped.Column_Name_Mod = mapped.GetUpdatedColumn(column.ColumnName, columns.Select(c => c.Column_Name_Mod).ToList());
                columns.Add(mapped);
            }
            return columns;
        }

        /// <summary>
        /// Renames the rows' columns to the names the side's columns give them (Column_Name_Mod), the
        /// names its main table is made with; a column the list lacks keeps its name.
        /// </summary>
        public static void NameAsMapped(DataTable table, MappingColumnCollection columns)
        {
            foreach (DataColumn column in table.Columns)
            {
                MappingColumn mapped = columns.FirstOrDefault(c => c.Column_Name == column.ColumnName);
                if (mapped != null && !string.IsNullOrEmpty(mapped.Column_Name_Mod))
                {
                    column.ColumnName = mapped.Column_Name_Mod;
                }
            }
        }
    }
}
