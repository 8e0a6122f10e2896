/*
 * Adds to the partial target report view model a filter that matches a BIModel by user name
 * against BIModel_One, an alert handler that shows and logs message 0xBIV368 and clears the busy
 * indicator, and a command that forwards DataCompare_Model to ExecuteSourceReportAction.
 */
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

        #endregion

        #region Interface methods

        private bool ShowTargetReport(BIModel u)
        {
            return (u.ActualUserName == BIModel_One.ActualUserName);
        }

		private void TargetReportHyperLinkCommandSource()
        {
            // The text block caps width at 350 and wraps, so a long message stays readable.
            RadWindow.Alert(new DialogParameters { Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString() }, Header = "Alert", Owner = Application.Current.MainWindow });
            Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString());
            // Clearing busy state here releases the UI after the alert is raised.
            Is_BusyModel.SetBusyIndicator(false);
        }

        private void TargetReportHyperLinkCommand()
        {
            ExecuteSourceReportAction(DataCompare_Model);
        }
        #endregion
    }
}
