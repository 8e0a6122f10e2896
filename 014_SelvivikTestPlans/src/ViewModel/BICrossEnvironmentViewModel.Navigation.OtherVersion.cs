/*
 * Handles the wizard's Next, Back and Close commands, showing a busy indicator while one runs. Any
 * exception is logged instead of leaving the async void handler.
 */
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;

using Selvivik.TestPlans.Data;
using Microsoft.Expression.Interactivity.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.ViewModel;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel: SchedulerViewModelBase
    {
        protected async override void Navigate(object item)
        {
            Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
            try
            {
                string command = item as string;
                switch (command)
                {
                    case "Next":
                        // Only a new plan takes its BI model here, before ProcessNextClick runs.
                        // It gets the first entry of BICollection that nx lets through, or null
                        // when none does.
                        if (TestPlan.IsNew)
                        {
                            Settings.BIModel = BICollection.Where(nx).FirstOrDefault();
                        }
                        await ProcessNextClick();
                        break;
                    case "Back":
                        // Back passes ny to the dispatcher instead of calling it directly.
                        ApplicationDispatcher.Instance.Dispatch(ny);
                        break;
                    // Close, any other string and a non-string item do nothing here.
                    case "Close":
                        break;
                }
            }
            catch (System.Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The indicator stays up while a load is still flagged, so a load that outlasts
                // this call keeps it shown.
                if (!Is_BusyModel.IsStillLoadingData)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }
    }
}
