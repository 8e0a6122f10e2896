/*
 * Applies a report chosen from a BI connection to one side of the current data comparison and
 * starts the run. SelectReports resolves the chosen model into DataCompareModel entries and lets
 * the user pick one when several are found. It copies that entry's fields onto the source or
 * target fields of DataCompare_Model, then calls ExecuteSourceReportAction or
 * ExecuteTargetReportAction. For Power BI Report models in PDF format it first gathers the
 * report's pages and warns when only one was found; in any other format such models are refused.
 * Target Power BI selections in PDF format must match the source report kind, or the target fields
 * are reset.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Report_Type decides which side is written. bookmarkdata and TargetPageNames come from
        /// the caller, and a non-null TargetPageNames takes precedence over the page names found on
        /// the report.
        /// </summary>
        public async Task SelectReports(DataCompareModelType Report_Type, string groupid, string reportid, string bookmarkdata, BIModel model, string TargetPageNames)
        {
            ConfigurationHelper.SetCultureSettings();
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
            {
                Data = Test_Plan,
                IsBusy = true
            });
            try
            {
                // reportModel starts as an empty DataCompareModel and is replaced by the first
                // entry found, so the copying below always has an object to read from.
                DataCompareModel reportModel = new DataCompareModel();
                DataCompareModelCollection models = new DataCompareModelCollection();

                // Report-type models are handled first. With the PDF default format they are
                // expanded to their report, two Parent levels up, and its pages; with any other
                // format they are rejected.
                if (model.ModelType == BIModelType.Report)
                {
                    if (DataCompare_Model.DefaultFormat.Equals("PDF"))
                    {
                        // The report identity is taken from the grandparent of the chosen model,
                        // so model must have two Parent levels at this point.
                        PBIReport pbireport = new PBIReport
                        {
                            Name = model.Parent.Parent.Name,
                            GroupId = model.Parent.Parent.Group_Id,
                            ReportId = model.Parent.Parent.Report_Id,
                            BIModel = DataCompare_Model.BICONN_ID_ONE,
                            EmbedUrl = model.Parent.Parent.EmbedUrl,
                            ModelType = BIModelType.PowerBI
                        };

                        //for obtaining the DataSetId ,created the new PBIReport as we don't have any children of the report so we needed to pass the collection of BiModel.
                        var pbireporttype = DataCompare_Model.BICONN_ID_TWO.Children.FindItem(x => x.Children).Where(x => x.Parent.Parent.Report_Id.ToLower() == pbireport.ReportId.ToLower() && x.Parent.Parent.Group_Id.ToLower() == pbireport.GroupId.ToLower() && x.ModelType == BIModelType.PowerBI).FirstOrDefault();
                        // Pages are gathered from two places. First come all children of the
                        // grandparent, then only the ReportPage children of the PowerBI item in
                        // the second connection's tree that matches on report id and group id,
                        // compared case-insensitively.
                        if (model.Parent.Parent.Children.Count() > 0)
                        {
                            foreach (var column in model.Parent.Parent.Children)
                            {
                                PBIPage pbipage = new PBIPage(column);
                                pbipage.ReportId = model.Parent.Parent.Report_Id;
                                pbipage.GroupId = model.Parent.Parent.Group_Id;
                                pbireport.Children.Add(pbipage);
                            }
                        }

                        if (pbireporttype.Children.Count() > 0)
                        {
                            foreach (var column in pbireporttype.Children)
                            {

                                if (column.ModelType.Equals(BIModelType.ReportPage))
                                {
                                    PBIPage pbipage = new PBIPage(column);
                                    pbipage.ReportId = model.Parent.Parent.Report_Id;
                                    pbipage.GroupId = model.Parent.Parent.Group_Id;
                                    pbireport.Children.Add(pbipage);
                                }


                            }
                        }


                        // The count check runs on the UI thread. Exactly one collected page shows
                        // a notice, and execution continues either way.
                        ApplicationDispatcher.Instance.Dispatch(delegate ()
                        {
                            if (pbireport != null)
                            {
                                if (pbireport.Children.Count == 1)
                                {
                                    MessageBox.Show("Multiple pages(page level) was not been reported to the selection , Only report level is execuetd. Please Re-Run the above request to execute report level");
                                }
                            }
                        });
                    }

                    else if (model.ModelType == BIModelType.Report)
                    {
                        // Report models in any format other than PDF stop here once the alert is
                        // queued.
                        Is_BusyModel.SetBusyIndicator(false);
                        ApplicationDispatcher.Instance.Dispatch(() => MessageBox.Show("Power BI Summary Report is not supported inside Data Compare Report", "Alert"));
                        return;
                    }
                }

                // Cloud_5_0 models are resolved through ReportAuthenticationService.FindReport and
                // all others through BIModel.GetChildren at REPORT level. The call runs on the
                // thread pool, and its result replaces the empty collection created above.
                models = await Task.Run(() => model.ModelType == BIModelType.Cloud_5_0 ? ReportAuthenticationService.FindReport(model) : BIModel.GetChildren(model, BI_ModelType.REPORT));

                // The busy state is set again after the background call, so the indicator shows
                // Loading while the results are examined.
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                {
                    Data = Test_Plan,
                    IsBusy = true
                });

                // When no reports are found, the busy state is cleared and the method ends without
                // an alert.
                if (models.Count == 0)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                    {
                        Data = Test_Plan,
                        IsBusy = false
                    });
                    return;
                }

                // With several reports, PromptReportsSelection lets the user narrow them. A null
                // or empty result falls through to the alert in the final else branch.
                if (models.Count > 1)
                {
                    models = PromptReportsSelection(models);
                }
                if (models != null && models.Count > 0)
                {
                    Logger4Net.Write(LogLevel.Info, string.Format("Found : {0} pages.", models.Count));

                    // Only the first entry is applied, even when the selection kept several; the
                    // log lines still report the full count.
                    if(models.FirstOrDefault()!=null)
                    {
                        reportModel = models.FirstOrDefault();
                    }

                    DataCompare_Model.Is_New = true;
                    if (Report_Type == DataCompareModelType.SourceReport)
                    {
                        DataCompare_Model.Source_Path = reportModel.Source_Path;
                        DataCompare_Model.Source_SAP_REPORT_CUID = reportModel.Source_SAP_REPORT_CUID;
                        DataCompare_Model.Source_Name = reportModel.Source_Name;
                        DataCompare_Model.Data_ResultSet = Settings.Data_ResultSet;
                        // The connection is replaced by the entry of UserCollection_One with the
                        // same DataBase_Id. That entry then gets the chosen model's SessionId and
                        // wSession, so the run uses the session from this selection.
                        DataCompare_Model.BICONN_ID_ONE = UserCollection_One.Where(X => X.DataBase_Id == DataCompare_Model.BICONN_ID_ONE.DataBase_Id).FirstOrDefault();
                        DataCompare_Model.BICONN_ID_ONE.SessionId = model.SessionId;
                        DataCompare_Model.BICONN_ID_ONE.wSession = model.wSession;
                        DataCompare_Model.Source_Path = reportModel.Source_Path;
                        DataCompare_Model.Source_tableau_content_url = reportModel.Source_tableau_content_url;
                        DataCompare_Model.Source_Workbook_id = reportModel.Source_Workbook_id;
                        DataCompare_Model.Source_Project_Id = reportModel.Source_Project_Id;
                        DataCompare_Model.Source_View_id = reportModel.Source_View_id;
                        DataCompare_Model.Source_SiteId = reportModel.Source_SiteId;
                        DataCompare_Model.Source_Tab_User_id = reportModel.Source_Tab_User_id;
                        DataCompare_Model.Source_Parameters = reportModel.Source_Parameters;
                        DataCompare_Model.Source_ModelType = reportModel.Model_type;
                        DataCompare_Model.Source_worksheet_id = reportModel.Source_worksheet_id;
                        DataCompare_Model.SourceBookmarkData = bookmarkdata;
                        DataCompare_Model.SourceMarksData = reportModel.SourceMarksData;
                        DataCompare_Model.SourceFiltersData = reportModel.SourceFiltersData;
                        DataCompare_Model.SourceParametersCollection = reportModel.SourceParametersCollection;

                        if (DataCompare_Model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.POWER_BI)
                        {
                            DataCompare_Model.TargetMarksData = null;
                        }
                    }
                    else if (Report_Type == DataCompareModelType.TargetReport)
                    {
                        // The target values are read from reportModel's Source_* properties,
                        // because this code reads the found entry's Source_* fields whichever side
                        // is being filled. The marks, filters and parameter collection are the
                        // exception and come from its Target_* properties.
                        DataCompare_Model.Target_Path = reportModel.Source_Path;
                        DataCompare_Model.Target_SAP_REPORT_CUID = reportModel.Source_SAP_REPORT_CUID;
                        DataCompare_Model.Target_Name = reportModel.Source_Name;
                        DataCompare_Model.TargetBookmarkData = bookmarkdata;
                        // For Report models, the bookmark id is taken from the model's Name and
                        // the bookmark name from its Project_Id.
                        if (model.ModelType == BIModelType.Report)
                        {
                            DataCompare_Model.TargetBookmark_Id = model.Name;
                            DataCompare_Model.TargetBookmark_Name = model.Project_Id;
                        }
                        DataCompare_Model.Target_Selected_SecurityModel_Id = reportModel.Source_Selected_SecurityModel_Id;
                        DataCompare_Model.Target_UserandRoles = reportModel.Source_UserandRoles;
                        DataCompare_Model.Target_DatasetId = reportModel.Source_DatasetId;
                        DataCompare_Model.Data_ResultSet = Settings.Data_ResultSet;
                        DataCompare_Model.BICONN_ID_TWO = UserCollection_Two.Where(X => X.DataBase_Id == DataCompare_Model.BICONN_ID_TWO.DataBase_Id).FirstOrDefault();
                        DataCompare_Model.BICONN_ID_TWO.SessionId = model.SessionId;
                        DataCompare_Model.BICONN_ID_TWO.wSession = model.wSession;
                        DataCompare_Model.Target_Path = reportModel.Source_Path;
                        DataCompare_Model.Target_tableau_content_url = reportModel.Source_tableau_content_url;
                        DataCompare_Model.Target_Workbook_id = reportModel.Source_Workbook_id;
                        DataCompare_Model.Target_Project_Id = reportModel.Source_Project_Id;
                        DataCompare_Model.Target_View_id = reportModel.Source_View_id;
                        DataCompare_Model.Target_SiteId = reportModel.Source_SiteId;
                        DataCompare_Model.Target_Tab_User_id = reportModel.Source_Tab_User_id;
                        DataCompare_Model.Target_Parameters = reportModel.Source_Parameters;
                        // Unlike the other fields, the target model type comes from the chosen
                        // model rather than from reportModel. The checks below compare it with
                        // DataCompare_Model.Model_type.
                        DataCompare_Model.Target_ModelType = model.ModelType;
                        DataCompare_Model.Target_worksheet_id = reportModel.Source_worksheet_id;
                        DataCompare_Model.TargetMarksData = reportModel.TargetMarksData;
                        DataCompare_Model.TargetFiltersData = reportModel.TargetFiltersData;
                        DataCompare_Model.TargetParametersCollection = reportModel.TargetParametersCollection;


                        // Caller-supplied page names take precedence. Only null falls back to
                        // reportModel.Source_PageNames, so an empty string passed in is kept as
                        // given.
                        if (TargetPageNames != null)
                        {
                            DataCompare_Model.Target_PageNames = TargetPageNames;
                        }
                        else
                        {
                            DataCompare_Model.Target_PageNames = reportModel.Source_PageNames;
                        }
                        // For Power BI targets the marks data is cleared. With PDF format the pair
                        // must match: if Model_type is PaginatedReport the target must be
                        // PaginatedReport too; otherwise, if Model_type is PowerBI, the target
                        // must be PowerBI or Report. Other Model_type values pass without a check.
                        if (DataCompare_Model.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.POWER_BI)
                        {
                            DataCompare_Model.TargetMarksData = null;

                            if (DataCompare_Model.DefaultFormat.Equals("PDF"))
                            {
                                if (DataCompare_Model.Model_type.Equals(BIModelType.PaginatedReport))
                                {
                                    if (!DataCompare_Model.Target_ModelType.Equals(BIModelType.PaginatedReport))
                                    {

                                        // On a mismatch the alert is shown directly rather than
                                        // through the dispatcher. The busy state is then cleared
                                        // and every target field reset before returning, so
                                        // neither ExecuteTargetReportAction nor the added-pages
                                        // log line runs.
                                        RadWindow.Alert(new DialogParameters
                                        {
                                            Content =
                                                new TextBlock
                                                {
                                                    MaxWidth = 350.0,
                                                    TextWrapping = TextWrapping.Wrap,
                                                    Text = "Only Paginated Report is allowed to Compare."
                                                },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });
                                        Is_BusyModel.SetBusyIndicator(false, "Loading ...");
                                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                                        {
                                            Data = Test_Plan,
                                            IsBusy = false
                                        });

                                        // The reset empties the strings, sets the security model
                                        // id to 0, sets roles, marks and filters to null and makes
                                        // the parameters a new empty list. The connection is
                                        // looked up again and given the chosen model's session,
                                        // and the bookmark data is emptied.
                                        DataCompare_Model.Target_Path = string.Empty;
                                        DataCompare_Model.Target_SAP_REPORT_CUID = string.Empty;
                                        DataCompare_Model.Target_Name = string.Empty;
                                        DataCompare_Model.TargetBookmarkData = string.Empty;
                                        DataCompare_Model.Target_Selected_SecurityModel_Id = 0;
                                        DataCompare_Model.Target_UserandRoles = null;
                                        DataCompare_Model.Target_DatasetId = string.Empty;
                                        DataCompare_Model.BICONN_ID_TWO = UserCollection_Two.Where(X => X.DataBase_Id == DataCompare_Model.BICONN_ID_TWO.DataBase_Id).FirstOrDefault();
                                        DataCompare_Model.BICONN_ID_TWO.SessionId = model.SessionId;
                                        DataCompare_Model.BICONN_ID_TWO.wSession = model.wSession;
                                        DataCompare_Model.Target_Path = string.Empty;
                                        DataCompare_Model.Target_tableau_content_url = string.Empty;
                                        DataCompare_Model.Target_Workbook_id = string.Empty;
                                        DataCompare_Model.Target_Project_Id = string.Empty;
                                        DataCompare_Model.Target_View_id = string.Empty;
                                        DataCompare_Model.Target_SiteId = string.Empty;
                                        DataCompare_Model.Target_Tab_User_id = string.Empty;
                                        DataCompare_Model.Target_Parameters = string.Empty;
                                        DataCompare_Model.Target_worksheet_id = string.Empty;
                                        DataCompare_Model.TargetMarksData = null;
                                        DataCompare_Model.TargetFiltersData = null;
                                        DataCompare_Model.TargetParametersCollection = new List<TableauParameter>();
                                        DataCompare_Model.Target_PageNames = string.Empty;
                                        return;
                                    }
                                }
                                else
                                {
                                    if (DataCompare_Model.Model_type.Equals(BIModelType.PowerBI) && (!DataCompare_Model.Target_ModelType.Equals(BIModelType.PowerBI) && !DataCompare_Model.Target_ModelType.Equals(BIModelType.Report)))
                                    {

                                        RadWindow.Alert(new DialogParameters
                                        {
                                            Content =
                                                new TextBlock
                                                {
                                                    MaxWidth = 350.0,
                                                    TextWrapping = TextWrapping.Wrap,
                                                    Text = "Only PowerBI Report is allowed to Compare."
                                                },
                                            Header = "Alert",
                                            Owner = Application.Current.MainWindow
                                        });
                                        Is_BusyModel.SetBusyIndicator(false, "Loading ...");
                                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                                        {
                                            Data = Test_Plan,
                                            IsBusy = false
                                        });

                                        // This is the same reset as in the paginated case, except
                                        // that TargetBookmarkData keeps the bookmarkdata passed
                                        // in.
                                        DataCompare_Model.Target_Path = string.Empty;
                                        DataCompare_Model.Target_SAP_REPORT_CUID = string.Empty;
                                        DataCompare_Model.Target_Name = string.Empty;
                                        DataCompare_Model.TargetBookmarkData = bookmarkdata;
                                        DataCompare_Model.Target_Selected_SecurityModel_Id = 0;
                                        DataCompare_Model.Target_UserandRoles = null;
                                        DataCompare_Model.Target_DatasetId = string.Empty;
                                        DataCompare_Model.BICONN_ID_TWO = UserCollection_Two.Where(X => X.DataBase_Id == DataCompare_Model.BICONN_ID_TWO.DataBase_Id).FirstOrDefault();
                                        DataCompare_Model.BICONN_ID_TWO.SessionId = model.SessionId;
                                        DataCompare_Model.BICONN_ID_TWO.wSession = model.wSession;
                                        DataCompare_Model.Target_Path = string.Empty;
                                        DataCompare_Model.Target_tableau_content_url = string.Empty;
                                        DataCompare_Model.Target_Workbook_id = string.Empty;
                                        DataCompare_Model.Target_Project_Id = string.Empty;
                                        DataCompare_Model.Target_View_id = string.Empty;
                                        DataCompare_Model.Target_SiteId = string.Empty;
                                        DataCompare_Model.Target_Tab_User_id = string.Empty;
                                        DataCompare_Model.Target_Parameters = string.Empty;
                                        DataCompare_Model.Target_worksheet_id = string.Empty;
                                        DataCompare_Model.TargetMarksData = null;
                                        DataCompare_Model.TargetFiltersData = null;
                                        DataCompare_Model.TargetParametersCollection = new List<TableauParameter>();
                                        DataCompare_Model.Target_PageNames = string.Empty;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                   
                    // Bindings are refreshed before the run starts, so the UI shows the newly
                    // applied fields.
                    OnPropertyChanged(() => DataCompare_Model);
                    Is_BusyModel.SetBusyIndicator(true, "Running ...");
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs()
                    {
                        Data = Test_Plan,
                        IsBusy = true
                    });
                    // Exactly one of the two actions runs. Any Report_Type other than SourceReport
                    // runs the target action.
                    if (Report_Type == DataCompareModelType.SourceReport)
                    {
                        ExecuteSourceReportAction(DataCompare_Model);
                    }
                    else
                    {
                        ExecuteTargetReportAction(DataCompare_Model);
                    }
                    Logger4Net.Write(LogLevel.Info, string.Format("Added : {0} pages.", models.Count));
                }
                else
                {
                    // Reached when the prompt returned null or no entries; the shared message is
                    // both shown to the user and logged as an error.
                    RadWindow.Alert(new DialogParameters
                    {
                        Content =
                        new TextBlock
                        {
                            MaxWidth = 350.0,
                            TextWrapping = TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
                }
            }
            catch (OperationCanceledException e)
            {
                // Cancellation is logged as a warning naming the test plan, followed by the
                // exception details; any other exception is only logged.
                Logger4Net.Write(LogLevel.Warn, string.Format("{0} Test Plan Execution Aborted", Test_Plan.Name));
                Logger4Net.WriteException(e);
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                // Raised on every exit, including the early returns, so bindings reflect whatever
                // fields were applied or reset before the method ended.
                OnPropertyChanged(() => DataCompare_Model);
            }
        }
    }
}
