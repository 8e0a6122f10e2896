/*
 * Moves the BI regression view forward one step by running SaveAction, persisting the test plan
 * settings, reloading statistics, then marking the selected progress item initialized and
 * republishing the dashboard collection through the dispatcher. A busy indicator covers the
 * awaited work. Errors are logged instead of rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Telerik.Windows.Controls;

using Selvivik.Lib;

using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;

using Selvivik.CommonControls.Model.Dashboard;

using Selvivik.Data;

using Selvivik.Entities;


namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// Represents a class that is responsible for performing BI regression testing.
    /// This class inherits from the SchedulerViewModelBase class and implements the IDisposable interface.
    /// </summary>
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {

        #region protected methods

        #region async method
        /// <summary>
        /// Asynchronously navigates to the next step.
        /// </summary>
        protected async Task NextBenchmark()
        {
            try
            {
                // When SaveAction returns false nothing else runs, though the finally block still
                // clears the busy indicator.
                if (SaveAction())
                {
                    Is_BusyModel.SetBusyIndicator(true, "Navigating ...");

                    await SaveTestPlanSettings();

                    await LoadStatistics();

                    // The dashboard update is queued through ApplicationDispatcher only after both
                    // awaited calls have finished.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        DashboardModelCollection collection = this.DashboardCollection;

                        SelectedProgressItem.Isinitialized = true;

                        DashboardCollection = collection;

                        // The notification is raised explicitly because the collection is assigned
                        // back as the same reference it already held.
                        OnPropertyChanged(() => this.DashboardCollection);

                        DashboardCollection = collection;
                    });
                }
            }
            catch (Exception ex)
            {
                // Exceptions from saving or loading are logged and swallowed here, so callers
                // awaiting this method do not see them.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }







        #endregion async method

        #endregion protected methods
    }
}
