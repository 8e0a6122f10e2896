/*
 * Part of ReportViewModel that holds small static selectors and predicates over KeyVal items,
 * key/value pairs, Tableau filters, parameters and marks, SAP prompt type items and Cognos prompt
 * value types, along with a few instance actions. The instance actions read shared view-model
 * state (DataCompare_Model, BIModel_Two, Settings, Is_BusyModel) and hand work to execute, save
 * and alert routines. The SAP predicates match an item's Item string against an SAPPromptType
 * member name. The Cognos predicates test an Id against 0 or 1.
 */
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Each of the seven KeyVal selectors returns k.Value unchanged and never reads a key, so
        /// they differ only by name.
        /// </summary>
        private static object TabUserIdValue(KeyVal k)
        {
            return k.Value;
        }
        private static object ViewIdValue(KeyVal k)
        {
            return k.Value;
        }
        private static object SiteIdValue(KeyVal k)
        {
            return k.Value;
        }
        private static object SapItemCuidValue(KeyVal k)
        {
            return k.Value;
        }
        private static object ModelTypeValue(KeyVal k)
        {
            return k.Value;
        }
        private static object PageNameValue(KeyVal k)
        {
            return k.Value;
        }
        private static object RunFormatValue(KeyVal k)
        {
            return k.Value;
        }
        /// <summary>
        /// Two plans count as the same only when their ActualUserName strings are equal under
        /// ordinal ==, and two nulls also match; both u and BIModel_Two must be non-null or the
        /// member access throws.
        /// </summary>
        private bool IsSamePlan(BIModel u)
        {
            return u.ActualUserName == this.BIModel_Two.ActualUserName;
        }
        private void UpdateDiffCount()
        {

            // Looks up the message for code 0xBIV368, shows it in an alert owned by the main
            // window, and wraps the text at 350 pixels.
            Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString() },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            // The same message is logged at Error level, and the busy indicator is then cleared so
            // the view stops showing work in progress.
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV368").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Passes the current DataCompare_Model. Note that the source-report action below calls
        /// ExecuteTargetQueryAction, while this one calls ExecuteTargetReportAction.
        /// </summary>
        private void ExecuteExecuteAction()
        {
            ExecuteTargetReportAction(this.DataCompare_Model);
        }
        /// <summary>
        /// Returns the save task without awaiting it, so the caller sees its completion and any
        /// exception.
        /// </summary>
        private System.Threading.Tasks.Task ExecuteSaveAction()
        {
            return SaveTestPlanData();
        }

        private System.Threading.Tasks.Task SaveCase()
        {
            return SaveTestCases("");
        }

        private void ExecuteExecuteSourceReportAction()
        {
            ExecuteTargetQueryAction(this.DataCompare_Model);
        }
        private static IEnumerable<BIModel> GetChildren(BIModel p)
        {
            return p.Children;
        }

        private static void CompareBookMarks()
        {
            Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = "Bookmarks not supported in this Testplan." },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }
        /// <summary>
        /// Sets two fields on f, which must be non-null: IsDirty is set to true and Settings to
        /// this view model's Settings.
        /// </summary>
        private void CommonUpdateStep3(DataCompareModel f)
        {
            f.IsDirty = true;
            f.Settings = this.Settings;
        }

        /// <summary>
        /// Both the plain and the underscore-prefixed pair selectors return the pair's Key or Value
        /// as is.
        /// </summary>
        private static string KeyOfKeyVal(KeyValuePair<string, object> e)
        {
            return e.Key;
        }
        private static object ValueOfKeyVal(KeyValuePair<string, object> e)
        {
            return e.Value;
        }
        private static string _KeyOfKeyVal(KeyValuePair<string, object> e)
        {
            return e.Key;
        }
        private static object _ValueOfKeyVal(KeyValuePair<string, object> e)
        {
            return e.Value;
        }
        private static bool TableauFilterSelected(TableauFilter f)
        {
            return f.Selected;
        }

        private static bool TableauParameterSelected(TableauParameter p)
        {
            return p.Selected;
        }
        /// <summary>
        /// Keeps only selected parameters that are not system ones. For example, Selected=true with
        /// IsSystemParam=false passes, while Selected=true with IsSystemParam=true fails.
        /// </summary>
        private static bool TableauParamSelected(TableauParameter p)
        {
            return p.Selected && p.IsSystemParam == false;
        }
        /// <summary>
        /// Returns Order_Number directly, for use as a sort key.
        /// </summary>
        private static int _OrderNumber(TableauParameter p)
        {
            return p.Order_Number;
        }
        private static bool TableauFilterSelected1(TableauFilter f)
        {
            return f.Selected;
        }
        /// <summary>
        /// The overload is chosen from the argument's compile-time type, TableauFilter or
        /// IFilterValue.
        /// </summary>
        private static bool TableauFilterSelected1(IFilterValue f)
        {
            return f.Selected;
        }
        private static int FilterOrderNumber(TableauFilter p)
        {
            return p.Order_Number;
        }

        private static bool TableauMarkSelected(TableauMark m)
        {
            return m.Selected;
        }
        private static int TableauMarkOrderNumber(TableauMark p)
        {
            return p.Order_Number;
        }

        /// <summary>
        /// The SAP prompt predicates compare Item with the enum member's ToString name,
        /// case-sensitive and ordinal. An Item of "Value" matches only SAPPromptType.Value, and a
        /// null Item matches none.
        /// </summary>
        private static bool PromptValueSelected(SAPPromptTypeItem r)
        {
            return r.Item == SAPPromptType.Value.ToString();
        }

        private static bool PromptSingleSelected(SAPPromptTypeItem r)
        {
            return r.Item == SAPPromptType.IsS.ToString();
        }
        private static bool PromptRangeSelected(SAPPromptTypeItem r)
        {
            return r.Item == SAPPromptType.IsR.ToString();
        }

        /// <summary>
        /// Id 0 selects a value and Id 1 selects empty. The versions suffixed 1 run the same tests.
        /// </summary>
        private static bool CognosPromptValueSelected(CognosPromptValueType r)
        {
            return r.Id == 0;
        }
        private static bool CognosPromptEmptySelected(CognosPromptValueType r)
        {
            return r.Id == 1;
        }

        private static bool CognosPromptValueSelected1(CognosPromptValueType r)
        {
            return r.Id == 0;
        }
        private static bool CognosPromptEmptySelected1(CognosPromptValueType r)
        {
            return r.Id == 1;
        }
        /// <summary>
        /// BValue, ApproxValue and Line use the same name comparison as the SAP predicates above.
        /// </summary>
        private static bool PromptBValueSelected(SAPPromptTypeItem r)
        {
            return r.Item == SAPPromptType.BValue.ToString();
        }

        private static bool PromptApproxValueSelected(SAPPromptTypeItem r)
        {
            return r.Item == SAPPromptType.ApproxValue.ToString();
        }
        private static bool PromptLineSelected(SAPPromptTypeItem r)
        {
            return r.Item == SAPPromptType.Line.ToString();
        }
        
    }
}
