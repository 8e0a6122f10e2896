using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans.BIDataCompare.Data;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Telerik.Windows.Controls;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
   

    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {

        




    }
}
