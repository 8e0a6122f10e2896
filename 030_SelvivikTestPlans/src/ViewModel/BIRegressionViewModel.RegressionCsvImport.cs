using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Selvivik.Entities;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using Selvivik.Lib;
using Telerik.Windows.Data;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase,  IDisposable
    {
    }
}
