using System.Collections.Generic;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;

namespace Selvivik.Entities
{
    /// <summary>
    /// What the data-compare steps share across their view models: whether test cases are being
    /// run in bulk (the ETL connections are then taken from the mappings kept per database
    /// connection id instead of being read again) and the log of what a step loaded.
    /// </summary>
    public partial class SelvivikViewModelBase
    {
        public static bool isBulkExec;

        public static Dictionary<int, List<MappingModel>> SourceEtlmapping = new Dictionary<int, List<MappingModel>>();

        public static void ThrowHelpOutput(string message, LogLevel level)
        {
            Logger4Net.Write(level, message);
        }
    }
}
