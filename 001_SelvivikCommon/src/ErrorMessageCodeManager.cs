using System.Collections.Generic;
using System.Data;

namespace Selvivik.Common
{
    /// <summary>
    /// The metadata tables kept in memory when metadata caching is on; the main table is the
    /// first of them, with the rows of every table after it merged in.
    /// </summary>
    public class ErrorMessageCodeManager
    {
        public static ErrorMessageCodeManager Instance { get; } = new ErrorMessageCodeManager();

        public List<DataTable> DataTables { get; } = new List<DataTable>();

        public DataTable GetMainDataTable()
        {
            DataTable main = DataTables[0].Copy();
            for (int i = 1; i < DataTables.Count; i++)
            {
                main.Merge(DataTables[i]);
            }
            return main;
        }
    }
}
