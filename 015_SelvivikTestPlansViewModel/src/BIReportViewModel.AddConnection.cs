/*
 * Handles the add-connection command. It takes the first entry of the shared connection tree, sets
 * its BI software type from the command parameter, enables it and raises the shared add event
 * tagged "AddBIConnection". When the tree is empty, it shows and logs the message for code
 * 0xBIV039 instead.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Stamps the first root of the connection tree with the named software ("OBIEE" or
        /// "BusinessObjects", in any case) and raises the add-connection event; with no root, an
        /// alert says so.
        /// </summary>
        private void AddConnectionAction(object obj)
        {
            var con = Selvivik.Data.TreeModelData.Instance.Collection.FirstOrDefault();
            if (con != null)
            {
                // The parameter is upper-cased before matching, so "obiee" also matches. Any other
                // value leaves the root's current software type unchanged, but the root is still
                // enabled and the event still raised.
                switch (obj.ToString().ToUpper())
                {
                    case "OBIEE":
                        con.BI_Type.softwareType = BISoftware.OBIEE;
                        break;
                    case "BUSINESSOBJECTS":
                        con.BI_Type.softwareType = BISoftware.BUSINESS_OBJECTS;
                        break;
                }
                con.IsEnabled = true;
                // The "AddBIConnection" tag and Data = true go with the root itself as the sender
                // of the shared add event.
                EventsHandler.RaiseOnAdd(con, new CommonEventArgs() { Data = true, Tag = "AddBIConnection" });
            }
            else
            {
                RadWindow.Alert(new DialogParameters()
                {
                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString() },
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                // The same looked-up message is also written to the log at Info level after the
                // alert call.
                Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString());
            }
        }
    }
}
