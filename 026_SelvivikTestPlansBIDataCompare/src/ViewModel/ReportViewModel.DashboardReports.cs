/*
 * Two private async helpers for the report comparison. ExtractDashboardReportsSource turns the
 * source name into an escaped dashboard path on a clone of the first connection's model and has
 * BIServiceContext fill that model's children. Each child report becomes a DataCompareModel that
 * describes the target side. Any exception is logged and shown in an alert, and whatever was
 * collected is returned. IsConntectionValid picks a session check by BI product and reports
 * whether the given users are logged in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common.Behaviors;
using Selvivik.Entities;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Selvivik.Data;
using Selvivik.TestPlans.BIDataCompare.Views;
using Selvivik.Common;
using Selvivik.Lib;
using Selvivik.Common.Events;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    /// <summary>
    /// ViewModel class for Report Behavior of Compare
    /// </summary>
    public partial class ReportViewModel : Selvivik.Entities.SelvivikViewModelBase, IViewModel
    {
        #region private/public methods

        /// <summary>
        /// To Extract Source Report List
        /// </summary>
        /// <param name="reportModel"></param>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<DataCompareModelCollection> ExtractDashboardReportsSource(DataCompareModel reportModel)
        {
            var modelCollection = new DataCompareModelCollection();
            try
            {
                // Works on the result of Clone rather than BICONN_ID_ONE itself, then clears its
                // children and gives it the source name and the path built below.
                BIModel model = reportModel.BICONN_ID_ONE.Clone() as BIModel;
                model.Children.Clear();
                model.Name = reportModel.Source_Name;
                string srcPath = string.Empty;
                var srcName = reportModel.Source_Name;
                // Backslashes are doubled before slashes are escaped, because the reverse order
                // would double the backslash that escapes a slash: "A/B\C" becomes "A/B\\C" and
                // then "A\/B\\C".
                if (srcName.Contains("\\"))
                {
                    srcName = srcName.Replace("\\", "\\\\");
                }
                if (srcName.Contains("/"))
                {
                    srcName = srcName.Replace("/", "\\/");
                }
                // The escaped name stays local, so the caller's model keeps its original name.
                // Joins the dashboard and name with exactly one separator: "Sales/" and "Q1" give
                // "Sales/Q1", and "Sales" and "Q1" also give "Sales/Q1".
                if (reportModel.Source_Dashboard.EndsWith("/"))
                {
                    srcPath = reportModel.Source_Dashboard + srcName;
                }
                else
                {
                    srcPath = reportModel.Source_Dashboard + "/" + srcName;
                }
                model.Paths = srcPath;

                // The children were cleared above, so this always holds here and the report list
                // is always fetched into model.Children.
                if (model.Children.Count <= 0)
                    BIServiceContext.Instance.ExtractDashboardReportList(model);

                // With no children found, the empty collection is returned.
                if (model.HasChildren)
                {
                    foreach (var loopModel in model.Children)
                    {
                        // Each child report fills the Target fields, but keeps the source
                        // dashboard and source parameters.
                        DataCompareModel modelNew = new DataCompareModel
                            {
                                Target_Path = loopModel.Paths,
                                Target_Name = loopModel.Name,
                                Target_Dashboard = reportModel.Source_Dashboard,
                                Model_type = loopModel.ModelType,
                                BICONN_ID_TWO = model,
                                Target_Parameters = reportModel.Source_Parameters
                            };
                        var modelTarget = modelNew;
                        var modelTargetCollection = modelNew.UserCollection_Two;
                        // Overwrites the BICONN_ID_TWO set in the initializer with the
                        // UserCollection_Two entry whose ActualUserName matches the extraction
                        // model, or null when none matches.
                        modelTarget.BICONN_ID_TWO = modelTargetCollection.Where(u => { return u.ActualUserName == model.ActualUserName; }).FirstOrDefault();

                        modelCollection.Add(modelNew);
                    }
                }
            }
            catch (Exception exception)
            {
                // Logging and the alert both run through the application dispatcher, since the
                // alert builds a TextBlock and is owned by the main window.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Selvivik.Common.Logging.Logger4Net.WriteException(exception);
                    DialogParameters param = new DialogParameters();
                    param.Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = exception.Message.ToString() };
                    param.Header = "Alert";
                    param.Owner = Application.Current.MainWindow;
                    RadWindow.Alert(param);
                });
            }
            // After a failure this is empty or holds only the models added before the exception.
            return modelCollection;
        }

        /// <summary>
        /// Starts from true, so a BISoftware value with no case here counts as logged in. For
        /// OBIEE, user cookies using Settings.TimeOut are created only after the session check
        /// succeeds. Power BI looks at the first user only: it tries the token check first and
        /// calls CheckConnection only when the token is not alive, and an empty list throws at
        /// index 0.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> IsConntectionValid(BISoftware biConnectionType, List<BIModel> connectionUsers)
        {
            bool loggedIn = true;
            switch (biConnectionType)
            {
                case BISoftware.OBIEE:
                    {
                        loggedIn = await BIServiceContext.Instance.CheckBISession(connectionUsers);
                        if (loggedIn)
                        {
                            await Selvivik.Entities.Cookie_Container.CreateUsersCookie(connectionUsers, Settings.TimeOut, false);
                        }
                        break;
                    }
                case BISoftware.BUSINESS_OBJECTS:
                    {
                        loggedIn = await SAPBOServiceContext.Instance.CheckBISession(connectionUsers);
                        break;
                    }
                case BISoftware.COGNOS:
                    {
                        loggedIn = await CognosServiceContext.Instance.CheckBISession(connectionUsers);
                        break;
                    }
                case BISoftware.TABLEAU:
                    {
                        loggedIn = await TableauServiceContext.Instance.CheckBISession(connectionUsers, false);
                        break;
                    }
                case BISoftware.BI_PUBLISHER:
                    {
                        loggedIn = await BIPublisherServiceContext.Instance.CheckBISession(connectionUsers);
                        break;
                    }
                case BISoftware.MICROSTRATEGY:
                    {
                        loggedIn = await MicroStrategyServiceContext.Instance.CheckBISession(connectionUsers);
                        break;
                    }
                case BISoftware.POWER_BI:
                    {
                        loggedIn = PowerBIServiceContext.Instance.IsTokenAlive(connectionUsers[0]);
                        if (!loggedIn)
                        {
                            loggedIn = await PowerBIServiceContext.Instance.CheckConnection(connectionUsers[0]);
                        }
                        break;
                    }
            }
            return loggedIn;
        }
        #endregion
    }
}
