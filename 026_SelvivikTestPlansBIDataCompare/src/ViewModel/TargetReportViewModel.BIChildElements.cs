/*
 * Turns one BI tree node into a collection of comparison entries. Report-like nodes produce a
 * single DataCompareModel whose Source_* fields are filled according to the node's BI software
 * type. OBIEE dashboards load their child reports, optionally capture default parameters, and
 * recurse into each child. Root and folder nodes, and Power BI nodes that do not fit the current
 * DefaultFormat, return an empty collection. Any exception is logged and whatever was collected so
 * far is returned.
 */
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
	public partial class TargetReportViewModel : SelvivikViewModelBase, IViewModel
	{
		public async Task<DataCompareModelCollection> AddBIChildElements(BIModel model)
		{
			// Runs on every call, including each recursive call for dashboard children.
			Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
			DataCompareModelCollection collection = new DataCompareModelCollection();
			try
			{
				// With Power BI, the format decides which node types pass. Under "DATA" only
				// Visual passes, so a Report returns empty. Under "PDF" only Report,
				// PaginatedReport and ReportPage pass.
				if (model.ModelType == BIModelType.Root || model.ModelType == BIModelType.Folder || model.ModelType == BIModelType.SharedFolder || (model.BI_Type.softwareType == BISoftware.POWER_BI && DataCompare_Model.DefaultFormat.Equals("DATA") && model.ModelType != BIModelType.Visual) || (model.BI_Type.softwareType == BISoftware.POWER_BI && DataCompare_Model.DefaultFormat.Equals("PDF") && model.ModelType != BIModelType.Report && model.ModelType != BIModelType.PaginatedReport && model.ModelType != BIModelType.ReportPage))
				{
					return collection;
				}
				if (model.ModelType == BIModelType.PaginatedReport || model.ModelType == BIModelType.Report || model.ModelType == BIModelType.BIANALYSIS || model.ModelType == BIModelType.Report || model.ModelType == BIModelType.Document || model.ModelType == BIModelType.TableauView || model.ModelType == BIModelType.WorkSheet || model.ModelType == BIModelType.TableauWorkbook || model.ModelType == BIModelType.Visual || model.ModelType == BIModelType.ReportPage)
				{
					DataCompareModel dt = new DataCompareModel
					{
						Source_Path = model.Paths,
						Source_SAP_REPORT_CUID = model.sap_item_CUID,
						Source_Name = model.Name,
						Data_ResultSet = Settings.Data_ResultSet,
						BICONN_ID_ONE = model,
						Model_type = model.ModelType
					};
					// Replaces the initializer's value with the entry in UserCollection_One that
					// matches Id, Paths and Report_Id. If nothing matches, it becomes null and the
					// software-type checks below throw into the outer catch, so no entry is added.
					dt.BICONN_ID_ONE = dt.UserCollection_One.Where((BIModel p) => p.Id.Equals(model.Id) && p.Paths.Equals(model.Paths) && p.Report_Id.Equals(model.Report_Id)).FirstOrDefault();
					try
					{
						// Copies the live session from the tree node onto the matched connection
						// model; failures here are ignored.
						dt.BICONN_ID_ONE.SessionId = model.SessionId;
						dt.BICONN_ID_ONE.wSession = model.wSession;
					}
					catch
					{
					}
					if (dt.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
					{
						// Business Objects path example: Source_Path "A" with Parent_Paths "F/G"
						// becomes "A--F/G". When the node has no Parent_Paths, the parent's
						// Parent_Paths and this node's name are used instead.
						if (string.IsNullOrEmpty(model.Parent_Paths))
						{
							if (model.Parent != null && !string.IsNullOrEmpty(model.Parent.Parent_Paths))
							{
								dt.Source_Path = dt.Source_Path + "--" + model.Parent.Parent_Paths + "//" + model.Name;
							}
						}
						else
						{
							dt.Source_Path = dt.Source_Path + "--" + model.Parent_Paths;
						}
					}
					if (dt.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.COGNOS && !string.IsNullOrEmpty(dt.Source_Path) && string.IsNullOrEmpty(dt.Source_Project_Id))
					{
						// The CUID is looked up on the Cognos service from the path rather than
						// taken from the node.
						dt.Source_SAP_REPORT_CUID = CognosServiceContext.Instance.GetInfoObjectCUID(dt.BICONN_ID_ONE, dt.Source_Path);
					}
					if (dt.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.TABLEAU)
					{
						// For Tableau the content URL replaces the tree path, and the CUID field
						// carries the node's Tag as text.
						dt.Source_Path = model.tableau_content_url;
						dt.Source_tableau_content_url = model.tableau_content_url;
						dt.Source_Workbook_id = model.Workbook_id;
						dt.Source_Project_Id = model.Project_Id;
						dt.Source_View_id = model.View_id;
						dt.Source_worksheet_id = model.Worksheet_Id;
						dt.Source_SiteId = model.SiteId;
						dt.Source_Tab_User_id = model.Tab_UserId;
						dt.Source_SAP_REPORT_CUID = model.Tag.ToString();
					}
					if (dt.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.POWER_BI)
					{
						dt.Source_Project_Id = model.Group_Id;
						dt.Source_Workbook_id = model.Report_Id;
						dt.Source_DatasetId = model.DataSetId;
						dt.Source_Path = model.Paths;
						// Power BI entries take the security model and user/role selection from
						// this view model's target-side properties.
						dt.Source_Selected_SecurityModel_Id = Target_Selected_SecurityModel.Id;
						dt.Source_UserandRoles = Target_UserandRoles;
						if (DataCompare_Model.DefaultFormat.Equals("DATA"))
						{
							// In DATA mode the node is a visual. Its parent page supplies the view
							// id and its grandparent report supplies embed URL, name, dataset id
							// and group name, stored in the reused Tableau-named fields.
							dt.Source_View_id = model.Parent.Page_Id;
							dt.Source_worksheet_id = model.Visual_Id;
							if (model.Parent != null && model.Parent.Parent != null)
							{
								dt.Source_SiteId = model.Parent.Parent.EmbedUrl;
								dt.Source_SAP_REPORT_CUID = model.Parent.Parent.Name;
								dt.Source_Tab_User_id = model.Parent.Parent.DataSetId;
								dt.Source_tableau_content_url = model.Parent.Parent.Group_Name;
							}
							dt.Source_Name = model.Visual_Id;
						}
						else
						{
							if (model.Children.Count > 0 && model.Children.Where((BIModel p) => p.IsChecked).Count() > 0)
							{
								// Builds a comma list of the checked child pages, e.g. pages P1
								// and P3 checked gives "P1,P3".
								dt.Source_PageNames = string.Join(",", (from p in model.Children
								where p.IsChecked
								select p.Page_Id).ToArray());
							}
							if (model.ModelType == BIModelType.Report)
							{
								dt.Source_SAP_REPORT_CUID = model.Name;
								dt.Source_SiteId = model.EmbedUrl;
							}
						}
						dt.SourceBookmarkData = model.Bookmark_Data;
					}
					if (dt.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
					{
						dt.Source_Path = model.Name;
					}
					// In PDF mode the first checked page's name is appended, e.g. "Sales" becomes
					// "Sales//Page 1".
					if (DataCompare_Model.DefaultFormat.Equals("PDF") && dt.BICONN_ID_ONE.BI_Type.softwareType == BISoftware.POWER_BI && model.Children.Count > 0 && model.Children.Where((BIModel p) => p.IsChecked).Count() > 0)
					{
						BIModel page = model.Children.Where((BIModel p) => p.IsChecked).FirstOrDefault();
						dt.Source_Path = dt.Source_Path + "//" + page.Name;
					}
					collection.Add(dt);
				}
				else if (model.ModelType == BIModelType.Dashboard || model.ModelType == BIModelType.DashboardPage)
				{
					// Only OBIEE dashboards are expanded; other vendors' dashboards yield nothing.
					if (model.BI_Type.softwareType != BISoftware.OBIEE)
					{
						return collection;
					}
					Logger4Net.Write(LogLevel.Info, string.Format("Retreiving dashboard: {0} reports..", model.Name));
					// Children are fetched from the service only when none are loaded yet.
					if (model.Children.Count <= 0)
					{
						BIServiceContext.Instance.ExtractDashboardReportList(model);
					}
					if (model.HasChildren)
					{
						// An unparsable or non-boolean setting leaves the flag false, so
						// parameters are skipped.
						bool.TryParse(ConfigSharedData.Instance.ConfigSettings["CaptureDefaultParameters"].ToString(), out var _parseDefaultParameters);
						KeyValCollection cpars = new KeyValCollection();
						if (_parseDefaultParameters && model.ModelType == BIModelType.Dashboard)
						{
							Is_BusyModel.SetBusyIndicator(isBusy: true, "Downloading parameters...");
							EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
							{
								Data = Test_Plan,
								IsBusy = true
							});
							OBIEEDataService oBIEEDataService = new OBIEEDataService();
							// The service result is expected to be a dictionary whose "Parameters"
							// value is a URL; its query is parsed into key/value pairs.
							Dictionary<string, object> oBJSDKResult = (Dictionary<string, object>)oBIEEDataService.DownloadDashboardParameters(model);
							if (oBJSDKResult != null && oBJSDKResult.ContainsKey("Parameters"))
							{
								string url = oBJSDKResult["Parameters"] as string;
								if (!string.IsNullOrEmpty(url))
								{
									cpars = HttpWebUtility.ParseUrl(url.ToString());
								}
							}
						}
						foreach (BIModel report in model.Children)
						{
							if (report.Parent == null)
							{
								report.Parent = model;
							}
							if (cpars != null)
							{
								// Each child report carries the dashboard's parameters through its
								// tableau_content_url field into the recursive call.
								report.tableau_content_url = cpars.DashboardParameters;
							}
							// Children are processed one at a time: each recursion runs on the
							// thread pool and is awaited before the next starts.
							collection.Add(await Task.Run(async () => await AddBIChildElements(report)));
						}
					}
					// Raised after the children are handled, even when there were none; this
					// method never clears the busy state.
					Is_BusyModel.SetBusyIndicator(isBusy: true, "Loading ...");
					EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs
					{
						Data = Test_Plan,
						IsBusy = true
					});
				}
				else if (model.ModelType == BIModelType.TableauWorkbook)
				{
					Logger4Net.Write(LogLevel.Info, string.Format("Retreiving workbook: {0} views..", model.Name));
					TableauServiceContext.Instance.GetChildren(model);
					if (model.HasChildren)
					{
						foreach (BIModel item in model.Children)
						{
							collection.Add(await Task.Run(async () => await AddBIChildElements(item)));
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are only logged; the caller receives the entries gathered before the
				// failure.
				Logger4Net.WriteException(ex);
			}
			return collection;
		}

	}
}
