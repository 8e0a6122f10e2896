/*
 * Lets the user edit the filters stored for one side, Source or Target, of a BI data compare test
 * case, then saves the test case. The side's filter and marks byte arrays and its BI model are
 * read from DataCompare_Model and UserCollection_One or UserCollection_Two, and the bytes are
 * decoded as UTF-8 JSON. A Power BI model gets a report, page and visual hierarchy and a
 * PBIFilterWindow_All dialog. Any other software type gets a TableauFiltersWindow. Only when the
 * dialog returns true is the edited data serialized back into DataCompare_Model, after which
 * SaveTestCases runs.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Common.Logging;
using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Views;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Converter;
using Telerik.Windows.Controls;
using Newtonsoft.Json;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class ReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Category must be exactly "Source" or "Target"; any other value returns before any dialog
        /// opens. Being async void, callers cannot await it, so the outer try logs every exception
        /// instead of letting it escape.
        /// </summary>
        public async void AddFiltersNew(string category)
        {
            try
            {
                // Source values are the defaults here, and the Target branch below replaces all of
                // them. The BiModel lookup must match both the report CUID and the connection
                // name, and FirstOrDefault gives null when no entry matches.
                byte[] FiltersData = DataCompare_Model.SourceFiltersData;
                byte[] MarksData = DataCompare_Model.SourceMarksData;
                BIModel BiModel = UserCollection_One.Where(x => (x.SAP_REPORT_CUID == DataCompare_Model.Source_SAP_REPORT_CUID &&
                x.BI_Type.connectionTypeInfo.name == DataCompare_Model.Source_Connection_Name)).FirstOrDefault();
                // The workbook name starts as the Source path and is switched to the Target path
                // in the Target branch, then passed to the Tableau window.
                var workbookName = DataCompare_Model.Source_Path;
                if (category.ToString() == "Source")
                {
                    // A null or empty path means no report is loaded for this side, so the user is
                    // alerted and nothing is opened or saved.
                    if (String.IsNullOrEmpty(DataCompare_Model.Source_Path))
                    {
                        var txtHeaderControl = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = "Please Drag Drop a report.",
                        };

                        // The alert is owned by the application's main window, so it is shown over
                        // that window.
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = txtHeaderControl,
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });

                        return;
                    }
                    FiltersData = DataCompare_Model.SourceFiltersData;
                    MarksData = DataCompare_Model.SourceMarksData;
                }
                else if (category.ToString() == "Target")
                {
                    // The Target side searches the second user collection with the same two-key
                    // match, replacing the Source lookup done above.
                    BiModel = UserCollection_Two.Where(x => (x.SAP_REPORT_CUID == DataCompare_Model.Target_SAP_REPORT_CUID
                     && x.BI_Type.connectionTypeInfo.name == DataCompare_Model.Target_Connection_Name)).FirstOrDefault();
                    workbookName = DataCompare_Model.Target_Path;
                    if (String.IsNullOrEmpty(DataCompare_Model.Target_Path))
                    {
                        var txtHeaderControl = new TextBlock()
                        {
                            MaxWidth = 350,
                            TextWrapping = TextWrapping.Wrap,
                            Text = "Please Drag Drop a report.",
                        };

                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = txtHeaderControl,
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                    FiltersData = DataCompare_Model.TargetFiltersData;
                    MarksData = DataCompare_Model.TargetMarksData;
                }
                else
                {
                    return;
                }

                // Only BISoftware.POWER_BI takes this branch; every other software type,
                // CrystalReport model types included, goes to the Tableau filter window in the
                // else branch.
                if (BiModel.BI_Type.softwareType.Equals(BISoftware.POWER_BI))
                {
                    // Both lists start empty, so an absent or zero-length byte array still hands
                    // the dialog a usable collection.
                    ObservableCollection<PowerBIFilter> powerbiFiltersList = new ObservableCollection<PowerBIFilter>();
                    ObservableCollection<DataSetTables> powerbiTableList = new ObservableCollection<DataSetTables>();
                    // Marks bytes hold a JSON array of DataSetTables. It becomes the
                    // FilterTableList of every node in the hierarchy built below.
                    if (MarksData != null && MarksData.Length > 0)
                    {
                        string dataMarks = System.Text.Encoding.UTF8.GetString(MarksData);

                        powerbiTableList = JsonConvert.DeserializeObject<ObservableCollection<DataSetTables>>(dataMarks);
                    }

                    if (FiltersData != null && FiltersData.Length > 0)
                    {
                        string result = System.Text.Encoding.UTF8.GetString(FiltersData);

                        // PowerBIFilterValueConverter is passed so that filter values are read
                        // through that converter. The writes further down serialize without it.
                        powerbiFiltersList = JsonConvert.DeserializeObject<ObservableCollection<PowerBIFilter>>(result, new PowerBIFilterValueConverter());

                    }

                    // JSON text of "null" deserializes to null, so the filter list is reset to an
                    // empty collection before it reaches the dialog.
                    if (powerbiFiltersList == null)
                        powerbiFiltersList = new ObservableCollection<PowerBIFilter>();


                    // This inner try logs failures from building the hierarchy, from the dialog
                    // and from saving, so they never reach the outer catch.
                    try
                    {
                        if (category.ToString() == "Source")
                        {

                            // The report node carries the report CUID as its Name and the Source
                            // project, workbook, site, dataset and user role values. Its BIModel
                            // is looked up by CUID alone, so it can be a different entry from
                            // BiModel when several entries share a CUID.
                            PBIReport reportObj = new PBIReport()
                            {
                                Name = DataCompare_Model.Source_SAP_REPORT_CUID,
                                GroupId = DataCompare_Model.Source_Project_Id,
                                ReportId = DataCompare_Model.Source_Workbook_id,
                                BIModel = UserCollection_One.Where(x => (x.SAP_REPORT_CUID == DataCompare_Model.Source_SAP_REPORT_CUID)).FirstOrDefault(),
                                TestPlan = Test_Plan,
                                TestCaseId = DataCompare_Model.TestCaseId,
                                EmbedUrl = DataCompare_Model.Source_SiteId,
                                ModelType = BIModelType.PowerBI_PBIX,
                                Get_Report_Filters = true,
                                WorkspaceName = DataCompare_Model.Source_tableau_content_url,
                                UsersRoleList = DataCompare_Model.Source_UserandRoles,
                                DatasetId = DataCompare_Model.Source_DatasetId,
                                FilterTableList = powerbiTableList
                            };


                            // The page node is named by the view id and points to the report
                            // through Parent. Get_Page_Filters marks it as a source of page-level
                            // filters.
                            PBIPage pageObj = new PBIPage()
                            {
                                Name = DataCompare_Model.Source_View_id,
                                GroupId = DataCompare_Model.Source_Project_Id,
                                ReportId = DataCompare_Model.Source_Workbook_id,
                                Parent = reportObj,
                                BIModel = UserCollection_One.Where(x => (x.SAP_REPORT_CUID == DataCompare_Model.Source_SAP_REPORT_CUID)).FirstOrDefault(),
                                TestPlan = Test_Plan,
                                TestCaseId = DataCompare_Model.TestCaseId,
                                ModelType = BIModelType.ReportPage,
                                Get_Page_Filters = true,
                                FilterTableList = powerbiTableList
                            };

                            // Name and VisualId both take Source_Name, and the result set starts
                            // at its default. This visual is the node handed to the filter window.
                            PBIVisual visualObj = new PBIVisual()
                            {
                                Name = DataCompare_Model.Source_Name,
                                Data_ResultSet = default(PBIResultDataType),
                                VisualId = DataCompare_Model.Source_Name,
                                GroupId = DataCompare_Model.Source_Project_Id,
                                ReportId = DataCompare_Model.Source_Workbook_id,
                                Parent = pageObj,
                                BIModel = UserCollection_One.Where(x => (x.SAP_REPORT_CUID == DataCompare_Model.Source_SAP_REPORT_CUID)).FirstOrDefault(),
                                TestPlan = Test_Plan,
                                TestCaseId = DataCompare_Model.TestCaseId,
                                ModelType = BIModelType.Visual,
                                Get_Visual_Filters = true,
                                FilterTableList = powerbiTableList
                            };
                            // The Children links are added after all three nodes exist, completing
                            // the downward links that mirror the Parent links set above.
                            pageObj.Children.Add(visualObj);
                            reportObj.Children.Add(pageObj);

                            // Editing is enabled with IsReadOnly false. ShowDialog blocks until
                            // the window closes, so the results read below are final.
                            PBIFilterWindow_All objUserControl = new PBIFilterWindow_All(powerbiFiltersList, BiModel, visualObj)
                            {
                                IsReadOnly = false,
                            };
                            objUserControl.ShowDialog();
                            // DialogResult is a nullable bool; cancel or close gives false or null
                            // and leaves the stored data unchanged.
                            if (objUserControl.DialogResult == true)
                            {
                                // A null collection keeps the old bytes, while an empty one is
                                // stored as the JSON "[]" and so clears the side's filters.
                                Collection<PowerBIFilter> pbfilterlist = objUserControl.GetFiltersCollection();
                                if (pbfilterlist != null)
                                {
                                    FiltersData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(pbfilterlist));

                                    if (category.ToString() == "Source")
                                        DataCompare_Model.SourceFiltersData = FiltersData;
                                    else if (category.ToString() == "Target")
                                        DataCompare_Model.TargetFiltersData = FiltersData;
                                }

                                // The table list from the dialog is stored as this side's marks
                                // data, the same form that is decoded at the start of the next
                                // call.
                                var tablelist = objUserControl.GetTableListCollection();
                                if (tablelist != null)
                                {
                                    MarksData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(tablelist));
                                    if (category.ToString() == "Source")
                                        DataCompare_Model.SourceMarksData = MarksData;
                                    else if (category.ToString() == "Target")
                                        DataCompare_Model.TargetMarksData = MarksData;
                                }

                                // The save runs only after a confirmed dialog, and only after both
                                // byte arrays have been written to the model.
                                await SaveTestCases("");
                            }
                        }
                        else if (category.ToString() == "Target")
                        {
                            // Mirrors the Source block using Target fields and the second user
                            // collection. The report node here sets no UsersRoleList.
                            PBIReport reportObj = new PBIReport()
                            {
                                Name = DataCompare_Model.Target_SAP_REPORT_CUID,
                                GroupId = DataCompare_Model.Target_Project_Id,
                                ReportId = DataCompare_Model.Target_Workbook_id,
                                BIModel = UserCollection_Two.Where(x => (x.SAP_REPORT_CUID == DataCompare_Model.Target_SAP_REPORT_CUID)).FirstOrDefault(),
                                TestPlan = Test_Plan,
                                TestCaseId = DataCompare_Model.TestCaseId,
                                EmbedUrl = DataCompare_Model.Target_SiteId,
                                ModelType = BIModelType.PowerBI_PBIX,
                                Get_Report_Filters = true,
                                DatasetId = DataCompare_Model.Target_DatasetId,
                                WorkspaceName = DataCompare_Model.Target_tableau_content_url,
                                FilterTableList = powerbiTableList
                            };


                            PBIPage pageObj = new PBIPage()
                            {
                                Name = DataCompare_Model.Target_View_id,
                                GroupId = DataCompare_Model.Target_Project_Id,
                                ReportId = DataCompare_Model.Target_Workbook_id,
                                Parent = reportObj,
                                BIModel = UserCollection_Two.Where(x => (x.SAP_REPORT_CUID == DataCompare_Model.Target_SAP_REPORT_CUID)).FirstOrDefault(),
                                TestPlan = Test_Plan,
                                TestCaseId = DataCompare_Model.TestCaseId,
                                ModelType = BIModelType.ReportPage,
                                Get_Page_Filters = true,
                                FilterTableList = powerbiTableList
                            };

                            PBIVisual visualObj = new PBIVisual()
                            {
                                Name = DataCompare_Model.Target_Name,
                                Data_ResultSet = default(PBIResultDataType),
                                VisualId = DataCompare_Model.Target_Name,
                                GroupId = DataCompare_Model.Target_Project_Id,
                                ReportId = DataCompare_Model.Target_Workbook_id,
                                Parent = pageObj,
                                BIModel = UserCollection_Two.Where(x => (x.SAP_REPORT_CUID == DataCompare_Model.Target_SAP_REPORT_CUID)).FirstOrDefault(),
                                TestPlan = Test_Plan,
                                TestCaseId = DataCompare_Model.TestCaseId,
                                ModelType = BIModelType.Visual,
                                Get_Visual_Filters = true,
                                FilterTableList = powerbiTableList
                            };
                            pageObj.Children.Add(visualObj);
                            reportObj.Children.Add(pageObj);
                            // The same dialog and the same save steps as the Source block, writing
                            // the results to the Target properties.
                            PBIFilterWindow_All objUserControl = new PBIFilterWindow_All(powerbiFiltersList, BiModel, visualObj)
                            {
                                IsReadOnly = false,
                            };
                            objUserControl.ShowDialog();
                            if (objUserControl.DialogResult == true)
                            {
                                Collection<PowerBIFilter> pbfilterlist = objUserControl.GetFiltersCollection();
                                if (pbfilterlist != null)
                                {
                                    FiltersData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(pbfilterlist));

                                    if (category.ToString() == "Source")
                                        DataCompare_Model.SourceFiltersData = FiltersData;
                                    else if (category.ToString() == "Target")
                                        DataCompare_Model.TargetFiltersData = FiltersData;
                                }

                                var tablelist = objUserControl.GetTableListCollection();
                                if (tablelist != null)
                                {
                                    MarksData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(tablelist));
                                    if (category.ToString() == "Source")
                                        DataCompare_Model.SourceMarksData = MarksData;
                                    else if (category.ToString() == "Target")
                                        DataCompare_Model.TargetMarksData = MarksData;
                                }

                                await SaveTestCases("");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only logged; the user gets no message and any model changes made before
                        // the failure stay in place.
                        Logger4Net.WriteException(ex);
                    }
                }
                else
                {
                    // The Tableau path keeps only filters; marks data is neither read nor written
                    // here.
                    ObservableCollection<TableauFilter> tableauFiltersList = new ObservableCollection<TableauFilter>();
                    if (FiltersData != null && FiltersData.Length > 0)
                    {
                        string result = System.Text.Encoding.UTF8.GetString(FiltersData);

                        // FilterValueConverter is passed so that TableauFilter values are read
                        // through that converter.
                        tableauFiltersList = JsonConvert.DeserializeObject<ObservableCollection<TableauFilter>>(result, new FilterValueConverter());

                    }

                    if (tableauFiltersList == null)
                        tableauFiltersList = new ObservableCollection<TableauFilter>();

                    if (tableauFiltersList == null)
                        tableauFiltersList = new ObservableCollection<TableauFilter>();

                    // The model type defaults to the Source type and is replaced by the Target
                    // type in the Target branch.
                    BIModelType type = DataCompare_Model.Source_ModelType;

                    if (category.ToString() == "Source")
                    {
                        // Crystal Report names get a trailing slash, so a workbook path
                        // "Folder/Report" becomes "Folder/Report/" before it is passed on.
                        if (DataCompare_Model.Source_ModelType == BIModelType.CrystalReport)
                            workbookName = workbookName + "/";
                    }
                    else if (category.ToString() == "Target")
                    {
                        type = DataCompare_Model.Target_ModelType;
                        if (DataCompare_Model.Target_ModelType == BIModelType.CrystalReport)
                            workbookName = workbookName + "/";
                    }

                    // The object returned here is handed to the filter window as its BI object,
                    // together with the workbook name and model type.
                    var biObj = GetBiModelForCapture(BiModel, workbookName, type);

                    ObservableCollection<VizObject> workbookobjmodelist = new ObservableCollection<VizObject>();

                    // For a TableauView a single preselected VizObject named after the side's Name
                    // is supplied. Other model types pass an empty collection.
                    if (type == BIModelType.TableauView)
                    {
                        workbookobjmodelist.Add(new VizObject()
                        {
                            Name = category.ToString() == "Target" ? DataCompare_Model.Target_Name : DataCompare_Model.Source_Name,
                            Selected = true
                        });
                    }

                    // The window receives the current filters, the BI object, the workbook name
                    // and the viz list, plus two false flags.
                    TableauFiltersWindow objUserControl1 = new TableauFiltersWindow(tableauFiltersList, biObj, workbookName, workbookobjmodelist, false, false);
                    if (category.ToString() == "Source")
                    {
                        // For the Source side the window's view model gets the Source ids. The
                        // as-cast gives null when the DataContext is not a FilterControlViewModel.
                        FilterControlViewModel objview = objUserControl1.DataContext as FilterControlViewModel;

                        objview.Project_Id = DataCompare_Model.Source_Project_Id;
                        objview.Workbook_id = DataCompare_Model.Source_Workbook_id;
                        objview.View_id = DataCompare_Model.Source_View_id;
                        objview.Worksheet_Id = DataCompare_Model.Source_worksheet_id;

                        // The worksheet name is set only for TableauView models, where the side's
                        // Name is the worksheet.
                        if (DataCompare_Model.Source_ModelType == BIModelType.TableauView)
                        {
                            objview.Worksheet_Name = DataCompare_Model.Source_Name;
                        }
                    }

                    objUserControl1.ShowDialog();
                    // As on the Power BI path, only a true result writes the data back and saves.
                    if (objUserControl1.DialogResult == true)
                    {

                        var filterCollection = objUserControl1.GetFiltersCollection();
                        // A null collection leaves the stored filter bytes unchanged, but the save
                        // below still runs.
                        if (filterCollection != null)
                        {
                            FiltersData = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(filterCollection));

                            if (category.ToString() == "Source")
                                DataCompare_Model.SourceFiltersData = FiltersData;
                            else if (category.ToString() == "Target")
                                DataCompare_Model.TargetFiltersData = FiltersData;
                        }
                        await SaveTestCases("");
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures before or outside the Power BI inner try, such as the lookups,
                // the JSON decoding and the whole Tableau path.
                Logger4Net.WriteException(ex);

            }
        }
    }
}
