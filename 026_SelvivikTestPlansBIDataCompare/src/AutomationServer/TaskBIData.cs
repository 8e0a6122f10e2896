using System;
using System.Data;
using Selvivik.CommonControls.Model.DataCompare;

namespace Selvivik.AutomationServer.Tasks
{
    /// <summary>
    /// The automation server's query runner for data compares. The server is not part of this
    /// program, so its calls fail as an unreachable server does.
    /// </summary>
    public static class TaskBIData
    {
        public static DataSet ExecuteQuery4Datacompare(DataCompareModel model, string sql, string side, bool option)
        {
            throw new InvalidOperationException("The automation server is not reachable.");
        }
    }
}
