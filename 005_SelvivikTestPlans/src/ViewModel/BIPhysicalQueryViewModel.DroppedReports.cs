using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// The test case of a catalog report dropped on the plan, run under the dropped item's user
        /// (or the plan's connection when that user is not among the connection's users).
        /// </summary>
        private PhysicalQueryModelCollection AddReportsToCollection(BIModel model)
        {
            var report = new PhysicalQueryModel
            {
                ReportPath = model.Paths,
                Name = model.Name,
                UserCollection = TreeModelData.Instance.GetUserCollection(model.Mapping)
            };
            report.BIModel = report.UserCollection.Where(u => u.ActualUserName == model.ActualUserName).FirstOrDefault() ?? BIModel;
            return new PhysicalQueryModelCollection(report);
        }
    }
}
