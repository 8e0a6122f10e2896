/*
 * Collects the dashboard pages under a BI model and then saves them, running both steps on
 * thread-pool tasks.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Data;
using Selvivik.CommonControls;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Windows.Controls;
using Selvivik.Common.Logging;
using BusinessObjects.DSWS.Session;
using Selvivik.Common;
using Selvivik.Common.Security;
using Selvivik.Common.Behaviors;
using System.Security.Cryptography.X509Certificates;
using Selvivik.Lib;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Data;
using System.Windows.Media.Effects;
using Selvivik.Common.Helper;
using System.Linq.Expressions;
using Selvivik.TestPlans.Data;
using Selvivik.Entities;
using Selvivik.Common.Configuration;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase,IDisposable
    {

        /// <summary>
        /// Saving starts only after AddDashboards has walked the whole model tree. The method is
        /// async void, so callers cannot await it and do not see exceptions thrown after its first
        /// await.
        /// </summary>
        private async void LoadBIAccounts(BIModel model)
        {
            var dashboardsCollection = await Task.Run(() => AddDashboards(model));
            // ToList takes a snapshot of the collection, and SaveDashboardCollection receives that
            // list.
            await Task.Run(() => SaveDashboardCollection(dashboardsCollection.ToList()));
          
        }
    }
}
