/*
 * Private predicates, key/value selectors and small action helpers for the partial
 * TargetReportViewModel, each written in a form that can be passed as a delegate. The KeyVal
 * predicates find connection settings by key name, and each is paired with a selector that returns
 * the raw value. The Tableau, SAP and Cognos predicates pick selected items, ordering keys and
 * prompt kinds. The remaining helpers show alerts, re-run the target report or query against
 * DataCompare_Model, or save the test plan and test cases.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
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
        /// <summary>
        /// Upper-cases the key before comparing, so "tab_user_id" and "Tab_User_Id" both match; the
        /// VIEW_ID, SITEID, MODEL_TYPE, PAGENAME and RUNFORMAT predicates below do the same.
        /// </summary>
        private static bool isTableauUserKey(KeyVal k) =>
            k.Key.ToUpper() == "TAB_USER_ID";

        private static object tableauUserValue(KeyVal k) =>
            k.Value;

        private static bool isViewIdKey(KeyVal k) =>
            k.Key.ToUpper() == "VIEW_ID";

        private static object viewIdValue(KeyVal k) =>
            k.Value;

        private static bool isSiteIdKey(KeyVal k) =>
            k.Key.ToUpper() == "SITEID";

        private static object siteIdValue(KeyVal k) =>
            k.Value;

        /// <summary>
        /// Unlike the neighbouring predicates, this compares the key exactly, so "sap_item_cuid"
        /// does not match.
        /// </summary>
        private static bool isSapItemCuidKey(KeyVal k) =>
            k.Key == "SAP_ITEM_CUID";

        private static object sapItemCuidValue(KeyVal k) =>
            k.Value;

        private static bool isModelTypeKey(KeyVal k) =>
            k.Key.ToUpper() == "MODEL_TYPE";

        private static object modelTypeValue(KeyVal k) =>
            k.Value;

        private static bool isPageNameKey(KeyVal k) =>
            k.Key.ToUpper() == "PAGENAME";

        private static object pageNameValue(KeyVal k) =>
            k.Value;

        private static bool isRunFormatKey(KeyVal k) =>
            k.Key.ToUpper() == "RUNFORMAT";

        private static object runFormatValue(KeyVal k) =>
            k.Value;

        /// <summary>
        /// Reads BIModel_Two on every call, so it matches models against that field's current
        /// ActualUserName rather than a captured one.
        /// </summary>
        private bool fetchparameteroptions(BIModel u) =>
            u.ActualUserName == BIModel_Two.ActualUserName;

        /// <summary>
        /// Alerts with the message looked up for code 0xBIV368 and logs the same text at Info
        /// level.
        /// </summary>
        private void targetloadbookmark()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368")}" },
                Header = "Alert",
                Owner = Application.Current.MainWindow,
            });
            Logger4Net.Write(Selvivik.Common.Logging.LogLevel.Info, $"{GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368")}");
            // Clears the busy indicator after the alert so the view does not stay busy.
            this.Is_BusyModel.SetBusyIndicator(false);
        }

        private void targetrefreshbookmark()
        {
            // Re-runs the target report action on the current DataCompare_Model.
            this.ExecuteTargetReportAction(DataCompare_Model);
        }

        /// <summary>
        /// Matches on TestPlanId, while removebookmark below matches on Id, so the two predicates
        /// can select different plans.
        /// </summary>
        private bool filterbookmark(TestPlan p) =>
               p.TestPlanId == Test_Plan.TestPlanId;

        private bool removebookmark(TestPlan s) =>
               s.Id == Test_Plan.Id;

        /// <summary>
        /// Returns the save task as-is, so the caller decides whether to await it.
        /// </summary>
        private Task refreshbookmark() => this.SaveTestPlanData();

        /// <summary>
        /// Passes an empty string to SaveTestCases.
        /// </summary>
        private Task refreshvalue() => this.SaveTestCases("");

        private void targetQueryExecutionAction()
        {
            this.ExecuteTargetQueryAction(DataCompare_Model);
        }

        /// <summary>
        /// Child selector for walking a BIModel tree; it returns Children as it is.
        /// </summary>
        private static IEnumerable<BIModel> getChildrenbi(BIModel p) =>
                         p.Children;

        /// <summary>
        /// Static and shows only the alert, so unlike targetloadbookmark it neither logs nor
        /// changes the busy indicator.
        /// </summary>
        private static void skipreport()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Bookmarks not supported in this Testplan." },
                Header = "Alert",
                Owner = Application.Current.MainWindow,
            });
        }

        private void BoomarkValue(DataCompareModel f)
        {
            // Marks the model dirty and assigns it this view model's Settings object.
            f.IsDirty = true;
            f.Settings = this.Settings;
        }

        /// <summary>
        /// Selectors for turning key/value pairs into keys and values; the "other" pair returns the
        /// same members.
        /// </summary>
        private static string pairKey(KeyValuePair<string, object> e) =>
            e.Key;

        private static object pairValue(KeyValuePair<string, object> e) =>
            e.Value;

        private static string otherPairKey(KeyValuePair<string, object> e) =>
            e.Key;

        private static object otherPairValue(KeyValuePair<string, object> e) =>
            e.Value;

        private static bool isFilterSelected(TableauFilter f) =>
            f.Selected;

        private static bool isParameterSelected(TableauParameter p) =>
            p.Selected;

        /// <summary>
        /// Drops system parameters: a parameter with Selected and IsSystemParam both true gives
        /// false.
        /// </summary>
        private static bool isUserParameterSelected(TableauParameter p) =>
            p.Selected && !p.IsSystemParam;

        /// <summary>
        /// Order_Number is the sort key for parameters, and filterOrder and markOrder play the same
        /// role for filters and marks.
        /// </summary>
        private static int parameterOrder(TableauParameter p) =>
            p.Order_Number;

        private static bool isOrderedFilterSelected(TableauFilter f) =>
            f.Selected;

        private static bool isFilterValueSelected(IFilterValue f) =>
            f.Selected;

        private static int filterOrder(TableauFilter p) =>
            p.Order_Number;

        private static bool isMarkSelected(TableauMark m) =>
            m.Selected;

        private static int markOrder(TableauMark p) =>
            p.Order_Number;

        /// <summary>
        /// Compares the item text with the enum member's name, so IsS matches only the string
        /// "IsS".
        /// </summary>
        private static bool isSinglePrompt(SAPPromptTypeItem r) =>
            r.Item == SAPPromptType.IsS.ToString();

        private static bool isMultiplePrompt(SAPPromptTypeItem r) =>
            r.Item == SAPPromptType.IsM.ToString();

        private static bool isRangePrompt(SAPPromptTypeItem r) =>
            r.Item == SAPPromptType.IsR.ToString();

        /// <summary>
        /// Cognos value types are told apart by Id 0 or 1; the range predicates below test the same
        /// two Ids.
        /// </summary>
        private static bool isFirstCognosValueType(CognosPromptValueType r) =>
            r.Id == 0;

        private static bool isSecondCognosValueType(CognosPromptValueType r) =>
            r.Id == 1;

        private static bool isFirstCognosRangeValueType(CognosPromptValueType r) =>
            r.Id == 0;

        private static bool isSecondCognosRangeValueType(CognosPromptValueType r) =>
            r.Id == 1;

        private static bool isOptionalPrompt(SAPPromptTypeItem r) =>
            r.Item == SAPPromptType.Optional.ToString();

    }
}
