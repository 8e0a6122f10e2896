/*
 * Saves the data-compare test case by raising a save event that carries the current model, and
 * then clears the view model's data. The save happens only on a client instance. Whatever the
 * outcome, the busy indicator and the busy cursor are then turned off.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Selvivik.Common;
using Newtonsoft.Json;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Microsoft.SqlServer.Server;
using System.Diagnostics.Eventing;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.PowerBI;
using System.Windows.Markup;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    // ReSharper disable once RedundantNameQualifier
    // ReSharper disable once PartialTypeWithSinglePart
    /// <summary>
    /// Defines the <see cref="TargetReportViewModel" />.
    /// </summary>
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Run Selected TCs

        #endregion

        #region | Save TestPlanAttributes & and Files |

        /// <summary>
        /// The SaveCollectionToDb.
        /// </summary>
        public async void SaveCollectionToDb()
        {
            try
            {
                // On a server instance nothing is raised or cleared, and only the finally block
                // runs.
                if (GlobalSharedData.Instance.IsServer == false)
                {
                    EventsHandler.RaiseOnDCTCSave(Test_Plan, new CommonEventArgs { Data = DataCompare_Model});
                    // This runs only after the save event has been raised; if raising throws, the
                    // data is left in place.
                    UnInitializeData();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged rather than rethrown, so callers see no failure.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // This sits in finally so the busy states are reset on success, on exception and
                // on the server path.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs { Data = Test_Plan, IsBusy = false });
            }
        }


        #endregion
    }
}
