using System;
using System.Threading.Tasks;
using Selvivik.Common.Logging;

namespace Selvivik.TestPlans.BIDataCompare
{
    /// <summary>Runs a named piece of a data-compare screen's work, logging what it does and any failure.</summary>
    public static class TaskManager
    {
        /// <summary>True when the work ended without an error.</summary>
        public static async Task<bool> StartTaskAsync(string name, Func<Task> work)
        {
            Logger4Net.Write(LogLevel.Info, name);
            try
            {
                await work();
                return true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return false;
            }
        }
    }
}
