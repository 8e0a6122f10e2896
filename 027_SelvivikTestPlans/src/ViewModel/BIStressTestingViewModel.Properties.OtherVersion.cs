using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Selvivik.Common.Behaviors;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Entities;
using PageParameters = Selvivik.Entities.PageParameters;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Undoes the subscriptions of the handlers set aside with InitializeData.
        /// </summary>
        private void UnInitializeOtherVersionData()
        {
            EventsHandler.OnChanged -= EventsHandler_OnChanged;
            EventsHandler.OnRefreshParameters -= EventsHandler_OnRefreshParameters;
            EventsHandler.OnAddTestCase -= EventsHandler_OnAddTestCase;
            EventsHandler.OnSearchTestCase -= EventsHandler_OnSearchTestCase;
            EventsHandler.OnImportTestCase -= EventsHandler_OnImportTestCase;
            EventsHandler.OnExportTestCase -= EventsHandler_OnExportTestCase;
        }

        /// <summary>
        /// Adds the dashboards of the plan's connection.
        /// </summary>
        private void EventsHandler_OnAddTestCase(object sender, CommonEventArgs e)
        {
            if (IsThisPlanInSelectedTab(e))
            {
                ApplicationDispatcher.Instance.Dispatch(() => AddButtonFunction(BIModel));
            }
        }

        private void EventsHandler_OnSearchTestCase(object sender, CommonEventArgs e)
        {
            if (IsThisPlanInSelectedTab(e))
            {
                ApplicationDispatcher.Instance.Dispatch(Search_Tableau);
            }
        }

        private void EventsHandler_OnImportTestCase(object sender, CommonEventArgs e)
        {
            if (IsThisPlanInSelectedTab(e))
            {
                ApplicationDispatcher.Instance.Dispatch(Import_URLsFromText);
            }
        }

        private void EventsHandler_OnExportTestCase(object sender, CommonEventArgs e)
        {
            if (IsThisPlanInSelectedTab(e))
            {
                ApplicationDispatcher.Instance.Dispatch(() => ExportDashboard(null));
            }
        }
    }
}
