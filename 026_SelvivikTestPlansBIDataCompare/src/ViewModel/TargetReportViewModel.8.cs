using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        #region Methods
        /// <summary>
        /// Key matchers for KeyVal lists: each pairs with a Get...Value selector that returns the
        /// raw Value object unchanged. Keys are upper-cased before comparison, so "workbook_id"
        /// also matches.
        /// </summary>
        private static bool IsWorkbookIdKey(KeyVal k)
        {
            // ToUpper uses the current culture; a null Key throws here rather than failing the
            // match.
            return k.Key.ToUpper() == "WORKBOOK_ID";
        }

        private static object GetWorkbookIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsTabUserIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "TAB_USER_ID";
        }

        private static object GetTabUserIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsViewIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "VIEW_ID";
        }

        private static object GetViewIdValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsSiteIdKey(KeyVal k)
        {
            return k.Key.ToUpper() == "SITEID";
        }

        private static object GetSiteIdValue(KeyVal k)
        {
            return k.Value;
        }

        /// <summary>
        /// Unlike the other matchers, this compares case-sensitively, so only the exact upper-case
        /// key "SAP_ITEM_CUID" matches.
        /// </summary>
        private static bool IsSapItemCuidKey(KeyVal k)
        {
            return k.Key == "SAP_ITEM_CUID";
        }

        private static object GetSapItemCuidValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsModelTypeKey(KeyVal k)
        {
            return k.Key.ToUpper() == "MODEL_TYPE";
        }

        private static object GetModelTypeValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsPageNameKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PAGENAME";
        }

        private static object GetPageNameValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsRunFormatKey(KeyVal k)
        {
            return k.Key.ToUpper() == "RUNFORMAT";
        }

        private static object GetRunFormatValue(KeyVal k)
        {
            return k.Value;
        }
        #endregion

        #region Interface methods

        /// <summary>
        /// Keeps only reports whose ActualUserName equals that of BIModel_One; the comparison is
        /// ordinal and case-sensitive.
        /// </summary>
        private bool ShowTargetReport(BIModel u)
        {
            return (u.ActualUserName == BIModel_One.ActualUserName);
        }

		private void TargetReportHyperLinkCommandSource()
        {
            // Shows message 0xBIV368 in a modal alert owned by the main window, wrapped at 350
            // pixels so a long message stays readable.
            RadWindow.Alert(new DialogParameters { Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
            Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString());
            // Clears the busy indicator after the alert so the screen is usable again.
            Is_BusyModel.SetBusyIndicator(false);
        }

        private void TargetReportHyperLinkCommand()
        {
            ExecuteSourceReportAction(DataCompare_Model);
        }
        #endregion
    }
}
