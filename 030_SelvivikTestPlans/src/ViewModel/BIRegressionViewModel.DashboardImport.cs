using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Threading;

using Microsoft.Win32;

using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;

using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Common.Configuration;

using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{

    public partial class BIRegressionViewModel : Selvivik.Lib.SchedulerViewModelBase, IDisposable
    {
    }
}
