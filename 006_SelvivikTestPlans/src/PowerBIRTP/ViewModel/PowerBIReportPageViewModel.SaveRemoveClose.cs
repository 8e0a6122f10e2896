/*
 * Backs three view-model actions for the Power BI report page. The save and remove handlers
 * forward straight to SaveReportsCollection and RemoveAction, adding no logic of their own. The
 * close action looks up a coded message from the global shared data, shows it in a Telerik alert
 * owned by the main window, then logs the same text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Controls.HeadlessBrowser;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.PowerBIRTP.Views;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Application = System.Windows.Application;
using Selvivik.Controls.EdgeBrowser;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class PowerBIReportPageViewModel : SchedulerViewModelBase, IViewModel
    {
        private void Save_Reports_Collection()
        {
            SaveReportsCollection();
        }
        private void Remove_Selected_Evidences()
        {
            // RemoveAction receives null as its argument, so any handling of a missing argument is
            // decided inside RemoveAction.
            RemoveAction(null);
        }
        /// <summary>
        /// Static, so it reads no instance state; it relies only on GlobalSharedData and
        /// Application.Current.
        /// </summary>
        private static void CloseAction()
        {
            var dbx = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV271");
            // The 350 MaxWidth with wrapping keeps long messages from stretching the dialog
            // sideways.
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = dbx.ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            // The log entry repeats exactly the text shown in the alert, at Info level.
            Logger4Net.Write(LogLevel.Info, dbx.ToString());
        }
    }
}
