/*
 * Loads reports for a dropped model, builds them into a collection off the calling method, adds it
 * to the view model and notifies bindings. It can benchmark them, then marks the test plan unsaved
 * and saves the collection on the thread pool. Errors are logged and state is always reset through
 * the dispatcher.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Selvivik.Common;
using Selvivik.Lib;
using Selvivik.Entities;
using Selvivik.Common.Configuration;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Data;
using Selvivik.Common.Asynchronous;
using Selvivik.Common.Behaviors;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {

        #region Physical Queries

        public async void DragDropAsync(object sender, BIModel model)
        {
            BIModel localModel = model;
            PhysicalQueryModelCollection _collection;
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            // Deferred so AddReportsToCollection runs when AsyncDataManager.ExecuteAction invokes
            // it, not here.
            Func<PhysicalQueryModelCollection> action = () =>
            {
                return AddReportsToCollection(localModel);
            };
            try
            {
                ConfigurationHelper.SetCultureSettings();
                popup = true;
                Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Debug, string.Format("Dragged - {0}", localModel.Name));
                _collection = await AsyncDataManager.ExecuteAction(action);
                PhyQuery_ModelCollection.Add(_collection);
                OnPropertyChanged(() => PhyQuery_ModelCollection);
                if (TreeModelData.Instance.AutoBenchmarkOrVerify == true)
                {
                    // Awaited before the save, so the saved list follows any benchmark run.
                    await BenchmarkSelectedModels(_collection.ToList(), true);
                }
                this.TestPlan.Has_UnsavedData = true;
                // ToList hands the save a fixed snapshot of the collection.
                await Task.Run(() => SaveReportsCollection(_collection.ToList()));
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation adds a warning naming the test plan; other failures only log the
                // exception.
                Logger4Net.Write(LogLevel.Warn, String.Format("{0} Test Plan Execution Aborted", this.TestPlan.Name));
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            catch (Exception ex)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(ex);
            }
            finally
            {

                // Runs whether loading succeeded, was cancelled or failed.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    ResetState();
                });
            }
        }
        #endregion


    }
}
