/*
 * Helpers for the page-selection view model: alert dialogs that show a message looked up by code,
 * a save step that inserts or updates one data compare model's pages, and small one-argument
 * predicates and selectors over test plans, compare models, key/value pairs and progress bar
 * items. The first two alert methods also write the message to the error log and switch off the
 * busy indicator. The third alert only shows its dialog. Each predicate or selector reads one
 * member of the item it receives and changes nothing.
 */
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// The same message is fetched twice, once for the dialog and once for the log, so both
        /// show identical text. Busy is cleared last so the indicator stays on until the alert has
        /// been raised.
        /// </summary>
        private void ShowAccessViolationAlert()
        {
            Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString()
                },
                Header = "Alert",
                Owner = System.Windows.Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }
        /// <summary>
        /// Hands back the task from SaveTestCases unchanged, so awaiting this waits for that save
        /// to finish.
        /// </summary>
        private System.Threading.Tasks.Task SaveTestCasesTask()
        {
            return SaveTestCases();
        }
        private void SavePagesForModel(DataCompareModel runModel)
        {
            // The branch chosen depends on TestCaseId. A value of 0 inserts the pages. A positive
            // value updates them. A negative value does nothing.
            if (runModel.TestCaseId == 0)
            {
                BIDataCompare.Data.DBHelper.SavePages(this.TestPlan_Details, runModel);
            }
            else
            {
                if (runModel.TestCaseId > 0)
                {
                    BIDataCompare.Data.DBHelper.UpdatePages(this.TestPlan_Details, runModel);
                    // Only the update path resets IsDirty here. After an insert, the flag keeps
                    // whatever value it had.
                    runModel.IsDirty = false;

                }
            }
        }
        /// <summary>
        /// Compares TestPlanId with the current TestPlan_Details. IsSameTestPlan below compares Id
        /// instead, so the two can disagree for the same plan.
        /// </summary>
        private bool IsSameTestPlanId(TestPlan p)
        {
            return p.TestPlanId == TestPlan_Details.TestPlanId;
        }
        private bool IsSameTestPlan(TestPlan s)
        {
            return s.Id == TestPlan_Details.Id;
        }
        /// <summary>
        /// Same body as SaveTestCasesTask: both return the SaveTestCases task.
        /// </summary>
        private System.Threading.Tasks.Task SaveTestCasesOnRunTask()
        {
            return SaveTestCases();
        }
        private void ShowSelectReportAlert()
        {
            Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString()
                },
                Header = "Alert",
                Owner = System.Windows.Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }
        private static bool IsDataCompareSelected(DataCompareModel d)
        {
            return d.IsSelected;
        }
        /// <summary>
        /// Static, so it cannot reach Is_BusyModel. Unlike the other two alerts, it neither logs
        /// nor clears the busy indicator.
        /// </summary>
        private static void ShowNoTableSelectedAlert()
        {
            Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString()

                },
                Header = "Alert",
                Owner = System.Windows.Application.Current.MainWindow
            });
        }
        /// <summary>
        /// Upper-casing the key makes "workbook_id" and "Workbook_Id" both match. A null Key throws
        /// NullReferenceException rather than returning false.
        /// </summary>
        private static bool IsWorkbookIdKey(KeyVal k)
        {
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
        /// The key is compared exactly as written, without upper-casing. Only "SAP_ITEM_CUID" in
        /// this exact case matches, and a null Key returns false instead of throwing.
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

        /// <summary>
        /// The key string has no underscore, so "PAGE_NAME" does not match while "pagename" does.
        /// </summary>
        private static bool IsPageNameKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PAGENAME";
        }

        private static object GetPageNameValue(KeyVal k)
        {
            return k.Value;
        }

        /// <summary>
        /// Projects a progress bar item to its integer Id.
        /// </summary>
        private static int GetProgressBarItemId(ProgressBarItem p)
        {
            return p.Id;
        }
    }
}
