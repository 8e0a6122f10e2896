/*
 * Lets the user edit a report's Tableau parameters in a modal dialog and stores the accepted
 * values back on the report model. The method shows a busy indicator, finds the report model
 * behind the command parameter and builds the report path. It then opens the dialog and, only if
 * the user accepts it, writes the result back to the model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Report;
using Selvivik.CommonControls.Views;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Threading.Tasks;
using Selvivik.TestPlans.Views;
using Telerik.Windows.Controls;
using System.Windows;
using Selvivik.Controls;
using Newtonsoft.Json;
using System.Security;
using System.Diagnostics.Eventing.Reader;
using Selvivik.CommonControls;
using BusinessObjects.DSWS.Session;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        #region Loader Icon
        /// <summary>
        /// Despite being async, it awaits nothing, so it runs start to finish on the calling
        /// thread, and ShowDialog blocks until the window closes.
        /// </summary>
        private async void LoadAllReports( object param)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                if (param != null)
                {
                    var reportModel = new ReportModel();
                    // A ReportModel is edited directly; a ReportRunModel is unwrapped to its
                    // Model. Any other type leaves the new empty ReportModel in place.
                    if (param is ReportModel)
                    {
                        reportModel = param as ReportModel;
                    }
                    else if (param is ReportRunModel)
                    {
                        ReportRunModel model = param as ReportRunModel;
                        reportModel = model.Model;
                    }
                    if (reportModel.ParametersCollection == null)
                    {
                        // The dialog is built from this list, so a null collection is replaced
                        // with an empty one first.
                        reportModel.ParametersCollection = new List<TableauParameter>();
                    }
                    var reportpath = reportModel.ReportPath;
                    if (reportModel.ModelType == BIModelType.TableauWorkbook)
                    {
                        // Workbook paths get a trailing slash; for example "Sales" becomes
                        // "Sales/", while other model types pass the path unchanged.
                        reportpath = reportModel.ReportPath + "/";
                    }
                    var biModel = GetBiModelForCapture(reportModel);
                    // The dialog gets its own collection, so adding or removing items there leaves
                    // the model's list alone until the result is written back.
                    var reportParametersWindow = new TableauParametersWindow(new ObservableCollection<TableauParameter>(reportModel.ParametersCollection), biModel, reportpath);

                    reportParametersWindow.ShowDialog();
                    // Cancelling or closing the window leaves a false or null DialogResult, and
                    // the model keeps its old parameters.
                    if (reportParametersWindow.DialogResult.HasValue && reportParametersWindow.DialogResult.HasValue && reportParametersWindow.DialogResult.Value)
                    {
                        var parameters = reportParametersWindow.GetParametersCollection();
                        if (parameters != null)
                        {
                            reportModel.ParametersCollection = parameters.ToList();
                            if (param is ReportModel)
                            {
                                // Set Perameters collection to individual models
                                foreach (var model in reportModel.SheetModelCollection)
                                {
                                    // Sheets get only the selected parameters, while the report
                                    // keeps all of them; a ReportRunModel's sheets are not
                                    // touched.
                                    model.ParametersCollection = parameters.Where(p => p.Selected).ToList();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so a failure leaves the model partly updated
                // at most.
                Logger4Net.WriteException(e);
            }
            finally
            {
                // Runs on every path, so the indicator is always cleared.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        #endregion

        #region AddReportsToCollection
        #endregion AddReportsToCollection
    }
}
