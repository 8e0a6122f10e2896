/*
 * Drives the report editing screens: moving between report rows in a paged grid, writing
 * first-screen edits back to the stored report, reloading second-screen data, run history and
 * statistics, and baselining a benchmark run. Grid navigation compares the chosen row with
 * currentindexold, offers to save pending changes, and then loads the screen for the active tab.
 * The load and save methods each queue their body onto the UI dispatcher from a worker task and
 * work on ReportModelCollection[currentindexold], so that index must already name the active row.
 * They log exceptions instead of rethrowing them, and the navigation code reads the IsSaveFailed
 * and IsvalidationFailed flags to decide whether to move on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.Common.Command;
using DelegateCommand = Telerik.Windows.Controls.DelegateCommand;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common.Logging;
using Selvivik.Common.Helper;
using Selvivik.Common.Parser;
using Selvivik.Common;
using System.Windows.Controls;
using Selvivik.Common.Events;
using System.IO.Compression;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using System.Collections.ObjectModel;
using Selvivik.CRUX.View.TestCaseReports.View.Reports;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Model.Report;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selvivik.CommonControls;
using Selvivik.Common.Data;
using Selvivik.CommonControls.Model;
using System.Data;
using J = Newtonsoft.Json.JsonPropertyAttribute;
using Selvivik.Common.Behaviors;
using Microsoft.Win32;
using Telerik.Windows.Data;
using Selvivik.CommonControls.ViewModel;
using System.ComponentModel;
using System.Web;

namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Handles a change of grid row; item must be the RadGridView, and anything else is
        /// ignored. The row index is page-relative, but the value compared with currentindexold is
        /// absolute. When either apply-changes flag is set, the user is asked whether to save. A
        /// failed save can stop the move; otherwise the grid selection moves and the active tab is
        /// reloaded. ProcessNextClickNew is started without being awaited, so this method returns
        /// while the tab is still loading.
        /// </summary>
        public async void NavigationActionNew(object item)
        {
            if (item != null)
            {
                var grdStartFrom1 = item as Telerik.Windows.Controls.RadGridView;
                if (grdStartFrom1 == null) return;
                int currentindex1 = grdStartFrom1.CurrentRow.Index;
                newactiveindex = currentindex1;
                // A value of -1 means no row is current, and nothing changes.
                if (currentindex1 == -1)
                    return;

                // On page 1 the absolute index is the row index. On later pages it is
                // pageSize*(ipage-1)+NavigationIndex, so a page size of 20, page 3 and
                // NavigationIndex 4 give 44. NavigationIndex is used here, not the clicked row
                // index.
                int nnewactiveindex = 0;
                if (ipage == 1)
                    nnewactiveindex = newactiveindex;
                else
                    nnewactiveindex = (pageSize * (ipage - 1)) + NavigationIndex;
                System.Diagnostics.Debug.WriteLine(" nnewactiveindex : " + nnewactiveindex);
                // Choosing the row that is already loaded does nothing, so no save prompt appears.
                if (currentindexold == nnewactiveindex)
                {
                    return;
                }
                else
                {
                    // Pending changes under either flag lead to the prompt, but only if
                    // OnApplyChanges also returns true.
                    if (IsApplyChanges || IsApplyChanges1)
                    {
                        if (OnApplyChanges())
                        {
                            var result = MessageBox.Show("Do you want to save your changes", GlobalSharedData.INFO_WINDOW_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Question);
                            if (result == MessageBoxResult.Yes)
                            {
                                if (SaveChanges(currentindexold))
                                {
                                    // When the save reports a validation failure, the selection
                                    // still moves. currentindexold takes the new page-relative
                                    // index at once, the tab reloads and an information toast is
                                    // shown. On this path both apply flags stay set.
                                    if (IsvalidationFailed == true)
                                    {
                                        ReportAttributes.SelectedIndex = currentindex1;
                                        currentindexold = currentindex1;
                                        
                                        ProcessNextClickNew();
                                        Notification.Instance.ShowBottomRight("Success", GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV488"), 5000, NotificationType.Information);
                                        return;
                                    }
                                    else
                                    {
                                        IsApplyChanges = false;
                                        IsApplyChanges1 = false;
                                    }

                                }
                                else if (IsSaveFailed)
                                {
                                    Notification.Instance.ShowBottomRight("Error", GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(ReportModelCollection[currentindexold].ErrorCode), 5000, NotificationType.Error);
                                    return;
                                }
                                else
                                {
                                    return;
                                }
                            }
                            else
                            {
                                // On No, a second prompt appears only when CheckRunHistory finds
                                // no run history for the row being left. A Yes there tries to
                                // save, but navigation continues below whether or not that save
                                // succeeds.
                                var IsExists = CheckRunHistory(ReportModelCollection[currentindexold]);
                                if (!IsExists)
                                {
                                    var result1 = MessageBox.Show(string.Format("If you navigate to another record, changes done to this record will be lost. Would you like to save your changes?"), GlobalSharedData.INFO_WINDOW_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Question);
                                    if (result1 == MessageBoxResult.Yes)
                                    {
                                        if (SaveChanges(currentindexold))
                                        {
                                            IsApplyChanges = false;
                                            IsApplyChanges1 = false;
                                        }

                                    }

                                }
                            }
                        }
                    }
                    // The selection uses the page-relative index; currentindexold is not changed
                    // on this path.
                    ReportAttributes.SelectedIndex = currentindex1;
                    ProcessNextClickNew();
                }
            }
        }

        /// <summary>
        /// Only tab 0, which loads the first screen, and tab 1, which loads the second, are
        /// reloaded here; any other tab index loads nothing, unlike ProcessNextClick.
        /// </summary>
        private async Task ProcessNextClickNew()
        {
            if (currentTabIndex == 0)
            {
                await LoadFirstScreen();
            }
            else if (currentTabIndex == 1)
            {
                await LoadSecondScreen();
            }
        }

        /// <summary>
        /// Copies the edited fields of the row at currentindexold onto a freshly fetched stored
        /// report and writes the report back. Each collection is saved as an XML string and
        /// overwrites the stored value only when the row's collection is non-null, so a null leaves
        /// the stored text as it was. A report name over MaxReportNameLength shows a message and
        /// returns before anything is saved; that return also leaves ISaveFirstScreenData set. The
        /// whole body runs synchronously on the UI dispatcher.
        /// </summary>
        private async Task SaveFirstScreenData()
        {
            await Task.Run(() => DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                // A null name skips the length check. With a limit of 100, a name of 101
                // characters stops the save and a name of 100 passes.
                if (ReportModelCollection[currentindexold].ReportName != null)
                    if (ReportModelCollection[currentindexold].ReportName.Length > GlobalSharedData.Instance.MaxReportNameLength)
                    {
                        MessageBox.Show("Report name should be a maximum of " + GlobalSharedData.Instance.MaxReportNameLength + " characters");
                        return;
                    }
                try
                {
                    //Save First Screen Data
                    ReportModel model = BusinessLogic<ReportModel>.GetRecord(ReportModelCollection[currentindexold].Id);
                    // The connection is the shared entry whose Id matches the view model's
                    // BIModel, not the one stored on the report. If no entry matches,
                    // model.BIModel is null, the softwareType read below throws, and the catch
                    // marks the save as failed.
                    model.BIModel = TreeModelData.Instance.BIModelCollection.Where(r => r.Id == BIModel.Id).FirstOrDefault();
                    model.ReportName = ReportModelCollection[currentindexold].ReportName;
                    model.RunVersionId = ReportModelCollection[currentindexold].RunVersionId;
                    model.Report_Tag = ReportModelCollection[currentindexold].Report_Tag;
                    model.SapReportProjectPath = ReportModelCollection[currentindexold].SapReportProjectPath;
                    // MSMS_Reports keeps the trimmed msDocumentParamsstringParameter text as its
                    // parameters; every other type builds them with ApplyParamenterChanges for the
                    // view model's software type.
                    if (model.BIModel.BI_Type.softwareType != BISoftware.MSMS_Reports)
                    {
                        model.Parameters = ApplyParamenterChanges(BIModel.BI_Type.softwareType);
                    }
                    else
                    {
                        model.Parameters = msDocumentParamsstringParameter.Trim();
                    }


                    // Report_Type follows the plan's connection type, read through model.TestPlan.
                    // BUSINESS_OBJECTS takes the selected attribute id and also saves
                    // stringExport, COGNOS takes reportformat, and MSPRS_Reports takes the
                    // selected MS report attribute. Any other type keeps the stored Report_Type.
                    if (((TestPlan)model.TestPlan).BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS)
                    {
                        model.Report_Type = (int)ReportModelCollection[currentindexold].Selected_crystal_attribut.Id;
                        model.stringExport = stringExport;
                    }
                    else if (((TestPlan)model.TestPlan).BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS || ((TestPlan)model.TestPlan).BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.BUSINESS_OBJECTS)
                    {

                        model.Report_Type = 1;

                    }
                    else if (((TestPlan)model.TestPlan).BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.COGNOS)
                    {
                        model.Report_Type = ReportModelCollection[currentindexold].reportformat;

                    }
                    else if (((TestPlan)model.TestPlan).BIModel.BI_Type.softwareType == Selvivik.Entities.BISoftware.MSPRS_Reports)
                    {
                        model.Report_Type = ReportModelCollection[currentindexold].Selected_msreport_attribute;
                    }

                    // Pre-run steps are written, as CDATA XML, only when _isPreRunChanged is set;
                    // this method does not clear that flag.
                    if (_isPreRunChanged == true)
                    {
                        if (ReportModelCollection[currentindexold].PreRunStepData != null)
                        {
                            model.PreRunStepData = ObjectToXMLGeneric<PreRunStepModelCollection>.ParseObjectToCDataXml(ReportModelCollection[currentindexold].PreRunStepData);
                        }
                    }

                    if (ReportModelCollection[currentindexold].ExpectedResult != null)
                    {
                        model.ExpectedResult = ObjectToXMLGeneric<CustomValidationModelCollection>.ParseObjectToXml(ReportModelCollection[currentindexold].ExpectedResult);
                    }

                    if (ReportModelCollection[currentindexold].SourceQueryRows != null)
                    {
                        model.SourceQueryRows = ObjectToXMLGeneric<CustomValidationModelCollection>.ParseObjectToXml(ReportModelCollection[currentindexold].SourceQueryRows);
                    }

                    if (ReportModelCollection[currentindexold].TargetQueryRows != null)
                    {
                        model.TargetQueryRows = ObjectToXMLGeneric<CustomValidationModelCollection>.ParseObjectToXml(ReportModelCollection[currentindexold].TargetQueryRows);
                    }

                    if (ReportModelCollection[currentindexold].ReportAttributes != null)
                    {
                        model.ReportAttributes = ObjectToXMLGeneric<ReportAttributesCollection>.ParseObjectToXml(ReportModelCollection[currentindexold].ReportAttributes);
                    }
                    if (ReportModelCollection[currentindexold].ReportParameters != null)
                    {
                        model.ReportParameters = ObjectToXMLGeneric<ReportParameterCollection>.ParseObjectToXml(ReportModelCollection[currentindexold].ReportParameters);
                    }
                    // Column and key mappings are serialized without CDATA when isNativeSQL is 1.
                    // Key mappings also skip CDATA for WebPageBI, judged by the view model's
                    // BIModel. In all other cases the plain XML form is used.
                    if (ReportModelCollection[currentindexold].ColumnMapping != null)
                    {
                        if (ReportModelCollection[currentindexold].isNativeSQL == 1)
                        {
                            model.ColumnMapping = ObjectToXMLGeneric<ReportColumnMappingModelCollection>.ParseObjectToXmlIgnoreCDATA(ReportModelCollection[currentindexold].ColumnMapping);
                        }
                        else
                        {
                            model.ColumnMapping = ObjectToXMLGeneric<ReportColumnMappingModelCollection>.ParseObjectToXml(ReportModelCollection[currentindexold].ColumnMapping);
                        }
                    }
                    if (ReportModelCollection[currentindexold].KeyMapping != null)
                    {
                        if (ReportModelCollection[currentindexold].isNativeSQL == 1)
                        {
                            model.KeyMapping = ObjectToXMLGeneric<ReportColumnMappingModelCollection>.ParseObjectToXmlIgnoreCDATA(ReportModelCollection[currentindexold].KeyMapping);
                        }
                        else if (BIModel.BI_Type.softwareType == BISoftware.WebPageBI)
                        {
                            model.KeyMapping = ObjectToXMLGeneric<ReportColumnMappingModelCollection>.ParseObjectToXmlIgnoreCDATA(ReportModelCollection[currentindexold].KeyMapping);
                        }
                        else
                        {
                            model.KeyMapping = ObjectToXMLGeneric<ReportColumnMappingModelCollection>.ParseObjectToXml(ReportModelCollection[currentindexold].KeyMapping);
                        }
                    }

                    if (ReportModelCollection[currentindexold].CustomValidationData != null)
                    {
                        model.CustomValidationData = ObjectToXMLGeneric<CustomValidationModelCollection>.ParseObjectToXmlIgnoreCDATA(ReportModelCollection[currentindexold].CustomValidationData);
                    }

                    // ExcludedAttributes are copied only when the connection has
                    // Basic_Information_Flag set.
                    if (model.BIModel.Basic_Information_Flag)
                    {
                        model.ExcludedAttributes = ReportModelCollection[currentindexold].ExcludedAttributes;
                    }

                    // For BUSINESS_OBJECTS, the secondary attributes are replaced when the old and
                    // new values differ after trimming. For example, a stored ' A ' and a new 'A'
                    // match, so nothing changes. When only the stored value exists and it is not
                    // blank, the stored value becomes the new null. When the stored value is null,
                    // a new value is not copied.
                    if ((model.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS) )
                         
                    {
                        string newAttribute  = ReportModelCollection[currentindexold].SecondaryAttributes;
                        string oldAttribute = model.SecondaryAttributes;
                        if(oldAttribute != null & newAttribute != null)
                        {
                            oldAttribute = oldAttribute.Trim();
                            newAttribute = newAttribute.Trim();
                            if (oldAttribute != newAttribute)
                            {
                                model.SecondaryAttributes = ReportModelCollection[currentindexold].SecondaryAttributes;
                            }
                        }
                        else if(oldAttribute!= null )
                        {
                            if(oldAttribute.ToString().Trim() != "")
                            model.SecondaryAttributes = ReportModelCollection[currentindexold].SecondaryAttributes;
                        }
                        

                    }

                    if (ReportModelCollection[currentindexold].PostRunStepData != null)
                    {
                        model.PostRunStepData = ObjectToXMLGeneric<PostRunStepModelCollection>.ParseObjectToCDataXml(ReportModelCollection[currentindexold].PostRunStepData);
                    }

                    // The stored report is updated before any dirty flag is set. If UpdateRecord
                    // throws, the flags and run-history marks below are skipped and the catch sets
                    // IsSaveFailed.
                    BusinessLogic<ReportModel>.UpdateRecord(model);
                    if (SelectedrunHistory != null)
                    {
                        OnPropertyChanged(() => SelectedrunHistory);
                    }
                    // The view model, the shared tree data and the row are all marked as holding
                    // unsaved changes.
                    IsDirty = true;
                    TreeModelData.Instance.IsHaveUnSavedChanges = true;
                    ReportModelCollection[currentindexold].IsDirty = true;
                    // When parameters changed, the stored run history with the highest RunId is
                    // marked dirty and written back, and every run history held on the row is
                    // flagged dirty in memory. With no stored history, nothing is marked.
                    // _isParameterChanged is cleared further down in all cases that reach it.
                    if (_isParameterChanged)
                    {
                        var runhistory = BusinessLogic<ReportRunHistoryCollection>.GetRecordList(BusinessLogic<ReportModel>.GetRecord(ReportModelCollection[currentindexold].Id));
                        if (runhistory.Count() > 0)
                        {
                            {
                                ReportRunHistory historyModel = runhistory.OrderByDescending(r => r.RunId).FirstOrDefault();
                                if (historyModel != null)
                                {
                                    historyModel.IsDirty = true;
                                    BusinessLogic<ReportRunHistory>.UpdateRecord(historyModel);
                                }
                                ReportModelCollection[currentindexold].RunHistories = ReportModelCollection[currentindexold].RunHistories.Select(x => { x.IsDirty = true; return x; }).ToList();
                            }

                        }
                    }

                    // The row's first-screen edits are settled only after the update and the dirty
                    // marks.
                    FirstScreenCancelChanges(currentindexold);
                    if (SelectPlan != null)
                    {
                        // SelectPlan is swapped for the list entry that IndexOf finds equal to it,
                        // and that entry is marked dirty.
                        SelectPlan = TreeModelData.Instance.TestPlans[TreeModelData.Instance.TestPlans.IndexOf(SelectPlan)];
                        SelectPlan.IsDirty = true;
                    }

                    _isParameterChanged = false;
                    // Attribute changes are audited against SelectPlan, taken as a TestPlan, using
                    // auditableVM.
                    var auditLog = new AuditLogging<ReportModelCollection, ReportModelCollection>(this.SelectPlan as TestPlan, auditableVM, 8);
                    auditLog.LogAttributeChanges();
                    // The validation and save flags are only read here; they are not recomputed.
                    // When the validation flag is set, an error is logged and shown and the lambda
                    // returns, which skips the reset of ISaveFirstScreenData at the end.
                    if (IsvalidationFailed == true)
                    {
                        IsvalidationFailed = true;
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV251"));
                        Notification.Instance.ShowBottomRight("Error", GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV251"), 5000, NotificationType.Error);
                        return;
                    }
                    else
                    {
                        IsvalidationFailed = false;

                        Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV249"));
                    }
                    // A save failure that is already flagged shows the message for the row's own
                    // ErrorCode, and it also returns before ISaveFirstScreenData is reset.
                    if (IsSaveFailed == true)
                    {
                        IsSaveFailed = true;
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(ReportModelCollection[currentindexold].ErrorCode));
                        Notification.Instance.ShowBottomRight("Error", GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(ReportModelCollection[currentindexold].ErrorCode), 5000, NotificationType.Error);
                        return;
                    }
                    else
                    {
                        IsSaveFailed = false;

                        Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV249"));
                    }

                }
                catch (Exception ex)
                {
                    // Any exception, such as a missing connection or stored report, marks the save
                    // as failed. ISaveFirstScreenData is still reset afterwards, because execution
                    // continues past the catch.
                    IsSaveFailed = true;
                    Logger4Net.WriteException(ex);
                }

                ISaveFirstScreenData = false;
                return;
            }));
        }

        /// <summary>
        /// Rebuilds the second-screen state of the row at currentindexold from the stored report,
        /// but only when that report has at least one run history. Otherwise only the selection
        /// restore and the tab reload below run. Each stored XML collection is parsed back, with an
        /// empty collection used when parsing gives null. The connection's type list then decides
        /// which document, page report or MS report the row shows. ISecondScreenData is cleared
        /// after the dispatcher work, whether or not that work failed.
        /// </summary>
        private async Task LoadSecondScreenData()
        {
            await Task.Run(() => DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                try
                {
                    SelectedrunHistory = null;
                    SelectedrunHistory = null;
                    ReportModel selectedtestcase = BusinessLogic<ReportModel>.GetRecord(ReportModelCollection[currentindexold].Id);
                    // Only the run history with the highest RunId is fetched. It is used to check
                    // that one exists and, for WebPageBI, to read its Wiremock_UserNamePassword
                    // value.
                    var currentRunhistory = BusinessLogic<ReportRunHistoryCollection>.GetRecordList(selectedtestcase).OrderByDescending(r => r.RunId).FirstOrDefault();
                    if (currentRunhistory != null)
                    {
                        PreRunStepModelCollection prestep_collection = XMLToObjectGeneric<PreRunStepModelCollection>.CopyXmlToObject(selectedtestcase.PreRunStepData);
                        if (prestep_collection == null)
                            prestep_collection = new PreRunStepModelCollection();

                        ReportModelCollection[currentindexold].PreRunStepData = prestep_collection;

                        CustomValidationModelCollection extraChecks = XMLToObjectGeneric<CustomValidationModelCollection>.CopyXmlToObject(selectedtestcase.ExpectedResult);
                        if (extraChecks == null)
                            extraChecks = new CustomValidationModelCollection();

                        ReportModelCollection[currentindexold].ExpectedResult = extraChecks;

                        CustomValidationModelCollection SourceQueryRows = XMLToObjectGeneric<CustomValidationModelCollection>.CopyXmlToObject(selectedtestcase.SourceQueryRows);
                        if (SourceQueryRows == null)
                            SourceQueryRows = new CustomValidationModelCollection();

                        ReportModelCollection[currentindexold].SourceQueryRows = SourceQueryRows;

                        CustomValidationModelCollection TargetQueryResult = XMLToObjectGeneric<CustomValidationModelCollection>.CopyXmlToObject(selectedtestcase.TargetQueryRows);
                        if (TargetQueryResult == null)
                            TargetQueryResult = new CustomValidationModelCollection();

                        ReportModelCollection[currentindexold].TargetQueryRows = TargetQueryResult;

                        ReportAttributesCollection ReportAttributes = XMLToObjectGeneric<ReportAttributesCollection>.CopyXmlToObject(selectedtestcase.ReportAttributes);
                        if (ReportAttributes == null)
                            ReportAttributes = new ReportAttributesCollection();

                        ReportModelCollection[currentindexold].ReportAttributes = ReportAttributes;

                        ReportParameterCollection ReportParameters = XMLToObjectGeneric<ReportParameterCollection>.CopyXmlToObject(selectedtestcase.ReportParameters);
                        if (ReportParameters == null)
                            ReportParameters = new ReportParameterCollection();

                        ReportModelCollection[currentindexold].ReportParameters = ReportParameters;

                        ReportColumnMappingModelCollection ColumnMapping = XMLToObjectGeneric<ReportColumnMappingModelCollection>.CopyXmlToObject(selectedtestcase.ColumnMapping);
                        if (ColumnMapping == null)
                            ColumnMapping = new ReportColumnMappingModelCollection();

                        ReportModelCollection[currentindexold].ColumnMapping = ColumnMapping;

                        ReportColumnMappingModelCollection KeyMapping = XMLToObjectGeneric<ReportColumnMappingModelCollection>.CopyXmlToObject(selectedtestcase.KeyMapping);
                        if (KeyMapping == null)
                            KeyMapping = new ReportColumnMappingModelCollection();

                        ReportModelCollection[currentindexold].KeyMapping = KeyMapping;

                        CustomValidationModelCollection CustomValidationData = XMLToObjectGeneric<CustomValidationModelCollection>.CopyXmlToObject(selectedtestcase.CustomValidationData);
                        if (CustomValidationData == null)
                            CustomValidationData = new CustomValidationModelCollection();

                        ReportModelCollection[currentindexold].CustomValidationData = CustomValidationData;

                        ReportModelCollection[currentindexold].ExcludedAttributes = selectedtestcase.ExcludedAttributes;

                        ReportModelCollection[currentindexold].SecondaryAttributes = selectedtestcase.SecondaryAttributes;


                        PostRunStepModelCollection PostRunData = XMLToObjectGeneric<PostRunStepModelCollection>.CopyXmlToObject(selectedtestcase.PostRunStepData);
                        if (PostRunData == null)
                            PostRunData = new PostRunStepModelCollection();

                        ReportModelCollection[currentindexold].PostRunStepData = PostRunData;

                        // Clearing _selectedDocIndex, _selectedDocRunHistoryIndex and
                        // _selectedItemRunhistory means that, after this reload, both tab indexes
                        // below are set to null and saved run-history parts are not reapplied.
                        // _selectedItem is kept, so saved document parts can still be restored.
                        ReportModelCollection[currentindexold].TestPlan = BIModel;
                        _selectedDocIndex = null;
                        _selectedDocRunHistoryIndex = null;
                        _selectedItemRunhistory = null;
                        // The first entry that matches a branch wins, through break. A
                        // BUSINESS_OBJECTS entry of the connection's own type and version sets the
                        // document and its run history. Then a BUSINESS_OBJECTS or COGNOS entry of
                        // any version sets the page report, and an MSMS_Reports entry of any
                        // version sets the MS document. WebPageBI and MSPRS_Reports entries must
                        // match the connection's type and version, and the MSPRS_Reports branch
                        // has no break, so the loop goes on past it.
                        foreach (var item in BIModel.BITypesCollection)
                        {
                            if (item.softwareType == BIModel.BI_Type.softwareType && item.Version == BIModel.BI_Type.Version && ((item.softwareType == BISoftware.BUSINESS_OBJECTS) || (item.softwareType == BISoftware.BUSINESS_OBJECTS)))
                            {
                                ReportModelCollection[currentindexold].SelectedDocument = new SAPBIDocument(item.document, false);
                                ReportModelCollection[currentindexold].SelectedrunHistory = new SAPBIDocument(item.document.runHistory, false);

                                break;
                            }
                            else if ((item.softwareType == BISoftware.BUSINESS_OBJECTS) || ((item.softwareType == BISoftware.COGNOS)))
                            {
                                ReportModelCollection[currentindexold].SelectedPage_Report = item.page_report;
                                break;
                            }
                            else if ((item.softwareType == BISoftware.MSMS_Reports))
                            {
                                ReportModelCollection[currentindexold].SelectedMSReport = new MSDocument(item.ms_document, false);
                                ReportModelCollection[currentindexold].SelectedrunHistory = new MSDocument(item.ms_document.runHistory, false);
                                break;
                            }
                            else if (item.softwareType == BIModel.BI_Type.softwareType && item.Version == BIModel.BI_Type.Version && (item.softwareType == BISoftware.WebPageBI))
                            {
                                try
                                {
                                    // Before the parameters are changed, three objects are kept in
                                    // the temp directory under fixed names: the unchanged row, the
                                    // latest run's Wiremock_UserNamePassword value and the parsed
                                    // parameters.
                                    BusinessLogic<ReportModel>.SaveObjectInTempDir(ReportModelCollection[currentindexold], "OriginalReportModel");
                                    BusinessLogic<ReportModel>.SaveObjectInTempDir(currentRunhistory.Wiremock_UserNamePassword, "WiremockConfiguraionGUI");
                                    JObject Paramsjobject = (JObject)JsonConvert.DeserializeObject(ReportModelCollection[currentindexold].Parameters);
                                    BusinessLogic<ReportModel>.SaveObjectInTempDir(Paramsjobject, "recordedjson");

                                    // Parameters is a JSON object whose Input_NODES_JSON,
                                    // Output_NODES_JSON and Chaining_NODES_JSON properties hold
                                    // JSON text. If one of them is missing, its ToString call
                                    // throws, and the inner catch logs that before the loop
                                    // breaks.
                                    JObject jsonParameters = JObject.Parse(ReportModelCollection[currentindexold].Parameters);
                                    JObject Chaining_Nodes_JSON_Object = new JObject();
                                    JObject Input_Nodes_JSON_Object = JObject.Parse(jsonParameters["Input_NODES_JSON"].ToString());
                                    JObject Output_Nodes_JSON_Object = JObject.Parse(jsonParameters["Output_NODES_JSON"].ToString());
                                    string chainKey = "inline_chaining_nodes";

                                    // Empty chaining text leaves the chaining object empty and
                                    // switches the key to inline_chaining_nodes_with_parent_id.
                                    // The empty object cannot contain that key, so the chaining
                                    // step below is skipped.
                                    if (jsonParameters["Chaining_NODES_JSON"].ToString() != "")
                                    {
                                        Chaining_Nodes_JSON_Object = JObject.Parse(jsonParameters["Chaining_NODES_JSON"].ToString());
                                    }
                                    else
                                    {
                                        chainKey = "inline_chaining_nodes_with_parent_id";
                                    }

                                    // Both node sets are marked as not edited by hand before they
                                    // are processed.
                                    Output_Nodes_JSON_Object["ManualQueryTextEditing"] = false;
                                    // Nodes whose DOA_generated value renders as 'True' are
                                    // dropped from this local token list; a JSON boolean true
                                    // prints as 'True' through ToString.
                                    List<JToken> destinationNodes = Output_Nodes_JSON_Object.SelectTokens(@"$.destination.nodes[*]").ToList();
                                    List<string> DOANames = new List<string>();
                                    for (int nodeCount = 0; nodeCount < destinationNodes.Count; nodeCount++)
                                    {
                                        if (destinationNodes[nodeCount]["DOA_generated"].ToString() == "True")
                                        {
                                            destinationNodes.RemoveAt(nodeCount);
                                        }
                                    }

                                    // The same DOA_generated filter is applied to the source
                                    // nodes. Below, source node i is paired by position with
                                    // inline chaining node i.
                                    List<JToken> sourceNodes = Output_Nodes_JSON_Object.SelectTokens(@"$.source.nodes[*]").ToList();
                                    for (int nodeCount = 0; nodeCount < sourceNodes.Count; nodeCount++)
                                    {
                                        if (sourceNodes[nodeCount]["DOA_generated"].ToString() == "True")
                                        {
                                            sourceNodes.RemoveAt(nodeCount);
                                        }
                                    }
                                    // The output nodes are written back into the parameters as a
                                    // new token parsed from the object's text.
                                    jsonParameters["Output_NODES_JSON"] = JToken.Parse(Output_Nodes_JSON_Object.ToString());

                                    Input_Nodes_JSON_Object["ManualQueryTextEditing"] = false;
                                    // Chaining nodes are processed only when the chaining object
                                    // holds chainKey and lists at least one inline chaining node.
                                    if (Chaining_Nodes_JSON_Object.ContainsKey(chainKey))
                                    {
                                        List<JToken> chainindNodes = Input_Nodes_JSON_Object.SelectTokens(@"$.source.nodes[*]").ToList();

                                        List<JToken> iccchainingNodes = new List<JToken>();
                                        iccchainingNodes = Chaining_Nodes_JSON_Object.SelectTokens(@"$.inline_chaining_nodes[*]").ToList();

                                        if (iccchainingNodes.Count > 0)
                                        {
                                            for (int i = 0; i < iccchainingNodes.Count; i++)
                                            {
                                                var chaining_node = iccchainingNodes[i];

                                                // For each chaining node i, the SelectedNode,
                                                // AllNodes and GroupBy SQL editors are each read
                                                // into a SQLEditorNodesHelper by re-running the same
                                                // path query.
                                                Selvivik.Common.Helper.SQLEditorNodesHelper selectedNodeSQLEditor = Chaining_Nodes_JSON_Object.SelectTokens(@"$.inline_chaining_nodes[*]").ToList()[i]["SelectedNode"]["SQLEditor"].ToObject<Selvivik.Common.Helper.SQLEditorNodesHelper>();
                                                selectedNodeSQLEditor.ContainDOAGeneratedColumns = false;
                                                Selvivik.Common.Helper.SQLEditorNodesHelper allNodesSQLEditor = Chaining_Nodes_JSON_Object.SelectTokens(@"$.inline_chaining_nodes[*]").ToList()[i]["AllNodes"]["SQLEditor"].ToObject<Selvivik.Common.Helper.SQLEditorNodesHelper>();
                                                Selvivik.Common.Helper.SQLEditorNodesHelper groupByNodeSQLEditor = Chaining_Nodes_JSON_Object.SelectTokens(@"$.inline_chaining_nodes[*]").ToList()[i]["GroupBy"]["SQLEditor"].ToObject<Selvivik.Common.Helper.SQLEditorNodesHelper>();

                                                // For Advanced nodes, the manual query token, the
                                                // selected columns and the query columns are copied
                                                // onto source node i's SQLEditor. After that, the
                                                // helper's query fields are emptied.
                                                if ((Selvivik.Entities.IccNodeType)selectedNodeSQLEditor.SQLTypeMode == Selvivik.Entities.IccNodeType.Advanced)
                                                {
                                                    sourceNodes[i]["SQLEditor"]["WebPageQuery"] = selectedNodeSQLEditor.nodeQueryInfo.SQLQueryManualToken;
                                                    sourceNodes[i]["SQLEditor"]["WebPageQuerycolumns"] = selectedNodeSQLEditor.nodeQueryInfo.Selectedcolumns;
                                                    sourceNodes[i]["SQLEditor"]["QueryColumnsDictionaryString"] = selectedNodeSQLEditor.nodeQueryInfo.QueryColumns;


                                                    selectedNodeSQLEditor.nodeQueryInfo.Selectedcolumns = "";
                                                    selectedNodeSQLEditor.nodeQueryInfo.SQLQueryManualToken = "";
                                                    selectedNodeSQLEditor.nodeQueryInfo.SelectedSQLQuery = "";
                                                    selectedNodeSQLEditor.nodeQueryInfo.QueryColumns.Clear();
                                                    selectedNodeSQLEditor.nodeQueryInfo.SQLImportTokens.Clear();
                                                    selectedNodeSQLEditor.nodeQueryInfo.SQLQueryManualToken.Clear();

                                                }

                                            }

                                            // The parameters are written back as compact JSON, and
                                            // only when there was at least one inline chaining
                                            // node.
                                            ReportModelCollection[currentindexold].Parameters = jsonParameters.ToString(Newtonsoft.Json.Formatting.None);
                                        }
                                    }
                                }
                                catch (Exception exception)
                                {
                                    Logger4Net.WriteException(exception);
                                }
                                break;
                            }
                            else if (item.softwareType == BIModel.BI_Type.softwareType && item.Version == BIModel.BI_Type.Version && (item.softwareType == BISoftware.MSPRS_Reports))
                            {
                                try
                                {
                                    // For MSPRS_Reports, the last report whose reportPath equals
                                    // the row's SapReportProjectPath is chosen. With no match, a
                                    // new empty ReportInformation is used instead.
                                    if (BIModel.BI_Type.softwareType == BISoftware.MSPRS_Reports)
                                    {
                                        ReportInformation selectedReportInfo = new ReportInformation();
                                        foreach (var report in BIModel.ReportsCollectionModel.reportInformation)
                                        {
                                            if (report.reportPath == ReportModelCollection[currentindexold].SapReportProjectPath)
                                            {
                                                selectedReportInfo = report;
                                            }
                                        }
                                        var query = selectedReportInfo.queryInformation.Where(r => r.reportPath == ReportModelCollection[currentindexold].SapReportProjectPath);
                                        if (query != null)
                                        {
                                            if (query.Count() > 0)
                                            {
                                                // The query must match both the path and the row's
                                                // Report_Tag. When it is found, its text becomes
                                                // DataPreviewSql and the row's CustomValidationData
                                                // is cleared. The data is then refilled with a
                                                // single developer-query entry in edit view, built
                                                // from the first result set, because the loop breaks
                                                // after one pass.
                                                QueryInformation queryInformation = query.Where(r => r.reportPath == ReportModelCollection[currentindexold].SapReportProjectPath && r.query == ReportModelCollection[currentindexold].Report_Tag)
                                                    .FirstOrDefault();
                                                if (queryInformation != null)
                                                {
                                                    ReportModelCollection[currentindexold].DataPreviewSql = queryInformation.query;
                                                    ReportModelCollection[currentindexold].CustomValidationData.Clear();
                                                    foreach (ReportAttributesCollection attributeInformation in queryInformation.queryResults)
                                                    {
                                                        CustomValidationModel customValidationModel = new CustomValidationModel();
                                                        var validationType = ValidationType.DEVELOPER_QUERY;
                                                        customValidationModel.ValidationType = validationType;
                                                        customValidationModel.ViewType = enum_ViewStates.Edit;
                                                        customValidationModel.Items = attributeInformation;
                                                        ReportModelCollection[currentindexold].CustomValidationData.Add(customValidationModel);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception exception)
                                {
                                    Logger4Net.WriteException(exception);
                                }
                            }
                        }
                        // Change notices for the row and its CustomValidationData are raised
                        // before the row's second-screen edits are settled.
                        OnPropertyChanged(() => ReportModelCollection[currentindexold]);
                        OnPropertyChanged(() => ReportModelCollection[currentindexold].CustomValidationData);

                        SecondScreenCancelChanges(currentindexold);
                    }

                    // Both restore steps depend on the row having a selected document. The
                    // attributes tab index and the second tab index come from the cached values,
                    // and any cached selected parts are copied back, each copy followed by
                    // SecondScreenCancelChanges.
                    if (ReportModelCollection[currentindexold] != null && ReportModelCollection[currentindexold].SelectedDocument != null)
                    {
                        ReportAttributes.SelectedIndex = _selectedDocIndex;
                        if (_selectedItem != null && _selectedItem.Selected_Parts != null)
                        {
                            ReportModelCollection[currentindexold].SelectedDocument.Selected_Parts = _selectedItem.Selected_Parts;
                            SecondScreenCancelChanges(currentindexold);
                        }

                    }
                    if (ReportModelCollection[currentindexold] != null && ReportModelCollection[currentindexold].SelectedDocument != null)
                    {
                        SecondScreenTab.SelectedIndex = _selectedDocRunHistoryIndex;
                        if (_selectedItemRunhistory != null && _selectedItemRunhistory.Selected_Parts != null)
                        {
                            ReportModelCollection[currentindexold].SelectedrunHistory.Selected_Parts = _selectedItemRunhistory.Selected_Parts;
                            SecondScreenCancelChanges(currentindexold);

                        }

                    }

                    // When the second tab is active, LoadSecondScreen is waited on synchronously
                    // inside the dispatcher call.
                    if (currentTabIndex == 1)
                    {
                        LoadSecondScreen().Wait();
                    }

                    if (ConfigDebugSettings.IsDebugFlag == true)
                    {
                        Logger4Net.Write(LogLevel.Debug, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xSNF63"));
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                return;
            }));
            ISecondScreenData = false;
        }

        /// <summary>
        /// Caches the row's selected document and run-history selection in _selectedItem and
        /// _selectedItemRunhistory; LoadSecondScreenData reapplies their selected parts. It then
        /// marks the view model and the row dirty and clears _isParameterChanged. Nothing is
        /// written to storage here, and ISaveSecondScreenData is cleared even after a logged
        /// failure.
        /// </summary>
        private async Task SaveSecondScreen()
        {
            await Task.Run(() => DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                try
                {
                    //Save Second Screen
                    _selectedItem = ReportModelCollection[currentindexold].SelectedDocument;
                    _selectedItemRunhistory = ReportModelCollection[currentindexold].SelectedrunHistory;

                    if (SelectedrunHistory != null)
                        OnPropertyChanged(() => SelectedrunHistory);
                    IsDirty = true;
                    _isParameterChanged = false;
                    SecondScreenCancelChanges(currentindexold);
                    ReportModelCollection[currentindexold].IsDirty = true;
                }
                catch (Exception ex)
                {
                    IsSaveFailed = true;
                    Logger4Net.WriteException(ex);
                }
                ISaveSecondScreenData = false;

                return;
            }));
        }

        /// <summary>
        /// Reloads the row's run histories from storage and splits them by BitMask: 1 goes to
        /// RunHistoriesRunMode, 2 to RunHistoriesBenchMarkMode, 4 to RunHistoriesCompareMode and 3
        /// to RunHistoriesRunAndBenchMarkMode. Any other value appears only in the full list.
        /// TotalReportRows is the sum over all histories, so rows of 10, 5 and 0 give 15.
        /// </summary>
        private async Task LoadRunHistoryData()
        {
            await Task.Run(() => DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                try
                {
                    var selectedtestcase = BusinessLogic<ReportModel>.GetRecord(ReportModelCollection[currentindexold].Id);
                    ReportModelCollection[currentindexold].RunHistories = BusinessLogic<ReportRunHistoryCollection>.GetRecordList(selectedtestcase);
                    foreach (var _collection in ReportModelCollection[currentindexold].RunHistories)
                    {
                        _collection.LastRunStatus = (enum_Result)_collection.LastRunStatus;
                        // For MSMS_Reports plans, a history with no MsDocument_ExportPath but with
                        // an ExportPath gets one built from the server selection, '/', Project_Id,
                        // '/cubes/' and ExportPath. For example, selection 'srv', project 7 and
                        // path 'out.csv' give 'srv/7/cubes/out.csv'.
                        if (((TestPlan)selectedtestcase.TestPlan).BIModel.BI_Type.softwareType == BISoftware.MSMS_Reports)
                        {
                            if (String.IsNullOrEmpty(_collection.MsDocument_ExportPath))
                            {
                                if (!String.IsNullOrEmpty(_collection.ExportPath))
                                {
                                    _collection.MsDocument_ExportPath = BIModel.ms_serverconnection.Selection
                                        + "/" + BIModel.Project_Id + "/cubes/" + _collection.ExportPath;
                                }
                            }
                        }
                    }
                    ReportRunHistoryCollection collection = new ReportRunHistoryCollection(from item in ReportModelCollection[currentindexold].RunHistories
                                                                                           where item.BitMask == 1
                                                                                           select item);
                    ReportModelCollection[currentindexold].RunHistoriesRunMode = collection;
                    collection = new ReportRunHistoryCollection(from item in ReportModelCollection[currentindexold].RunHistories
                                                                where item.BitMask == 2
                                                                select item);
                    ReportModelCollection[currentindexold].RunHistoriesBenchMarkMode = collection;
                    collection = new ReportRunHistoryCollection(from item in ReportModelCollection[currentindexold].RunHistories
                                                                where item.BitMask == 4
                                                                select item);
                    ReportModelCollection[currentindexold].RunHistoriesCompareMode = collection;
                    collection = new ReportRunHistoryCollection(from item in ReportModelCollection[currentindexold].RunHistories
                                                                where item.BitMask == 3
                                                                select item);
                    ReportModelCollection[currentindexold].RunHistoriesRunAndBenchMarkMode = collection;
                    ReportModelCollection[currentindexold].TotalReportRows = ReportModelCollection[currentindexold].RunHistories.Sum(p => p.TotalReportRows);

                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                return;
            }));
        }

        /// <summary>
        /// Reloads the row's run histories. Each entry of collection whose ReportModel Id matches
        /// the row then gets the view model's BIModel, plus the same MSMS_Reports export-path
        /// fill-in as LoadRunHistoryData.
        /// </summary>
        private async Task LoadStatisticsData()
        {

            await Task.Run(() => DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                try
                {
                    var selectedtestcase = BusinessLogic<ReportModel>.GetRecord(ReportModelCollection[currentindexold].Id);
                    ReportModelCollection[currentindexold].RunHistories = BusinessLogic<ReportRunHistoryCollection>.GetRecordList(selectedtestcase);

                    foreach (var _collection in collection.Where(p => p.ReportModel.Id == ReportModelCollection[currentindexold].Id))
                    {
                        _collection.BIModel = BIModel;
                        _collection.LastRunStatus = (enum_Result)_collection.LastRunStatus;
                        if (((TestPlan)selectedtestcase.TestPlan).BIModel.BI_Type.softwareType == BISoftware.MSMS_Reports)
                        {
                            if (String.IsNullOrEmpty(_collection.MsDocument_ExportPath))
                            {
                                if (!String.IsNullOrEmpty(_collection.ExportPath))
                                {
                                    _collection.MsDocument_ExportPath = BIModel.ms_serverconnection.Selection
                                        + "/" + BIModel.Project_Id + "/cubes/" + _collection.ExportPath;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                return;
            }));
        }

        /// <summary>
        /// Fetches the stored report and then, inside the dispatcher call, synchronously loads the
        /// second screen for tab 1 or the run history for tab 2; any other tab loads nothing. A row
        /// index with no stored report throws, and the throw is logged. ISecondScreenData and
        /// IRunHistory are cleared afterwards even when loading failed.
        /// </summary>
        private async Task LoadRunScreen()
        {
            await Task.Run(() => DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                try
                {
                    ReportModel selectedtestcase = BusinessLogic<ReportModel>.GetRecord(ReportModelCollection[currentindexold].Id);

                    if (currentTabIndex == 1)
                    {
                        LoadSecondScreen().Wait();
                    }
                    else if (currentTabIndex == 2)
                    {
                        LoadRunHistoryData().Wait();
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                return;
            }));
            ISecondScreenData = false;
            IRunHistory = false;
            ISecondScreenData = false;
        }

        /// <summary>
        /// Runs the same steps as LoadRunScreen: tab 1 loads the second screen, tab 2 the run
        /// history, and the same two flags are cleared afterwards.
        /// </summary>
        private async Task LoadRunHistoryScreen()
        {
            await Task.Run(() => DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                try
                {
                    ReportModel selectedtestcase = BusinessLogic<ReportModel>.GetRecord(ReportModelCollection[currentindexold].Id);

                    if (currentTabIndex == 1)
                    {
                        LoadSecondScreen().Wait();
                    }
                    else if (currentTabIndex == 2)
                    {
                        LoadRunHistoryData().Wait();
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                return;
            }));
            ISecondScreenData = false;
            IRunHistory = false;
            ISecondScreenData = false;
        }

        /// <summary>
        /// Runs the same steps as LoadRunScreen: tab 1 loads the second screen, tab 2 the run
        /// history, and ISecondScreenData and IRunHistory are cleared afterwards.
        /// </summary>
        private async Task LoadStatisticsScreen()
        {
            await Task.Run(() => DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                try
                {
                    ReportModel selectedtestcase = BusinessLogic<ReportModel>.GetRecord(ReportModelCollection[currentindexold].Id);

                    if (currentTabIndex == 1)
                    {
                        LoadSecondScreen().Wait();
                    }
                    else if (currentTabIndex == 2)
                    {
                        LoadRunHistoryData().Wait();
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                return;
            }));
            ISecondScreenData = false;
            IRunHistory = false;
            ISecondScreenData = false;
        }

        /// <summary>
        /// Loads the same way as LoadRunScreen, but clears IsSecondScreenData and IsRunHistory
        /// instead.
        /// </summary>
        private async Task LoadReportsScreen()
        {
            await Task.Run(() => DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                try
                {
                    ReportModel selectedtestcase = BusinessLogic<ReportModel>.GetRecord(ReportModelCollection[currentindexold].Id);

                    if (currentTabIndex == 1)
                    {
                        LoadSecondScreen().Wait();
                    }
                    else if (currentTabIndex == 2)
                    {
                        LoadRunHistoryData().Wait();
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
                return;
            }));
            IsSecondScreenData = false;
            IsRunHistory = false;
        }

        /// <summary>
        /// Loads the tab at currentTabIndex: 0 the first screen, 1 the second screen, 2 the run
        /// history (with the statistics checkbox text set once it finishes) and 3 the statistics.
        /// Any other index does nothing.
        /// </summary>
        private async Task ProcessNextClick()
        {
            if (currentTabIndex == 0)
            {
                await LoadFirstScreen();
            }
            else if (currentTabIndex == 1)
            {
                await LoadSecondScreen();
            }
            else if (currentTabIndex == 2)
            {
                await LoadRunHistoryData();
                StatisticsCheckboxContent = "Show current run details";
            }
            else if (currentTabIndex == 3)
            {
                await LoadStatisticsData();
            }


        }
    
        /// <summary>
        /// Baselines a benchmark run from a RunHistoryModel row. First the stored benchmark record
        /// is checked, and reports that were deleted, or whose workflow was deleted, are dropped
        /// from it. Then the run is normalized and, on completion, run histories are built and the
        /// statistics row for the new run is marked pending. Any other model type does nothing
        /// beyond the busy indicator. As async void it cannot be awaited; exceptions are logged and
        /// the busy indicator is always cleared in finally.
        /// </summary>
        public async void BenchmarkAction(object model)
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Baselining. Please wait ...");

                // Revalidate GridRowType (and ModelType for compat) from the DB to prevent stale cache
                // issues where the UI action param was built from an outdated cached BIReportModel.
                RunHistoryModel statRow_bm = model as RunHistoryModel;
                // A live record of another type is switched back to Benchmark and saved before any
                // normalizing. A missing or deleted record shows a warning and returns, and
                // finally still clears the busy indicator.
                if (statRow_bm != null && statRow_bm.ModelType != null)
                {
                    BIReportModel dbBIReportModel_bm = BusinessLogic<BIReportModel>.GetRecord(statRow_bm.ModelType.Id);
                    if (dbBIReportModel_bm != null && !dbBIReportModel_bm.IsDeleted &&
                        dbBIReportModel_bm.ModelType != BIModelType.Benchmark)
                    {
                        Logger4Net.Write(LogLevel.Warn, "BenchmarkAction stale action check: BIReportModel " +
                            dbBIReportModel_bm.Id + " has ModelType " + dbBIReportModel_bm.ModelType +
                            " but grid RunType is Benchmark. Restoring to Benchmark.");
                        dbBIReportModel_bm.ModelType = BIModelType.Benchmark;
                        BusinessLogic<BIReportModel>.UpdateRecord(dbBIReportModel_bm);
                    }
                    else if (dbBIReportModel_bm == null || dbBIReportModel_bm.IsDeleted)
                    {
                        string errorMsg = "The benchmark record has been deleted";
                        MessageBox.Show(errorMsg, "CRUX", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }

                if (model is RunHistoryModel)
                {
                    RunHistoryModel statRow = model as RunHistoryModel;
                    if (statRow != null)
                    {
                        // The row's Parameters hold an XML BIReportModel, whose own Parameters
                        // hold the XML list of reports. A null list ends the baseline without any
                        // message.
                        BIReportModel model_param = ExtendParserHelper.ParseXmlToObject(statRow.Parameters, typeof(BIReportModel)) as BIReportModel;
                        ReportModelCollection models = BusinessLogic<ReportModelCollection>.ParseXMLGeneric(model_param.Parameters);
                        if (models != null)
                        {
                            BIModelType oldModelType = model_param.ModelType;
                            // Check for deleted ReportModelIds in the Benchmark BIReportModel
                            // Use fresh Parameters from DB to avoid stale cached model_param
                            BIReportModel dbBIReportModelBench = BusinessLogic<BIReportModel>.GetRecord(statRow.ModelType.Id);
                            if (dbBIReportModelBench != null && !dbBIReportModelBench.IsDeleted)
                            {
                                ReportModelCollection dbReportModelsBench = BusinessLogic<ReportModelCollection>.ParseXMLGeneric(dbBIReportModelBench.Parameters);
                                List<ReportModel> deletedBenchModels = new List<ReportModel>();
                                if (dbReportModelsBench != null)
                                {
                                    // Every report in the stored benchmark is looked up. One that
                                    // is missing, deleted, or in a deleted workflow is collected
                                    // for removal, and a warning records which of those cases
                                    // applied.
                                    foreach (var reportModelItem in dbReportModelsBench)
                                    {
                                        ReportModel dbReportModel = BusinessLogic<ReportModel>.GetRecord(reportModelItem.Id);
                                        bool isDeleted = dbReportModel == null || dbReportModel.IsDeleted;
                                        bool isWorkflowDeleted = TestPlanGeneric<BIModel>.IsWorkflowDeleted(reportModelItem.WorkFlowId);
                                        if (isDeleted || isWorkflowDeleted)
                                        {
                                            deletedBenchModels.Add(reportModelItem);
                                            if (isDeleted)
                                            {
                                                Logger4Net.Write(LogLevel.Warn, "ReportModel " + reportModelItem.Id + " (" + (reportModelItem.ReportName ?? "Unknown") + ") has been deleted. Removing from Benchmark.");
                                            }
                                            else
                                            {
                                                Logger4Net.Write(LogLevel.Warn, "ReportModel " + reportModelItem.Id + " (" + (reportModelItem.ReportName ?? "Unknown") + ") belongs to a deleted workflow. Removing from Benchmark.");
                                            }
                                        }
                                    }
                                }
                                foreach (var d in deletedBenchModels)
                                {
                                    models.Remove(d);
                                }
                                // When anything was removed, model_param.Parameters is saved onto
                                // a freshly fetched record and then read back. models is parsed
                                // again from what was read, so the count check below runs on the
                                // list read back from storage.
                                if (deletedBenchModels.Count > 0)
                                {
                                    // Save updated Parameters to DB
                                    BIReportModel benchInContext = BusinessLogic<BIReportModel>.GetRecord(dbBIReportModelBench.Id);
                                    benchInContext.Parameters = model_param.Parameters;
                                    BusinessLogic<BIReportModel>.UpdateRecord(benchInContext);

                                    // Re-read DB so model_param.Parameters matches what was saved
                                    BIReportModel reloadedBenchModel = BusinessLogic<BIReportModel>.GetRecord(dbBIReportModelBench.Id);
                                    if (reloadedBenchModel != null && !reloadedBenchModel.IsDeleted)
                                    {
                                        model_param.Parameters = reloadedBenchModel.Parameters;
                                        models = BusinessLogic<ReportModelCollection>.ParseXMLGeneric(model_param.Parameters);
                                    }
                                }

                                // If no reports remain, normalization is cancelled with a warning.
                                // This check runs only when the stored benchmark record exists and
                                // is live.
                                if (models.Count == 0)
                                {
                                    MessageBox.Show("All report models in this Business Icon Benchmark have been deleted. Nothing to normalize.", "Benchmark Normalization", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    Logger4Net.Write(LogLevel.Warn, "Benchmark normalization cancelled: all reports in benchmark are deleted.");
                                    return;
                                }
                            }

                            model_param.ModelType = BIModelType.Benchmark;
                            // The connection must be exactly one live entry with the row's
                            // BI_Model id. SingleOrDefault gives null when there is none and
                            // throws when there are more than one; the outer catch logs that
                            // throw.
                            BIModel bi_model = TreeModelData.Instance.BIModelCollection.Where(r => r.Id == statRow.BI_Model.Id && r.IsDeleted == false).SingleOrDefault();

                            // Pass calling page's QA/DEV overrides so normalization uses the correct environment
                            TestCaseStatus status = await TestPlanGeneric<BIModel>.BenchmarkNormalize(bi_model, model_param, statRow.BiServer_QA, model);

                            // Only a COMPLETED status records results. For each report, a history
                            // item takes its rows, exception count, version, test case and run id,
                            // and the report is marked Benchmark. The exception counts are summed
                            // onto the row, so counts of 3 and 2 give an ExceptionCount of 5.
                            if (status.Status == Status.COMPLETED)
                            {
                                RunHistoryModelCollection history = new RunHistoryModelCollection();
                                int nRow = 0;
                                enum_RunStatus state = enum_RunStatus.Success;
                                if (state != enum_RunStatus.Error)
                                {
                                    foreach (var ml in models)
                                    {
                                        ReportRunHistory item = new ReportRunHistory();
                                        item.ActualRows = ml.ActualRows;
                                        item.ExceptionRows = ml.ExceptionCount;
                                        item.ReportModelRunVersionId = ml.RunVersionId;
                                        item.TestPlanModelId = ml.TestCaseId;
                                        item.RunId = ml.RunId;
                                        nRow = nRow + ml.ExceptionCount;
                                        item.AddedBy = statRow.AddedBy;
                                        item.AddedDate = DateTime.Now;
                                        history.Add(item);
                                        ml.LastRunStatus = (int)enum_RunStatus.Benchmark;
                                    }

                                    statRow.ExceptionCount = nRow;
                                    statRow.LastRunStatus = (int)state;

                                    // ReportModelCollection is replaced by the benchmark's reports
                                    // through the application dispatcher, and both it and
                                    // ReportHistoryCollection are announced as changed.
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        ReportModelCollection = models;
                                        OnPropertyChanged(() => ReportModelCollection);
                                        OnPropertyChanged(() => ReportHistoryCollection);
                                    });
                                    
                                    Notification.Instance.ShowBottomRight("Notification", "Business Icon Benchmark Normalization has been completed.", 10000, NotificationType.Information);
                                }
                                else
                                {
                                    MessageBox.Show(status.Message, null, MessageBoxButton.OK);
                                }
                                // The benchmark record's run ids shift: the old current run
                                // becomes PreviousRunId and the normalize result's RunId,
                                // converted to int, becomes CurrentRunId. For example, 41 followed
                                // by 42 leaves Previous 41 and Current 42. The record is saved,
                                // and the row takes the same parameters.
                                statRow.ModelType.Parameters = model_param.Parameters;
                                statRow.ModelType.PreviousRunId = statRow.ModelType.CurrentRunId;
                                statRow.ModelType.CurrentRunId = Convert.ToInt32(status.RunId);
                                BusinessLogic<BIReportModel>.UpdateRecord(statRow.ModelType);
                                statRow.Parameters = model_param.Parameters;

                                //Set the Awaiting Statistics status to do current run statistics
                                StatisticsModel StatisticsRow = TreeModelData.Instance.StatisticsModelCollection.Where(r => r.BIModelId == statRow.BI_Model.Id && r.TestCaseId == statRow.TestCase.Id && r.RunId == statRow.ModelType.CurrentRunId).FirstOrDefault();
                                // The statistics row for this connection, test case and new
                                // current run is set to Statistics_Pending. The second lookup, by
                                // Id, searches the same collection and sets the same status.
                                if(StatisticsRow != null )
                                {
                                    StatisticsRow.LastRunStatus = (int)enum_RunStatus.Statistics_Pending;
                                    StatisticsModel StatisticsModel = TreeModelData.Instance.StatisticsModelCollection.Where(r => r.Id == StatisticsRow.Id).FirstOrDefault();
                                    if(StatisticsModel != null)
                                    {
                                        StatisticsModel.LastRunStatus = (int)enum_RunStatus.Statistics_Pending;
                                    }
                                }

                                statRow.LastRunStatus = (int)state;
                            }
                            else
                            {
                                // A status other than COMPLETED only shows an error toast, and
                                // neither the record nor the row changes.
                                Notification.Instance.ShowBottomRight("ERROR", "Unable to normalize the Business Icon benchmark run.", 5000, NotificationType.Error);
                            }

                            model_param.ModelType = oldModelType;//changed back to So Run status can be updated if you baseline from Statistics window
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Handles a change of grid row by loading the chosen row through ReportInitData, after
        /// offering to save pending IsApplyChanges edits. The value compared with currentindexold
        /// uses NavigationIndex, as in NavigationActionNew. The index passed to ReportInitData uses
        /// the clicked row instead: on later pages it is pageSize*(ipage-1)+row, so a page size of
        /// 25, page 2 and row 3 give 28.
        /// </summary>
        public async void NavigationAction(object item)
        {
            if (item != null)
            {
                var grdStartFrom = item as Telerik.Windows.Controls.RadGridView;
                if (grdStartFrom == null) return;
                int currentindex = grdStartFrom.CurrentRow.Index;
                newactiveindex = currentindex;
                if (currentindex != -1)
                {
                    int nnewactiveindex = 0;
                    if (ipage == 1)
                        nnewactiveindex = newactiveindex;
                    else
                        nnewactiveindex = (pageSize * (ipage - 1)) + NavigationIndex;
                    System.Diagnostics.Debug.WriteLine(" nnewactiveindex : " + nnewactiveindex);
                    if (currentindexold == nnewactiveindex)
                    {
                        return;
                    }
                    else
                    {
                        if (IsApplyChanges)
                        {
                            if (OnApplyChanges())
                            {
                                var result = MessageBox.Show("Do you want to save your changes", GlobalSharedData.INFO_WINDOW_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Question);
                                if (result == MessageBoxResult.Yes)
                                {
                                    // After a successful save, currentindexold takes the
                                    // page-relative row index and the new row is loaded. The
                                    // method then returns, so the load at the end does not run a
                                    // second time.
                                    if (SaveChanges(currentindexold))
                                    {
                                        IsApplyChanges = false;
                                        currentindexold = currentindex;
                                        // PageNumberBox.Value picks the branch, but the inner
                                        // check also needs ipage to be 1. So a page box of 1 with
                                        // ipage not equal to 1 loads nothing.
                                        if (PageNumberBox.Value == 1)
                                        {
                                            if (currentindex >= 0 && ipage == 1)
                                            {
                                                ReportInitData(currentindex);
                                            }
                                        }
                                        else
                                        {
                                            var newnavindex1 = (pageSize * (ipage - 1)) + currentindex;

                                            ReportInitData(newnavindex1);
                                        }
                                        return;
                                    }
                                }
                                else
                                {
                                    // After a No, a second prompt appears only for a row with no
                                    // run history. A successful save there loads the new row and
                                    // returns; in every other case the load below runs without
                                    // saving.
                                    var IsExists = CheckRunHistory(ReportModelCollection[currentindexold]);
                                    if (!IsExists)
                                    {
                                        var result1 = MessageBox.Show(string.Format("If you navigate to another record, changes done to this record will be lost. Would you like to save your changes?"), GlobalSharedData.INFO_WINDOW_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Question);
                                        if (result1 == MessageBoxResult.Yes)
                                        {
                                            if (SaveChanges(currentindexold))
                                            {
                                                IsApplyChanges = false;
                                                currentindexold = currentindex;
                                                if (PageNumberBox.Value == 1)
                                                {
                                                    if (currentindex >= 0 && ipage == 1)
                                                    {
                                                        ReportInitData(currentindex);
                                                    }
                                                }
                                                else
                                                {
                                                    var newnavindex1 = (pageSize * (ipage - 1)) + currentindex;
                                                    ReportInitData(newnavindex1);
                                                }
                                                return;
                                            }

                                        }

                                    }
                                }
                            }
                        }
                        // This path is reached without pending changes, after declining, or after
                        // a failed save. The new row is loaded, but currentindexold is not updated
                        // here.
                        if (PageNumberBox.Value == 1)
                        {
                            if (currentindex >= 0 && ipage == 1)
                            {
                                ReportInitData(currentindex);
                            }
                        }
                        else
                        {
                            var newnavindex = (pageSize * (ipage - 1)) + currentindex;
                            ReportInitData(newnavindex);
                        }

                    }
                }
            }
        }
}
}
