#region Namespaces.
using Selvivik.CommonControls.Model.Performance;
using Selvivik.CommonControls.Views;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIPerformance.Data;
using Selvivik.TestPlans.BIPerformance.Views;
using System;
using System.Linq;
using System.ComponentModel;
using System.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Selvivik.TestPlans.BIPerformance.ViewModel;
using Telerik.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using Selvivik.CommonControls.Model;
using System.Threading;
using System.Windows.Interactivity;
using Selvivik.ArchitectedInterfaces;
using System.Windows.Controls.Primitives;
using Selvivik.CommonControls;
using Selvivik.Controls.Browser;
#endregion
namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    /// <summary>
    /// Represents VeiwModel class for Import screen control
    /// </summary>
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Events.
        #endregion
        #region Methods.
        /// <summary>
        /// Load the Dashboards.
        /// </summary>

        #endregion
        
    }
}
