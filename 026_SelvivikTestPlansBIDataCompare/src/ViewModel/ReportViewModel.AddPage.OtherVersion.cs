/*
 * Loads a chosen BI report item into the shared compare definition as either its source or its
 * target side, then starts the matching run. AddPageToModel shows the busy state and asks
 * PromptReportsSelection for a report list on a worker thread. It takes the first returned entry
 * and copies its fields into DataCompare_Model. The connection is looked up by name in
 * UserCollection_One or UserCollection_Two and given the session of the passed node, then
 * ExecuteSourceReportAction or ExecuteTargetReportAction is called. Property-change notification
 * for DataCompare_Model is raised in the finally block on every path.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Telerik.Windows.Controls;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel {
	public partial class ReportViewModel : SelvivikViewModelBase, IViewModel {
		/// <summary>
		/// model is the tree node the user picked, Report_Type chooses which side of
		/// DataCompare_Model is filled, bookmarkdata is stored as that side's bookmark data, and a
		/// non-null PagesNames overrides the page names of the picked entry (source side only).
		/// </summary>
		private async Task AddPageToModel(BIModel model, DataCompareModelType Report_Type, string bookmarkdata, string PagesNames) {
			ConfigurationHelper.SetCultureSettings();
			Is_BusyModel.SetBusyIndicator(true, "Loading ...");
			// The busy cursor event is raised with IsBusy true here; the empty-result and
			// rejected-type exits below raise it again with IsBusy false.
			Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
			try {
				// model1 starts as a fresh instance so it is never null, even when the first
				// picked entry is null (see the check further down).
				DataCompareModel model1 = new DataCompareModel();
				// reportModels starts empty and is handed to PromptReportsSelection as its input.
				DataCompareModelCollection reportModels = new DataCompareModelCollection();
				if (model.ModelType == BIModelType.ReportPage) {
					if(DataCompare_Model.DefaultFormat.Equals("PDF")) {
						// The report is built from the page node's grandparent,
						// model.Parent.Parent, with the first connection as its BIModel.
						PBIReport PBIReport = new PBIReport() {
							Name = model.Parent.Parent.Name,
							GroupId = model.Parent.Parent.Group_Id,
							ReportId = model.Parent.Parent.Report_Id,
							BIModel = DataCompare_Model.BICONN_ID_ONE,
							EmbedUrl = model.Parent.Parent.EmbedUrl,
							ModelType = BIModelType.Report
						};
						// Searches the first connection's tree through Children and takes the
						// first node whose Project_Id equals the name of the page's parent; pages
						// is null when nothing matches.
						var pages = DataCompare_Model.BICONN_ID_ONE.Children.FindItem(p => p.Children).Where(p=>p.Project_Id.Equals(model.Parent.Name)).FirstOrDefault();
						if (model.Parent.Parent.Children.Count() > 0) { 
							// Adds one PBIPage per child of the report node, each stamped with the
							// report's id and group id.
							foreach (var item in model.Parent.Parent.Children) {
							PBIPage page = new PBIPage(item) {
								ReportId = model.Parent.Parent.Report_Id,
								GroupId = model.Parent.Parent.Group_Id
							};
							PBIReport.Children.Add(page);
						}
						}
						if (pages != null && pages.Children.Count() > 0) {
							foreach (var item in pages.Children) {
								// Only Visual children of the matched node are added; other node
								// types are ignored.
								if (item.ModelType.Equals(BIModelType.Visual)) {
							 PBIPage page = new PBIPage(item) {
									ReportId = model.Parent.Parent.Report_Id,
									GroupId = model.Parent.Parent.Group_Id
								};
								PBIReport.Children.Add(page);
								}
							}
						}
						// LoadUIData is sent through the dispatcher so it runs on the UI thread.
						ApplicationDispatcher.Instance.Dispatch(() => {
						DataCompare_Model.BICONN_ID_ONE.LoadUIData();
						});
					} else if (model.ModelType == BIModelType.ReportPage) {
						// A report page node whose DefaultFormat is not "PDF" lands here: the
						// indicator is cleared, the message is shown on the UI thread, and the
						// method returns before any picker is shown.
						Is_BusyModel.SetBusyIndicator(false);
						ApplicationDispatcher.Instance.Dispatch(() => {
							MessageBox.Show("Please select PowerBI Report.", "ALert");
						});
						return;
					}
					// The picker runs on the thread pool and is awaited, so the caller's context
					// resumes afterwards.
					reportModels = await Task.Run(() => PromptReportsSelection(reportModels));
			   } else {
					reportModels = await Task.Run(() => PromptReportsSelection(reportModels));
			   }
				// The busy state is raised again once the picker returns, before its result is
				// checked.
				Is_BusyModel.SetBusyIndicator(true, "Loading ...");
				Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
				// An empty list ends the method quietly after clearing both busy signals; a null
				// list skips this and the next two checks and reaches the alert at the end.
				if (reportModels != null && reportModels.Count == 0) {
					Is_BusyModel.SetBusyIndicator(false);
					Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
					return;
				}
				if (reportModels != null && reportModels.Count > 1) {
					// With more than one entry the picker is called again, synchronously this
					// time, with the list as input; for example three entries lead to a second
					// prompt, and the first entry of its result is used.
					reportModels = PromptReportsSelection(reportModels);
				}
				if (reportModels != null && reportModels.Count > 0) {
					Logger4Net.Write(LogLevel.Debug, string.Format("Found : {0} pages.", reportModels.Count));
					// A null first entry keeps the fresh model1 from above, so the copies below
					// read default values.
					if (reportModels.FirstOrDefault() != null) {
						model1 = reportModels.FirstOrDefault();
					}
					DataCompare_Model.Model_type = model1.Model_type;
					// Is_New marks the definition as new before its fields are filled.
					DataCompare_Model.Is_New = true;
					if (Report_Type == DataCompareModelType.SourceReport) {
						DataCompare_Model.Source_Path = model1.Source_Path;
						DataCompare_Model.Source_SAP_REPORT_CUID = model1.Source_SAP_REPORT_CUID;
						DataCompare_Model.Source_Name = model1.Source_Name;
						DataCompare_Model.Data_ResultSet = Settings.Data_ResultSet;
						// The connection is matched by name to the passed node; if no name
						// matches, the next line throws, which lands in the general catch and is
						// only logged.
						DataCompare_Model.BICONN_ID_ONE = UserCollection_One.Where(p => p.Name.Equals(model.Name)).FirstOrDefault();
						DataCompare_Model.BICONN_ID_ONE.SessionId = model.SessionId;
						DataCompare_Model.BICONN_ID_ONE.wSession = model.wSession;
						DataCompare_Model.Source_Path = model1.Source_Path;
						DataCompare_Model.Source_tableau_content_url = model1.Source_tableau_content_url;
						DataCompare_Model.Source_Workbook_id = model1.Source_Workbook_id;
						DataCompare_Model.Source_Project_Id = model1.Source_Project_Id;
						DataCompare_Model.Source_View_id = model1.Source_View_id;
						DataCompare_Model.Source_SiteId = model1.Source_SiteId;
						DataCompare_Model.Source_Tab_User_id = model1.Source_Tab_User_id;
						DataCompare_Model.Source_Parameters = model1.Source_Parameters;;
						DataCompare_Model.Source_ModelType = model1.Model_type;
						DataCompare_Model.Source_worksheet_id = model1.Source_worksheet_id;
						DataCompare_Model.SourceBookmarkData = bookmarkdata;
						DataCompare_Model.Source_Coordinates = model1.Source_Coordinates;
						// Both coordinate sets are taken from the picked entry while filling the
						// source side.
						DataCompare_Model.Target_Coordinates = model1.Target_Coordinates;
						// For a report page node the bookmark id comes from the node's Name and
						// the bookmark name from its Project_Id.
						if (model.ModelType == BIModelType.ReportPage) {
							DataCompare_Model.SourceBookmark_Id = model.Name;
							DataCompare_Model.SourceBookmark_Name = model.Project_Id;
						}
						DataCompare_Model.Source_Selected_SecurityModel_Id = model1.Source_Selected_SecurityModel_Id;
						DataCompare_Model.Source_UserandRoles = model1.Source_UserandRoles;
						DataCompare_Model.Source_DatasetId = model1.Source_DatasetId;
						DataCompare_Model.SourceMarksData = model1.SourceMarksData;
						DataCompare_Model.SourceFiltersData = model1.SourceFiltersData;
						DataCompare_Model.SourceParametersCollection = model1.SourceParametersCollection;
						// An explicit PagesNames wins; otherwise the picked entry's page names are
						// kept.
						if (PagesNames != null) {
							DataCompare_Model.Source_PageNames = PagesNames;
						} else {
							DataCompare_Model.Source_PageNames = model1.Source_PageNames;
						}
						// Power BI on the first connection clears TargetMarksData.
						if (DataCompare_Model.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.POWER_BI) {
							DataCompare_Model.TargetMarksData = null;
							if(DataCompare_Model.DefaultFormat.Equals("PDF")) {
							if (DataCompare_Model.Model_type.Equals(BIModelType.Report)) {
								// In PDF format, a picked entry of type Report is accepted only
								// when the passed node is itself a Report; any other node shows
								// the alert and is rejected.
								if (!model.ModelType.Equals(BIModelType.Report)) {
									Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters {
										Content = new TextBlock {
											MaxWidth = 350,
											TextWrapping = TextWrapping.Wrap,
											Text = "Only Paginated Report is allowed to Compare."
										},
										Header = "Alert",
										Owner = Application.Current.MainWindow
									});
									// Rejection clears both busy signals and blanks every source
									// field, reselecting the connection with the node's session,
									// then returns before any run starts.
									Is_BusyModel.SetBusyIndicator(false, "Loading ...");
									Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
									DataCompare_Model.Source_Path = string.Empty;
									DataCompare_Model.Source_SAP_REPORT_CUID = string.Empty;
									DataCompare_Model.Source_Name = string.Empty;
									DataCompare_Model.SourceBookmarkData = string.Empty;
									DataCompare_Model.Source_Selected_SecurityModel_Id = 0;
									DataCompare_Model.Source_UserandRoles = null;
									DataCompare_Model.Source_DatasetId = string.Empty;
									DataCompare_Model.BICONN_ID_ONE = UserCollection_One.Where(p => p.Name.Equals(model.Name)).FirstOrDefault();
									DataCompare_Model.BICONN_ID_ONE.SessionId = model.SessionId;
									DataCompare_Model.BICONN_ID_ONE.wSession = model.wSession;
									DataCompare_Model.Source_Path = string.Empty;
									DataCompare_Model.Source_tableau_content_url = string.Empty;
									DataCompare_Model.Source_Workbook_id = string.Empty;
									DataCompare_Model.Source_Project_Id = string.Empty;
									DataCompare_Model.Source_View_id = string.Empty;
									DataCompare_Model.Source_SiteId = string.Empty;
									DataCompare_Model.Source_Tab_User_id = string.Empty;
									DataCompare_Model.Source_Parameters = string.Empty;;
									DataCompare_Model.Source_worksheet_id = string.Empty;
									DataCompare_Model.SourceMarksData = null;
									DataCompare_Model.SourceFiltersData = null;
									DataCompare_Model.SourceParametersCollection = new List<TableauParameter>();
									DataCompare_Model.Source_PageNames = string.Empty;
									return;
								}
							} else if (DataCompare_Model.Model_type.Equals(BIModelType.Report)) {
								if (!DataCompare_Model.Source_ModelType.Equals(BIModelType.Report)) {
									Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters {
										Content = new TextBlock {
											MaxWidth = 350,
											TextWrapping = TextWrapping.Wrap,
											Text = "Only PowerBI Report is allowed to Compare."
										},
										Header = "Alert",
										Owner = Application.Current.MainWindow
									});
									Is_BusyModel.SetBusyIndicator(false, "Loading ...");
									Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
									DataCompare_Model.Source_Path = string.Empty;
									DataCompare_Model.Source_SAP_REPORT_CUID = DataCompare_Model.Source_SAP_REPORT_CUID;
									DataCompare_Model.Source_Name = string.Empty;
									DataCompare_Model.SourceBookmarkData = bookmarkdata;
									DataCompare_Model.Source_Selected_SecurityModel_Id = 0;
									DataCompare_Model.Source_UserandRoles = null;
									DataCompare_Model.Source_DatasetId = string.Empty;
									DataCompare_Model.BICONN_ID_ONE = UserCollection_One.Where(p => p.Name.Equals(model.Name)).FirstOrDefault();
									DataCompare_Model.BICONN_ID_ONE.SessionId = model.SessionId;
									DataCompare_Model.BICONN_ID_ONE.wSession = model.wSession;
									DataCompare_Model.Source_Path = string.Empty;
									DataCompare_Model.Source_tableau_content_url = string.Empty;
									DataCompare_Model.Source_Workbook_id = string.Empty;
									DataCompare_Model.Source_Project_Id = string.Empty;
									DataCompare_Model.Source_View_id = string.Empty;
									DataCompare_Model.Source_SiteId = string.Empty;
									DataCompare_Model.Source_Tab_User_id = string.Empty;
									DataCompare_Model.Source_Parameters = string.Empty;;
									DataCompare_Model.Source_worksheet_id = string.Empty;
									DataCompare_Model.SourceMarksData = null;
									DataCompare_Model.SourceFiltersData = null;
									DataCompare_Model.SourceParametersCollection = new List<TableauParameter>();
									DataCompare_Model.Source_PageNames = string.Empty;
									return;
								}
							}
						}
						}
					} else if (Report_Type == DataCompareModelType.TargetReport) {
						// The target side is filled from the picked entry's Source_* fields, so
						// the picker's output has one layout for both sides.
						DataCompare_Model.Target_Path = model1.Source_Path;
						DataCompare_Model.Target_SAP_REPORT_CUID = model1.Source_SAP_REPORT_CUID;
						DataCompare_Model.Target_Name = model1.Source_Name;
						DataCompare_Model.TargetBookmarkData = bookmarkdata;
						DataCompare_Model.Data_ResultSet = Settings.Data_ResultSet;
						DataCompare_Model.BICONN_ID_TWO = UserCollection_Two.Where(p => p.Name.Equals(model.Name)).FirstOrDefault();
						DataCompare_Model.BICONN_ID_TWO.SessionId = model.SessionId;
						DataCompare_Model.BICONN_ID_TWO.wSession = model.wSession;
						DataCompare_Model.Target_Path = model1.Source_Path;
						DataCompare_Model.Target_tableau_content_url = model1.Source_tableau_content_url;
						DataCompare_Model.Target_Workbook_id = model1.Source_Workbook_id;
						DataCompare_Model.Target_Project_Id = model1.Source_Project_Id;
						DataCompare_Model.Target_View_id = model1.Source_View_id;
						DataCompare_Model.Target_SiteId = model1.Source_SiteId;
						DataCompare_Model.Target_Tab_User_id = model1.Source_Tab_User_id;
						DataCompare_Model.Target_Parameters = model1.Source_Parameters;;
						DataCompare_Model.Target_ModelType = model1.Model_type;
						DataCompare_Model.Target_worksheet_id = model1.Source_worksheet_id;
						DataCompare_Model.TargetMarksData = model1.SourceMarksData;
						DataCompare_Model.TargetFiltersData = model1.SourceFiltersData;
						DataCompare_Model.TargetParametersCollection = model1.SourceParametersCollection;
						// Power BI on the second connection also clears TargetMarksData after it
						// was copied above.
						if (DataCompare_Model.BICONN_ID_TWO.BI_Type.softwareType == BISoftware.POWER_BI) {
							DataCompare_Model.TargetMarksData = null;
						}
					}
					// Bindings are notified of the filled definition before the run starts.
					OnPropertyChanged(() => DataCompare_Model);
					// The busy state switches to "Running ..." and stays set as the definition is
					// handed to the run action.
					Is_BusyModel.SetBusyIndicator(true, "Running ...");
					Test_Plan.RaiseOnBusyCursorChanged(new CommonEventArgs() { Data = Test_Plan, IsBusy = true});
					// Any Report_Type other than SourceReport runs the target action, even a value
					// that matched neither copy block above.
					if (Report_Type == DataCompareModelType.SourceReport) {
						ExecuteSourceReportAction(DataCompare_Model);
					} else {
						ExecuteTargetReportAction(DataCompare_Model);
					}
					Logger4Net.Write(LogLevel.Debug, string.Format("Added : {0} pages.", reportModels.Count));
				} else {
					// Reached only when a picker call returned null.
					Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters {
						Content = new TextBlock {
							MaxWidth = 350,
							TextWrapping = TextWrapping.Wrap,
							Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString()
						},
						Header = "Alert",
						Owner = Application.Current.MainWindow
					});
					// The same coded message shown in the alert is also logged as an error.
					Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV027").ToString());
				}
			} catch (OperationCanceledException exp) {
				// Cancellation is logged as an aborted execution of the test plan, followed by the
				// exception itself.
				Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", Test_Plan.Name));
				Logger4Net.WriteException(exp);
			} catch (Exception exp1) {
				// Any other failure is only logged; no message is shown and the busy state is not
				// changed here.
				Logger4Net.WriteException(exp1);
			} finally {
				// Notifies bindings once more so the UI reflects whatever state DataCompare_Model
				// ended in, including after an early return or an exception.
				OnPropertyChanged(() => DataCompare_Model);
			}
		}
	}
}
