/*
 * Shows the text held in _message as a modal Telerik alert with the header "Alert", owned by the
 * application's main window.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIUpgradeViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Reads _message when called, so callers set that field first; setting Owner ties the
        /// dialog to the main window.
        /// </summary>
        private void ShowAlertMessage()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = _message,
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }
    }
}
