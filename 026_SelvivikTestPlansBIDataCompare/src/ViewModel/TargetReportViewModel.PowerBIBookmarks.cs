/*
 * Captures the bookmarks of a Power BI report. It builds a snapshot report object for the dragged
 * model and attaches the matching connection instance. It then checks that connection's session
 * and generates the bookmarks, alerting on a general message or on a bookmark message when the
 * status is not Passed. The busy indicator and busy cursor are set before the work and cleared in
 * finally on every path.
 */
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    ///<summary>
    ///Class to handle the target report functionality
    /// </summary>
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Internal Methods


        #endregion

        #region Private Method(s)


        #endregion

        #region Private Methods

        /// <summary>
        /// Captures the bookmarks of the given power bi report
        /// </summary>
        /// <param name="bimodel">Bimodel of the power bi report</param>
        private async Task Bookmarks_Powerbi(BIModel bimodel)
        {
            try
            {
                PBIReport report = new PBIReport(bimodel)
                {
                    TestPlan = Test_Plan,
                    DraggedBIModel = bimodel,
                    Data_ResultSet = PBIResultDataType.Snapshot,
                    DatasetId = bimodel.DataSetId,
                    UsersRoleList = Target_UserandRoles,
                };
                // When the Id matches neither connection, report.BIModel keeps whatever the
                // PBIReport constructor gave it.
                if (bimodel.Id.Equals(BIModel_One.Id))
                {
                    report.BIModel = BIModel_One;
                }
                else if (bimodel.Id.Equals(BIModel_Two.Id))
                {
                    report.BIModel = BIModel_Two;
                }
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                // The returned bool is not read, so bookmark generation goes ahead whatever the
                // check gives.
                await CheckConnectionSession(report.BIModel.BI_Type.softwareType, new List<BIModel>() { report.BIModel }.ToList());
                Is_BusyModel.SetBusyIndicator(true, "Capturing Bookmark...");
                Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                // Cleared so that a non-empty Message afterwards can only come from this
                // generation.
                report.Message = string.Empty;
                // The argument true is passed through to the bookmark list load, run on a worker
                // thread.
                await report.Generate_Bookmarks();
                // A general message ends the method after its alert, and the bookmark status is
                // then not checked.
                if (!string.IsNullOrEmpty(report.Message))
                {
                    RadWindow.Alert(new DialogParameters { Header = "Alert", Content = report.Message, Owner = Application.Current.MainWindow });
                    return;
                }
                if (!report.Bookmark_status.Equals(RunStatus.Passed))
                {
                    // A whitespace-only message shows no alert; a null bookmarkMessage throws here
                    // and is logged by the catch.
                    if (!string.IsNullOrEmpty(report.bookmarkMessage.Trim()))
                    {
                        RadWindow.Alert(new DialogParameters { Header = "Alert", Content = report.bookmarkMessage, Owner = Application.Current.MainWindow });
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, with no alert to the user.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs after the early return and after any exception, so the screen is never left
                // busy.
                Is_BusyModel.SetBusyIndicator(false);
                Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        #endregion

    }
}
