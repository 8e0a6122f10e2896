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







        #endregion async method

        #endregion protected methods
    }
}
