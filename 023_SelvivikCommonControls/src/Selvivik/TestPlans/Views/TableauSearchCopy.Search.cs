/*
 * Runs the workbook search: it checks that the current users' BI sessions are live through the
 * service context matching the connection's software type, and only then runs the search. On
 * success it clears the workbook search text and breadcrumb state and builds a Favorites-type
 * search model, BIConn_Search, from BIConnection. It then loads projects, workbooks and views on a
 * pool thread. The busy indicator stays on for the whole run, and any failure clears the workbook
 * grid and count and logs the exception.
 */
using Selvivik.Controls;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Controls = System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls.GridView;
using Selvivik.Common;


namespace Selvivik.TestPlans.Views
{
    public partial class TableauSearchCopy : UserControl
    {
        private async Task<bool> CheckConnections(List<BIModel> biModels)
        {
            // Starts as true, so a software type that none of the branches below names passes the
            // check without any session call.
            bool status = true;

            if (BIConnection.BI_Type.softwareType == BISoftware.OBIEE)
            {
                status = await BIServiceContext.Instance.CheckBISession(biModels);
            }
            else if (BIConnection.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
            {

                status = await SAPBOServiceContext.Instance.CheckBISession(biModels);
            }
            else if (BIConnection.BI_Type.softwareType == BISoftware.COGNOS)
            {
               
                status = await CognosServiceContext.Instance.CheckBISession(biModels);
            }
            else if (BIConnection.BI_Type.softwareType == BISoftware.TABLEAU)
            {
                status = await TableauServiceContext.Instance.CheckBISession(biModels, false);
            }
            else if (BIConnection.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
            {
                status = await BIPublisherServiceContext.Instance.CheckBISession(biModels);
            }
            else if (BIConnection.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
            {
                status = await MicroStrategyServiceContext.Instance.CheckBISession(biModels);
            }

            // If the setting does not parse as an integer, TryParse leaves this at 0, and that 0
            // is passed as the cookie timeout.
            int CommonTimeOut = 0;

            int.TryParse(ConfigSharedData.Instance.ConfigSettings["CommonTimeOut"].ToString(), out CommonTimeOut);

            // Cookies are created only for OBIEE, after its session check, and whether or not that
            // check succeeded.
            if (BIConnection.BI_Type.softwareType == BISoftware.OBIEE)
            {
                await Cookie_Container.CreateUsersCookie(biModels, CommonTimeOut, false);
            }

            return status;
        }

        private async void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            radBusyIndicator.IsBusy = true;

            try
            {
                radBusyIndicator.BusyContent = "Loading...";

                radBusyIndicator.BusyContent = "Checking Connection...";
                List<BIModel> list = UserCollection.ToList();
                // A false result skips all of the reset and load work below; the finally block
                // still clears the busy indicator.
                bool status = await CheckConnections(list);

                if (status)
                {
                    radBusyIndicator.BusyContent = "Loading...";

                    // These resets run before the empty-text check, so an empty search still
                    // clears the breadcrumb and crumb names.
                    WorkbooksearchText.Text = string.Empty;
                    Breadcrumb.Children.Clear();
                    Project_Crumb_Name = string.Empty;
                    Work_book_Crumb_Name = string.Empty;

                    // The search box is checked only after the connection succeeds, so an empty
                    // search still costs a session round trip.
                    if (string.IsNullOrEmpty(searchText_Ws.Text))
                    {
                        RadWindow.Alert(new DialogParameters()
                        {

                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = System.Windows.TextWrapping.Wrap,
                                Text = "Please enter text to search"
                            },
                            Header = "Alert",
                            Owner = this
                        });
                    }
                    else
                    {
                        // A new model is built on every search, so nothing from an earlier search
                        // carries over except what Inherit copies from BIConnection.
                        BIConn_Search = new BIModel();
                        BIConn_Search.Inherit(BIConnection);
                        BIConn_Search.Name = "Favorites";
                        BIConn_Search.HasChildren = true;
                        BIConn_Search.Project_Id = string.Empty;
                        BIConn_Search.Paths = string.Empty;
                        BIConn_Search.tableau_content_url = string.Empty;
                        BIConn_Search.ModelType = BIModelType.Favorites;
                        // This overrides the empty Paths set above, so the model's final Paths
                        // value is "Default".
                        BIConn_Search.Paths = "Default";
                        // The load runs on a pool thread and is awaited, so the busy indicator
                        // stays set until loading ends, and exceptions from the load reach the
                        // catch block of this handler.
                        await Task.Run(async () =>
                        {
                              await Load_Projects_WorkBooks_Views(true);
                        });

                    }
                }
            }
            catch (Exception ex)
            {
                // The grid and count are cleared so a failed load does not leave results from an
                // earlier search on screen.
                WorkBooks_Data.ItemsSource = null;
                workbookCount.Text = "";
                Logger4Net.WriteException(ex); 
            }
            finally
            {
                radBusyIndicator.IsBusy = false;
                radBusyIndicator.BusyContent = "";
            }
        }
    }
}
