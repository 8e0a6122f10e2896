using Selvivik.Common;
using Selvivik.Data;
using Selvivik.CommonControls.Model.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Selvivik.Entities;
using Selvivik.Common.Configuration;
using Selvivik.Lib;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Threading;
using Selvivik.Common.Command;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Telerik.Windows.Controls.Charting;
using Selvivik.Common.Events;
using Selvivik.Controls.Service.Network;
using Selvivik.CommonControls.Views;
using System.IO;
using Telerik.Windows.Controls;
using System.Security.AccessControl;
using System.Windows.Media.Imaging;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Selvivik.Common.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        public Telerik.Windows.Controls.DelegateCommand NavigationCommand
        {
            get
            {
                if (_navigationCommand == null)
                {
                    _navigationCommand = new Telerik.Windows.Controls.DelegateCommand(NavigationAction);
                }
                return _navigationCommand;
            }
        }
    }
}
