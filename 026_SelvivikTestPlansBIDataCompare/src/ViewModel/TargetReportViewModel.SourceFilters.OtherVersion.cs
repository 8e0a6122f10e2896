/*
 * Lets the user edit the stored filters for one side of a data comparison, chosen by category
 * "Source" or "Target". LoadSourceFilters reads that side's filter and mark byte arrays from
 * DataCompare_Model, decodes them as UTF-8 JSON, and opens a modal filter window chosen by the
 * selected model's software type. When the window closes with a DialogResult of true, the edited
 * collections are serialized back into the same DataCompare_Model byte properties, and
 * SaveTestCases("") is then awaited. Exceptions are logged rather than rethrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Selvivik.Common;
using Newtonsoft.Json;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Common.Data;
using Selvivik.Common.Logging;
using Selvivik.Common.Events;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Microsoft.SqlServer.Server;
using System.Diagnostics.Eventing;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.PowerBI;
using System.Windows.Markup;
using Selvivik.ArchitectedInterfaces;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    // ReSharper disable once RedundantNameQualifier
    // ReSharper disable once PartialTypeWithSinglePart
    /// <summary>
    /// Defines the <see cref="TargetReportViewModel" />.
    /// </summary>
    public partial class TargetReportViewModel
    {
        /// <summary>
        /// The LoadSourceFilters.
        /// </summary>
        private async void LoadSourceFilters(string? category)
        {
            // An exception that escapes an async void method cannot be caught by its caller, so
            // this outer try logs every failure, including ones thrown after an await.
            try
            {
                // Source-side values are loaded first as defaults; the Target branch overwrites
                // model, reportName and both byte arrays, and any other category returns before
                // anything is shown.
                byte[] filterBytes = DataCompare_Model.SourceFiltersData;
                byte[] markBytes = DataCompare_Model.SourceMarksData;
                // Takes the element equal to SelectedModel, so model is null when SelectedModel is
                // not an item of UserCollection_One.
                var model = UserCollection_One.Where(e => e == UserCollection_One.SelectedModel).FirstOrDefault();
                var reportName = DataCompare_Model.Source_Path;
                // The string comparisons here are ordinal and case-sensitive, so "source" matches
                // neither branch; a null category makes ToString throw, and the outer catch logs
                // it.
                if (category!.ToString() == "Source")
                {
                    // An empty Source_Path means no report has been dropped yet, so the user gets
                    // an alert and no filter window opens.
                    if (string.IsNullOrEmpty(DataCompare_Model.Source_Path))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new System.Windows.Controls.TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Please Drag Drop a report.".ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow

                        });
                        return;
                    }

                    filterBytes = DataCompare_Model.SourceFiltersData;
                    markBytes = DataCompare_Model.SourceMarksData;
                }
                else if (category!.ToString() == "Target")
                {
                    // The Target side uses the second user collection's selected model and the
                    // Target path in place of the Source defaults.
                    model = UserCollection_Two.Where(e => e == UserCollection_Two.SelectedModel).FirstOrDefault();
                    reportName = DataCompare_Model.Target_Path;
                    if (string.IsNullOrEmpty(DataCompare_Model.Target_Path))
                    {
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new System.Windows.Controls.TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = "Please Drag Drop a report.".ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow

                        });
                        return;
                    }

                    // These arrays replace the Source defaults, so everything decoded below
                    // belongs to the Target side.
                    filterBytes = DataCompare_Model.TargetFiltersData;
                    markBytes = DataCompare_Model.TargetMarksData;
                }
                else
                {
                    // Any category other than the two exact strings ends the call silently.
                    return;
                }

                // Chooses the editor: POWER_BI models use the PowerBIFilter window, and every
                // other software type falls to the TableauFilter window below.
                if (model!.BI_Type.softwareType.Equals(BISoftware.POWER_BI))
                {
                    // Both collections start empty, so a null or zero-length byte array leaves the
                    // window with no filters and no tables.
                    ObservableCollection<PowerBIFilter> vizObject = new ObservableCollection<PowerBIFilter>();
                    ObservableCollection<DataSetTables> tableList = new ObservableCollection<DataSetTables>();
                    //TABLE LIST
                    if (markBytes != null && markBytes.Length > 0)
                    {
                        // The mark bytes hold a JSON list of DataSetTables, which is handed to
                        // every level of the object hierarchy as FilterTableList.
                        var convertedString = System.Text.Encoding.UTF8.GetString(markBytes); 
                        tableList = JsonConvert.DeserializeObject<ObservableCollection<DataSetTables>>(convertedString);
                    }
                    //FILTER LIST
                    if (filterBytes != null && filterBytes.Length > 0)
                    {
                        var convertedString = System.Text.Encoding.UTF8.GetString(filterBytes);
                        // Filters are deserialized with PowerBIFilterValueConverter registered; a
                        // stored payload of the JSON literal null yields a null collection, which
                        // the next check replaces.
                        vizObject = JsonConvert.DeserializeObject<ObservableCollection<PowerBIFilter>>(convertedString, new JsonConverter[] { new PowerBIFilterValueConverter() });
                    }
                    if (vizObject == null)
                    {
                        vizObject = new ObservableCollection<PowerBIFilter>();
                    }
                    // The inner try logs failures from building the hierarchy, showing the window
                    // or saving, and the method then returns normally.
                    try
                    {
                        if (category!.ToString() == "Source")
                        {
                            // Builds a report, page and visual chain for the Source side, each
                            // level carrying the same GroupId, ReportId, TestPlan and TestCaseId,
                            // with its own Get_*_Filters flag set to true.
                            var reportObj = new PBIReport { Name = DataCompare_Model.Source_SAP_REPORT_CUID, 
                                GroupId = DataCompare_Model.Source_Project_Id, ReportId = DataCompare_Model.Source_Workbook_id,
                                BIModel = UserCollection_One.Where(e => e == UserCollection_One.SelectedModel).FirstOrDefault(),
                                TestPlan = Test_Plan, TestCaseId = DataCompare_Model.TestCaseId, EmbedUrl = DataCompare_Model.Source_SiteId,
                                ModelType = BIModelType.PowerBI,Get_Report_Filters = true,DatasetId = DataCompare_Model.Source_Tab_User_id,
                                WorkspaceName =  DataCompare_Model.Source_tableau_content_url, FilterTableList = tableList
                            };
                            // The page points back to the report through Parent, and the
                            // Children.Add calls below link it the other way too.
                            var pageObj = new PBIPage
                            {
                                Name = DataCompare_Model.Source_View_id, GroupId = DataCompare_Model.Source_Project_Id, ReportId = DataCompare_Model.Source_Workbook_id,
                                Parent = reportObj, BIModel = UserCollection_One.Where(e => e == UserCollection_One.SelectedModel).FirstOrDefault(),
                                TestPlan = Test_Plan, TestCaseId = DataCompare_Model.TestCaseId, ModelType = BIModelType.ReportPage,
                                Get_Page_Filters = true, FilterTableList = tableList
                            };
                            // VisualId and Name both come from Source_Name, and Data_ResultSet is
                            // fixed to Data.
                            var visualObj = new PBIVisual
                            {
                                Name = DataCompare_Model.Source_Name, Data_ResultSet = PBIResultDataType.Data,
                                VisualId = DataCompare_Model.Source_Name, GroupId = DataCompare_Model.Source_Project_Id,
                                ReportId = DataCompare_Model.Source_Workbook_id, Parent = pageObj, 
                                BIModel = UserCollection_One.Where(e => e == UserCollection_One.SelectedModel).FirstOrDefault(),
                                TestPlan = Test_Plan, TestCaseId = DataCompare_Model.TestCaseId, ModelType = BIModelType.Visual,
                                Get_Visual_Filters = true, FilterTableList = tableList
                            };
                            // The visual is added to the page and the page to the report, so the
                            // chain can be walked both up and down from the visual.
                            pageObj.Children.Add(visualObj);
                            reportObj.Children.Add(pageObj);
                            // Only the leaf visual is passed; the report and page are reachable
                            // from it through Parent.
                            var window = new PBIFilterWindow_All(vizObject, model, visualObj)
                            {
                                IsReadOnly = false,
                            };
                            // ShowDialog blocks until the window closes; stored data changes only
                            // when DialogResult is true, and a false or null result leaves both
                            // byte properties untouched.
                            window.ShowDialog();
                            if (window.DialogResult.HasValue && window.DialogResult.HasValue && window.DialogResult.Value)
                            {
                                // A null filter collection leaves SourceFiltersData as it was;
                                // otherwise the collection is written as plain JSON, with no
                                // converter passed to SerializeObject.
                                var filterCollection = window.GetFiltersCollection();
                                if (filterCollection != null)
                                {
                                    filterBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filterCollection));
                                    // Inside the Source branch category is always "Source", so
                                    // this writes SourceFiltersData.
                                    if (category.ToString() == "Source")
                                    {
                                        DataCompare_Model.SourceFiltersData = filterBytes;

                                    }
                                    else if (category.ToString() == "Target")
                                    {
                                        DataCompare_Model.TargetFiltersData = filterBytes;
                                    }
                                }
                                // The table list is saved on its own, so filters can be updated
                                // while the marks stay unchanged, or the reverse.
                                var tableListWindow = window.GetTableListCollection();
                                if (tableListWindow != null)
                                {
                                    markBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(tableListWindow));
                                    if (category.ToString() == "Source")
                                    {
                                        DataCompare_Model.SourceMarksData = markBytes;

                                    }
                                    else if (category.ToString() == "Target")
                                    {
                                        DataCompare_Model.TargetMarksData = markBytes;
                                    }
                                }
                                // Awaited only after both byte properties are assigned, so it runs
                                // with the updated DataCompare_Model values.
                                await SaveTestCases("");
                            }
                        }
                        else if (category!.ToString() == "Target")
                        {
                            // Unlike the Source report, the Target report also gets UsersRoleList
                            // from Target_UserandRoles, and its DatasetId comes from
                            // Target_DatasetId.
                            var reportObj = new PBIReport
                            {
                                Name = DataCompare_Model.Target_SAP_REPORT_CUID, GroupId = DataCompare_Model.Target_Project_Id,
                                ReportId = DataCompare_Model.Target_Workbook_id, BIModel = UserCollection_Two.Where(e => e == UserCollection_Two.SelectedModel).FirstOrDefault(),
                                TestPlan = Test_Plan, TestCaseId = DataCompare_Model.TestCaseId, EmbedUrl = DataCompare_Model.Target_SiteId, ModelType = BIModelType.PowerBI,
                                Get_Report_Filters = true, WorkspaceName = DataCompare_Model.Target_tableau_content_url, FilterTableList = tableList,
                                UsersRoleList = DataCompare_Model.Target_UserandRoles,DatasetId = DataCompare_Model.Target_DatasetId
                            };
                            // The page and the visual mirror the Source side but read every
                            // identifier from the Target_ properties and the second user
                            // collection.
                            var pageObj = new PBIPage
                            {
                                Name = DataCompare_Model.Target_View_id, GroupId = DataCompare_Model.Target_Project_Id, ReportId = DataCompare_Model.Target_Workbook_id,
                                Parent = reportObj, BIModel = UserCollection_Two.Where(e => e == UserCollection_Two.SelectedModel).FirstOrDefault(), TestPlan = Test_Plan,
                                TestCaseId = DataCompare_Model.TestCaseId, ModelType = BIModelType.ReportPage, Get_Page_Filters = true, FilterTableList = tableList
                            };
                            var visualObj = new PBIVisual
                            {
                                Name = DataCompare_Model.Target_Name,Data_ResultSet = PBIResultDataType.Data, VisualId = DataCompare_Model.Target_Name,
                                GroupId = DataCompare_Model.Target_Project_Id, ReportId = DataCompare_Model.Target_Workbook_id, Parent = pageObj,
                                BIModel = UserCollection_Two.Where(e => e == UserCollection_Two.SelectedModel).FirstOrDefault(), TestPlan = Test_Plan,
                                TestCaseId = DataCompare_Model.TestCaseId, ModelType = BIModelType.Visual, Get_Visual_Filters = true,
                                FilterTableList = tableList
                            };
                            pageObj.Children.Add(visualObj);
                            reportObj.Children.Add(pageObj);
                            // The same window type as the Source side is used, and IsReadOnly is
                            // set after construction rather than in an initializer.
                            var window = new PBIFilterWindow_All(vizObject, model, visualObj);
                            window.IsReadOnly = false;
                            window.ShowDialog();
                            // As on the Source side, only a true DialogResult writes anything
                            // back.
                            if (window.DialogResult.HasValue && window.DialogResult.HasValue && window.DialogResult.Value)
                            {
                                var filterCollection = window.GetFiltersCollection();
                                if (filterCollection != null)
                                {
                                    // Inside the Target branch category is always "Target", so the
                                    // filters land in TargetFiltersData.
                                    filterBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filterCollection));
                                    if (category.ToString() == "Source")
                                    {
                                        DataCompare_Model.SourceFiltersData = filterBytes;

                                    }
                                    else if (category.ToString() == "Target")
                                    {
                                        DataCompare_Model.TargetFiltersData = filterBytes;
                                    }
                                }
                                var tableListWindow = window.GetTableListCollection();
                                if (tableListWindow != null)
                                {
                                    // The table list is serialized without a converter and written
                                    // to TargetMarksData.
                                    markBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(tableListWindow));
                                    if (category.ToString() == "Source")
                                    {
                                        DataCompare_Model.SourceMarksData = markBytes;

                                    }
                                    else if (category.ToString() == "Target")
                                    {
                                        DataCompare_Model.TargetMarksData = markBytes;
                                    }
                                }
                                // Runs once both Target byte properties hold their new values.
                                await SaveTestCases("");
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                        // Any values written before the failure stay in DataCompare_Model.
                        Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                    }
                }
                else
                {
                    // This path reads only the filter bytes, so the mark bytes are left untouched
                    // and never rewritten.
                    var tableauList = new ObservableCollection<TableauFilter>();
                    //FILTER LIST
                    if (filterBytes != null && filterBytes.Length > 0)
                    {
                        // The decoded text is trimmed before FilterValueConverter is applied; a
                        // JSON null result is replaced with an empty collection below.
                        var convertedString = System.Text.Encoding.UTF8.GetString(filterBytes).Trim();
                        tableauList = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(convertedString, new JsonConverter[] { new FilterValueConverter() });
                    }
                    if (tableauList == null)
                    {
                        tableauList = new ObservableCollection<TableauFilter>();
                    }
                    if (tableauList == null)
                    {
                        tableauList = new ObservableCollection<TableauFilter>();
                    }
                    // modelType defaults to the Source model type and is replaced only for Target.
                    var modelType = DataCompare_Model.Source_ModelType;
                    if (category!.ToString() == "Source")
                    {
                        if (DataCompare_Model.Source_ModelType == BIModelType.Custom_TableauViewXLS)
                        {
                            // For Custom_TableauViewXLS a trailing slash is appended, so a path
                            // "Folder/Report" reaches GetBiModelForCapture and the window as
                            // "Folder/Report/".
                            reportName += "/";
                        }
                    }
                    else if (category!.ToString() == "Target")
                    {
                        modelType = DataCompare_Model.Target_ModelType;
                        if (DataCompare_Model.Target_ModelType == BIModelType.Custom_TableauViewXLS)
                        {
                            reportName += "/";
                        }
                    }
                    // reportName is not null here, because an empty path for either side returned
                    // earlier with an alert.
                    var BIModel = GetBiModelForCapture(model!, reportName!, modelType);
                    ObservableCollection<VizObject> objectsCanBeViewed = new ObservableCollection<VizObject>();
    
                    // For the Tableau model type the window gets one preselected VizObject named
                    // from Target_Name; every other type passes an empty list.
                    if (modelType == BIModelType.Tableau)
                    {
                        objectsCanBeViewed.Add(new VizObject { Name = DataCompare_Model.Target_Name, Selected = true });
                    }
                    var window = new TableauFiltersWindow(tableauList, BIModel, reportName,objectsCanBeViewed, false, false);

                    // The window's DataContext is cast directly to FilterControlViewModel, so any
                    // other type throws InvalidCastException, which the outer catch logs.
                    var windowViewModel = (FilterControlViewModel)window.DataContext;
                    // Only the Target side overrides the window's project, workbook, view and
                    // worksheet ids; on the Source side the view model keeps its own values.
                    if (category!.ToString() == "Target")
                    {
                        windowViewModel.Project_Id = DataCompare_Model.Target_Project_Id;
                        windowViewModel.Workbook_id = DataCompare_Model.Target_Workbook_id;
                        windowViewModel.View_id = DataCompare_Model.Target_View_id;
                        windowViewModel.Worksheet_Id = DataCompare_Model.Target_worksheet_id;
                        // Worksheet_Name is set only when the Target model type is Tableau.
                        if (DataCompare_Model.Target_ModelType == BIModelType.Tableau)
                        {
                            windowViewModel.Worksheet_Name = DataCompare_Model.Target_Name;

                        }
                    }
                    // Modal, like the PowerBIFilter window; a false or null DialogResult leaves
                    // SourceFiltersData and TargetFiltersData unchanged.
                    window.ShowDialog();
                    if (window.DialogResult.HasValue && window.DialogResult.HasValue && window.DialogResult.Value)
                    {
                        var filterCollection = window.GetFiltersCollection();
                        if (filterCollection != null)
                        {
                            // The edited filters go back to whichever side the category selected,
                            // as plain JSON encoded as UTF-8.
                            filterBytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filterCollection));
                            if (category.ToString() == "Source")
                            {
                                DataCompare_Model.SourceFiltersData = filterBytes;

                            }
                            else if (category.ToString() == "Target")
                            {
                                DataCompare_Model.TargetFiltersData = filterBytes;
                            }
                        }
                        // Runs only after a confirmed close, even when GetFiltersCollection
                        // returned null and nothing was written.
                        await SaveTestCases("");
                    }
                }
            }
            catch (Exception ex)
            {

                // This is the last handler, so a failure here ends the call with only a log entry
                // and no message to the user.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
