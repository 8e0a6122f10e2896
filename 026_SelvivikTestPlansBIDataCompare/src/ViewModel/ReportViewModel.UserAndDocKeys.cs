/*
 * Holds helpers for the report view model. Two predicates match a BIModel by its actual user name
 * against the first or second compared model. Others pick the document-id and report-type entries
 * out of key/value pairs and return their values. The last shows a coded error alert, logs it and
 * clears the busy indicator.
 */
using System;
using System.Windows;
using Selvivik.Entities;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        #region methods

        private bool IsSameUserAsFirstModel(BIModel u)
        {
            // Exact, case-sensitive comparison, and BIModel_One must be set or the property access
            // throws.
            return u.ActualUserName == BIModel_One.ActualUserName;
        }

        private void ShowReportAlert()
        {
            string message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString();
            RadWindow.Alert(new DialogParameters()
            {
                Content = new System.Windows.Controls.TextBlock()
                {
                    MaxWidth = 350d,
                    TextWrapping = TextWrapping.Wrap,
                    Text = message
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Error, message);
            // The busy indicator is turned off only after the message is shown and logged.
            Is_BusyModel.SetBusyIndicator(false);
        }

        private void ExecuteSourceReport()
        {
            ExecuteSourceReportAction(DataCompare_Model);
        }

        private bool IsSameUserAsSecondModel(BIModel u)
        {
            return u.ActualUserName == BIModel_Two.ActualUserName;
        }

        private static bool IsDocIdKey(KeyVal k)
        {
            // ToString lets any key type be tested, and upper-casing makes "iDocId" and "IDOCID"
            // both match.
            return ((dynamic)k.Key).ToString().ToUpper() == "IDOCID";
        }

        private static object GetDocIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsSecondReportTypeKey(KeyVal k)
        {
            // Unlike the doc-id check, ToUpper is called directly on the dynamic key, so the key
            // must be a string at runtime.
            return ((dynamic)k.Key).ToUpper() == "REPORTTYPE";
        }

        private static object GetSecondReportTypeValue(KeyVal k)
        {
            return k.Value;
        }

        #endregion
    }
}
