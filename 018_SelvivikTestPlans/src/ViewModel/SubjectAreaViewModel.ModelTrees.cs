/*
 * Loads saved subject-area benchmark results for the BI user held in the current step's parameters
 * and stores them back there. It then exposes the distinct BI connection mappings and preselects
 * the first one.
 */
#region NameSpaces

using System;
using System.Linq;
using System.Threading.Tasks;

using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.SubjectArea;

using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;

#endregion

namespace Selvivik.TestPlans.ViewModel
{
    public partial class SubjectAreaViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Loads the saved benchmark data and the BI connections.
        /// </summary>
        private async Task LoadBIModelsAndDatabaseTreesAsync()
        {
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Loading test case details.");
                Is_BusyModel.ChangeMessage("Loading test case details.. Please wait...");

                // The cast fails for a non-BIModel value, and the catch below logs that failure.
                BIModel bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
                SubjectAreaRunItemCollection benchmark_data = DBHelper.LoadSubjectAreaBenchmarkData(bi_model, Test_Plan);

                CurrentStep.Parameters.SetParameterValue(ConstantNames.SavedBenchmarkData, benchmark_data);

                // Rows sharing a mapping collapse, so three rows over two mappings yield two
                // connections.
                var bi_connections = benchmark_data.Select(r => r.BI_Model.Mapping).Distinct().ToList();

                BIConnections = bi_connections;
                // With no benchmark rows this is the default value, so nothing is selected.
                SelectedBIConnection = BIConnections.FirstOrDefault();
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so on failure BIConnections keeps its earlier
                // value.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
