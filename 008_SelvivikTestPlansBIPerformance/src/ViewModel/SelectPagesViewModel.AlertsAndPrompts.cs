/*
 * Collects small helpers for SelectPagesViewModel. The alert helpers look up a message by code in
 * the shared error-message collection, show it in a wrapped text block owned by the main window,
 * and some also write the same text to the log. One-line predicates and selectors are shaped to be
 * passed into LINQ filters over prompt type items, prompt value types and allowed formats. Thin
 * wrappers forward to SaveTestCases, LoadSavedTestCases or the database page loader and return
 * their task. Several helpers end a busy period or raise a change notification for
 * PerformanceModel_Collection, so callers that turned the busy indicator on can rely on them to
 * turn it off.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BIPerformance.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    public partial class SelectPagesViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Looks up the message for code 0xBIV271 twice, once for the dialog text and once for the
        /// warning log, so both show the same text.
        /// </summary>
        private static void ShowAlertBIV271()
        {
            // The 350-pixel MaxWidth with wrapping makes a long message wrap onto more lines
            // instead of widening the dialog.
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV271").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV271").ToString());
        }

        /// <summary>
        /// Returns the SaveTestCases task unchanged, so a caller must await it to see when the save
        /// finishes or whether it failed.
        /// </summary>
        private System.Threading.Tasks.Task SaveTestCasesOnSelectionChanged()
        {
            return this.SaveTestCases();
        }

        /// <summary>
        /// Turns the busy indicator off only after the alert call and the warning log, so it stays
        /// on until the message has been raised.
        /// </summary>
        private void ShowAlertBIV263AndHideBusy()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Returns only the model's IsSelected flag and has the same body as IsModelSelectedForRun.
        /// </summary>
        private static bool IsModelSelected(PerformanceModel d)
        {
            return d.IsSelected;
        }

        /// <summary>
        /// Unlike the 0xBIV271, 0xBIV263 and 0xBIV032 alerts, this one shows its message without
        /// writing a log entry.
        /// </summary>
        private static void ShowAlertBIV331()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        private static bool IsModelSelectedForRun(PerformanceModel d)
        {
            return d.IsSelected;
        }

        private static void ShowAlertBIV032()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV032").ToString());
        }

        private System.Threading.Tasks.Task SaveTestCasesOnTabChanged()
        {
            return this.SaveTestCases();
        }

        /// <summary>
        /// The same alert pattern as the others, but its log entry below is written at Debug level,
        /// not Warn.
        /// </summary>
        private static void ShowAlertBIV039()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV039").ToString());
        }

        /// <summary>
        /// Raises a change notification for PerformanceModel_Collection so bound views re-read the
        /// pages, then turns the busy indicator off; RefreshPagesAfterLoad has the same body.
        /// </summary>
        private void RefreshPagesAndHideBusy()
        {
            this.OnPropertyChanged(() => PerformanceModel_Collection);
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Compares the item's text with the enum member name from ToString, using ordinal,
        /// case-sensitive string equality, so only the exact text "Value" matches.
        /// </summary>
        private static bool IsSapValuePrompt(SAPPromptTypeItem r)
        {
            return r.Item == SAPPromptType.Value.ToString();
        }

        private static bool IsSapOptionalPrompt(SAPPromptTypeItem r)
        {
            // The match is against the enum member name exactly as it is spelled, so the stored
            // Item text must use that same spelling.
            return r.Item == SAPPromptType.OptionalPromt.ToString();
        }

        private static bool IsSapDescriptiveTextPrompt(SAPPromptTypeItem r)
        {
            return r.Item == SAPPromptType.DescriptiveText.ToString();
        }

        /// <summary>
        /// Id 0 marks the first value and Id 1 the second; the child and Sap variants below use the
        /// same two ids.
        /// </summary>
        private static bool IsFirstValue(CognosPromptValueType r)
        {
            return r.Id == 0;
        }

        private static bool IsSecondValue(CognosPromptValueType r)
        {
            return r.Id == 1;
        }

        private static bool IsFirstChildValue(CognosPromptValueType r)
        {
            return r.Id == 0;
        }

        private static bool IsSecondChildValue(CognosPromptValueType r)
        {
            return r.Id == 1;
        }

        private static bool IsSapCustomValuesPrompt(SAPPromptTypeItem r)
        {
            return r.Item == SAPPromptType.AllowCustomValues.ToString();
        }

        private static bool IsSapMultipleValuesPrompt(SAPPromptTypeItem r)
        {
            return r.Item == SAPPromptType.AllowMultipleValues.ToString();
        }

        private static bool IsSapRangeValuesPrompt(SAPPromptTypeItem r)
        {
            return r.Item == SAPPromptType.AllowRangeValues.ToString();
        }

        private static bool IsSapQueryAttribute(SAPCrystalAttributeTypeItem r)
        {
            return r.Item == SAPCrystalAttributeType.Query.ToString();
        }

        private static bool IsFirstSapValue(CognosPromptValueType r)
        {
            return r.Id == 0;
        }

        private static bool IsSecondSapValue(CognosPromptValueType r)
        {
            return r.Id == 1;
        }

        private static bool IsFirstSapChildValue(CognosPromptValueType r)
        {
            return r.Id == 0;
        }

        private static bool IsSecondSapChildValue(CognosPromptValueType r)
        {
            return r.Id == 1;
        }

        private static bool IsBipMultipleSelectionPrompt(BIPPromptTypeItem r)
        {
            return r.Item == BIPPromptType.MultipleSelection.ToString();
        }

        private static bool IsBipValuePrompt(BIPPromptTypeItem r)
        {
            return r.Item == BIPPromptType.Value.ToString();
        }

        private static bool IsBipDefaultValuePrompt(BIPPromptTypeItem r)
        {
            return r.Item == BIPPromptType.DefaultValue.ToString();
        }

        private System.Threading.Tasks.Task SaveTestCasesOnFormatChanged()
        {
            return this.SaveTestCases();
        }

        private void RefreshPagesAfterLoad()
        {
            this.OnPropertyChanged(() => PerformanceModel_Collection);
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Only raises the collection change notification and leaves the busy indicator as it is.
        /// </summary>
        private void RefreshPages()
        {
            this.OnPropertyChanged(() => PerformanceModel_Collection);
        }

        /// <summary>
        /// Sets the status to Waiting and leaves IsDirty unchanged, unlike MarkModified.
        /// </summary>
        private static void MarkPending(PerformanceModel f)
        {
            f.Status = EStatus.Waiting;
        }

        /// <summary>
        /// Setting IsDirty as well as the Modified status marks the page as having changed.
        /// </summary>
        private static void MarkModified(PerformanceModel f)
        {
            f.Status = EStatus.Modified;
            f.IsDirty = true;
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison with Settings.DefaultFormat; f must not be null,
        /// because Equals is called on it.
        /// </summary>
        private bool IsDefaultFormatSelected(string f)
        {
            return f.Equals(Settings.DefaultFormat);
        }

        /// <summary>
        /// A format passes only when both its software type matches the current BI type and its
        /// model type is Performance.
        /// </summary>
        private bool IsAllowedPerformanceFormat(AllowedFormat r)
        {
            return r.Soft_type == BIModel.BI_Type.softwareType && r.Model_Type == BIModelType.Performance;
        }

        private static int GetFormatId(AllowedFormat r)
        {
            return r.ID;
        }

        private static string GetFormatName(AllowedFormat r)
        {
            return r.Format;
        }

        /// <summary>
        /// Both sides are upper-cased before comparing, so "data", "Data" and "DATA" all match; r
        /// must not be null.
        /// </summary>
        private static bool IsDataFormat(string r)
        {
            return r.ToUpper() == "DATA".ToUpper();
        }

        /// <summary>
        /// Reads the software type through Test_Plan.BIModel, not the instance BIModel used in
        /// IsAllowedPerformanceFormat, and matches "javascript" in any letter case, for example
        /// "JavaScript".
        /// </summary>
        private bool IsJavaScriptFormat(AllowedFormat r)
        {
            return r.Soft_type == Test_Plan.BIModel.BI_Type.softwareType && r.Format.Equals("javascript", StringComparison.InvariantCultureIgnoreCase);
        }

        private static string GetFormat(AllowedFormat s)
        {
            return s.Format;
        }

        private System.Threading.Tasks.Task LoadSavedTestCasesTask()
        {
            return this.LoadSavedTestCases();
        }

        private static void ShowAlertBIV273()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        /// <summary>
        /// Passes the base class's TestPlan_Details and the current BIModel to DBHelper.LoadPages
        /// and returns the collection it builds.
        /// </summary>
        private PerformanceModelCollection LoadPagesFromDatabase()
        {
            return DBHelper.LoadPages(base.TestPlan_Details, BIModel);
        }

        private static void ShowAlertBIV366()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = new TextBlock
                {
                    MaxWidth = 350,
                    TextWrapping = TextWrapping.Wrap,
                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV366").ToString()
                },
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        /// <summary>
        /// Turns the busy indicator on with the text "Capturing ...", to be turned off again by a
        /// helper such as RefreshPagesAndHideBusy.
        /// </summary>
        private void ShowCapturingIndicator()
        {
            Is_BusyModel.SetBusyIndicator(true, "Capturing ...");
        }

        /// <summary>
        /// Setting Cancel to false lets the window finish closing.
        /// </summary>
        private static void AllowWindowClose(object s, WindowPreviewClosedEventArgs f)
        {
            f.Cancel = false;
        }

        private System.Threading.Tasks.Task SaveTestCasesOnClose()
        {
            return this.SaveTestCases();
        }

        /// <summary>
        /// Marks the filter selected and then every one of its values; ToList copies the values
        /// into a list so that ForEach can visit each one.
        /// </summary>
        private static void SelectFilterAndValues(TableauFilter f)
        {
            f.Selected = true;
            f.FilterValues.ToList<IFilterValue>().ForEach(delegate (IFilterValue v)
            {
                v.Selected = true;
            });
        }

        private static void DeselectViz(VizObject w)
        {
            w.Selected = false;
        }

        private static void SelectViz(VizObject w)
        {
            w.Selected = true;
        }

        /// <summary>
        /// Handles the window-closed event without doing anything.
        /// </summary>
        private static void OnWindowClosed(object s, WindowClosedEventArgs f)
        {
        }






    }
}
