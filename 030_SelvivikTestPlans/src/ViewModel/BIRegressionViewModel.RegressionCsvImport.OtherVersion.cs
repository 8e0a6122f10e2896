/*
 * Asks the user for a single CSV file and, if one is chosen, opens a query option dialog titled
 * "Attributes for regression" and reads its result string into regressionDetails. Before the file
 * choice, it prepares empty lists of BI models and a lineCount counter. It also defines an alert
 * action that reports the line count, logs it at Error level and turns off the busy indicator.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Selvivik.Entities;
using Selvivik.Lib.ApplicationDialog;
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
        private async void LoadRegressionDialogCommand ()
        {
             
            OpenFileDialog ofd = new OpenFileDialog();
            // Only one file can be picked, and the filter lists CSV files only.
            ofd.Multiselect = false;
            ofd.Filter = "CSV Files | *.csv";
            // ShowDialog returns true only when the user confirms a file; cancelling skips the
            // regression dialog entirely.
            var result = ofd.ShowDialog();
            string[] regressionDetails;
            List<BIModel> standardReportEntities = new List<BIModel>();
            List<BIModel> excludedFiles1 = new List<BIModel>();
            List<BIModel> DataExtractionModels = new List<BIModel>();
            List<BIModel> FolderTraversalModels = new List<BIModel>();
            List<BIModel> ProceduralModels = new List<BIModel>();
            List<BIModel> DataValidationModels = new List<BIModel>();
            int lineCount = 0;
            // When invoked, this shows the message for code "0xBIV031" formatted with the current
            // lineCount, logs the same text and clears the busy indicator.
            Action lineCountAlert = () =>
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031").ToString(), lineCount),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.Write(LogLevel.Error, string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031").ToString(), lineCount).ToString());
                Is_BusyModel.SetBusyIndicator(false);
            };
            if (result == true)
            {

                QueryOptionDialog regressionDialog = new QueryOptionDialog("Attributes for regression");
                // The regression dialog is awaited, so the UI thread stays free while the user
                // answers it.
                bool? updateSource = (await regressionDialog.ShowAsync());
                bool skipStandardTestPlanValidation = true;
                if ((bool)updateSource)
                {
                    skipStandardTestPlanValidation = true;
                }
                // The dialog's result strings are read after it closes, whatever the user
                // answered.
                regressionDetails = regressionDialog.ResultString();
            }
        }
    }
}
