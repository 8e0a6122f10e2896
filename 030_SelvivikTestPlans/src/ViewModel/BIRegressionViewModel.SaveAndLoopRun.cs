namespace Selvivik.TestPlans.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Logging;
    using Selvivik.CommonControls.Model;
    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using Telerik.Windows.Controls;

    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {

    }
}
