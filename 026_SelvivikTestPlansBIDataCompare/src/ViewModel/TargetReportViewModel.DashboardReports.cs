/*
 * Builds comparison rows from the reports inside a dashboard, and checks or opens sessions for a
 * list of users on one of several BI platforms. ExtractDashboardReportsSource gives a connection
 * the dashboard path joined with an escaped source name. It asks the BI service to fill that
 * connection's children, then turns each child into a new DataCompareModel. Errors there are
 * logged and shown in an alert, and the collection built so far is returned. ConnectUsers picks
 * the service matching the platform and returns whether its session check passed.
 */
using Selvivik.CommonControls;
using Selvivik.TestPlans.BIDataCompare.Views;
using System.Collections.Generic;
using Selvivik.Entities;
using System;
using Selvivik.Common.Events;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Threading.Tasks;
using System.Linq;
using Telerik.Windows.Data;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common;
using Telerik.Windows.Controls.GridView;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using System.Windows.Automation.Peers;
using Selvivik.Data;
using System.Diagnostics.Eventing.Reader;
namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        public async Task<DataCompareModelCollection> ExtractDashboardReportsSource(DataCompareModel reportModel)
        {
            DataCompareModelCollection modelCollection = new DataCompareModelCollection();
            try
            {
                {
                    BIModel handler = (BIModel)reportModel.BICONN_ID_ONE.Clone();
                    // Children are emptied so that the list read below holds only what the
                    // report-list extraction adds for this path.
                    handler.Children.Clear();
                    handler.Name = reportModel.Source_Name;
                    string str = String.Empty;
                    string sourceName = reportModel.Source_Name;
                    // Backslashes are doubled before slashes are escaped, because escaping slashes
                    // first would add backslashes that then get doubled as well. For example,
                    // "a\b" becomes "a\\b" and "a/b" becomes "a\/b".
                    if (sourceName.Contains(@"\"))
                    {
                        sourceName = sourceName.Replace(@"\", @"\\");
                    }
                    if (sourceName.Contains(@"/"))
                    {
                        sourceName = sourceName.Replace(@"/", @"\/");
                    }
                    // The escaped name stays local, so the caller's model keeps its original name.
                    // Avoids a doubled separator: "/shared/" and "/shared" both give
                    // "/shared/Name".
                    if (reportModel.Source_Dashboard.EndsWith(@"/"))
                    {
                        str = reportModel.Source_Dashboard + sourceName;
                    }
                    else
                    {
                        str = reportModel.Source_Dashboard + @"/" + sourceName;
                    }

                    handler.Paths = str;
                    // The children were cleared above, so this guard lets the service fetch the
                    // dashboard's report list into handler.
                    if (handler.Children.Count <= 0)
                    {
                        BIServiceContext.Instance.ExtractDashboardReportList(handler);
                    }

                    // If the extraction adds no children, the loop is skipped and an empty
                    // collection is returned.
                    if (handler.HasChildren)
                    {
                        foreach (var model in handler.Children)
                        {
                            DataCompareModel collectionModel = new DataCompareModel
                            {
                                Source_Path = model.Paths,
                                Source_Name = model.Name,
                                Model_type = model.ModelType,
                                Source_Dashboard = reportModel.Source_Dashboard,
                                BICONN_ID_ONE = handler,
                                Source_Parameters = reportModel.Source_Parameters
                            };

                            // Replaces the handler assigned in the initializer with the entry from
                            // UserCollection_One whose ActualUserName matches the handler's. When
                            // no entry matches, FirstOrDefault leaves the connection null.
                            collectionModel.BICONN_ID_ONE = collectionModel.UserCollection_One.
                                Where(u => u.ActualUserName == handler.ActualUserName).FirstOrDefault();
                            modelCollection.Add(collectionModel);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var localException = ex;
                // Logging and the alert go through the application dispatcher because
                // RadWindow.Alert opens a WPF window.
                ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.WriteException(localException);
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = ex.Message.ToString()
                            },
                            Header = "Alert",
                            Owner = System.Windows.Application.Current.MainWindow
                        });
                    }
                );
            }
            // After an exception, this holds whatever rows were added before the failure, possibly
            // none.
            return modelCollection;
        }

        public async Task<bool> ConnectUsers(BISoftware biConnectionType, List<BIModel> connectionUsers)
        {
            // Starts as true, so a platform value with no case below is reported as connected.
            bool connected = true;
            switch (biConnectionType)
            {
                case BISoftware.OBIEE:
                    connected = await BIServiceContext.Instance.CheckBISession(connectionUsers);
                    // For OBIEE, user cookies are created with Settings.TimeOut only after the
                    // session check passes.
                    if (connected)
                        await Cookie_Container.CreateUsersCookie(connectionUsers, Settings.TimeOut);
                    break;
                case BISoftware.TABLEAU:
                    // Tableau's check takes an extra flag, passed here as false.
                    connected = await TableauServiceContext.Instance.CheckBISession(connectionUsers, false);
                    break;
                case BISoftware.COGNOS:
                    connected = await CognosServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.BI_PUBLISHER:
                    connected = await BIPublisherServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.MICROSTRATEGY:
                    connected = await MicroStrategyServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.BUSINESS_OBJECTS:
                    connected = await SAPBOServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.POWER_BI:
                    // Power BI uses only the first user, so an empty list makes this index throw.
                    // A live token skips the reconnect, and otherwise the result of
                    // CheckConnection decides.
                    connected = PowerBIServiceContext.Instance.IsTokenAlive(connectionUsers[0]);
                    if (!connected)
                    {
                        var session = await PowerBIServiceContext.Instance.CheckConnection(connectionUsers[0]);
                        connected = session;
                    }
                    break;
            }
            return connected;
        }
    }
}
