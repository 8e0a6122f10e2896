/*
 * Collects drill-down reports for a report by asking the service for its BI platform, then
 * recursing down to a configured depth. Each child report takes its test plan, model type and
 * matching user from the parent report, and also its parameters when that setting is on. The
 * children are merged into one list, with duplicates removed by trimmed report path. Saving and
 * loading share a busy indicator, and loading is refused with an alert while that indicator is
 * set.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
namespace Selvivik.TestPlans.ViewModel
{
	public partial class BIReportViewModel : SchedulerViewModelBase
	{
		/// <summary>
		/// Appends the whole collection on the dispatcher thread and raises a change notification
		/// for ReportModelCollection so bindings refresh. Failures while queuing are logged and
		/// rethrown.
		/// </summary>
		public async void AddReportCollection (Selvivik.CommonControls.Model.Report.ReportModelCollection tcCollection)
		{
			try
			{
				lock (new object ())
				{
					ApplicationDispatcher.Instance.Dispatch (() =>
					{
						ReportModelCollection.Add (tcCollection);
						OnPropertyChanged (() => ReportModelCollection);
					});
				}
			}
			catch (Exception e)
			{
				Logger4Net.WriteException (e);
				throw;
			}
		}

		/// <summary>
		/// Returns the unique drill-down reports reachable from reportModel, with drilldown as the
		/// current depth. Only the OBIEE and Cognos branches turn the children they fetch into
		/// report models.
		/// </summary>
		public async Task<Selvivik.CommonControls.Model.Report.ReportModelCollection> GetDrillDownReports (Selvivik.Entities.BIModel model, Selvivik.CommonControls.Model.Report.ReportModel reportModel, int drilldown)
		{
			int drillDownCount = Settings.DrillDownCount;
			Selvivik.CommonControls.Model.Report.ReportModelCollection drillDownReports = new Selvivik.CommonControls.Model.Report.ReportModelCollection ();
			Selvivik.CommonControls.Model.Report.ReportModelCollection childReports = new Selvivik.CommonControls.Model.Report.ReportModelCollection ();
			try
			{
				// A configured count of zero or less returns an empty collection without calling
				// any service.
				if (drillDownCount > 0)
				{
					Selvivik.Entities.BIModelCollection children = new Selvivik.Entities.BIModelCollection ();
					if (model.BI_Type.softwareType == BISoftware.OBIEE)
					{
						children = BIServiceContext.Instance.GetDrillDownReports (model, reportModel.ReportPath, reportModel.SelectedFormat);
						foreach (Selvivik.Entities.BIModel item in children)
						{
							Selvivik.CommonControls.Model.Report.ReportModel report = new Selvivik.CommonControls.Model.Report.ReportModel
							{
								TestPlan = TestPlan,
								ReportPath = item.Paths,
								sap_Report_CUID = item.sap_item_CUID,
								ModelType = reportModel.ModelType,
								Name = BIServiceContext.Instance.GetBIModelObjectName (reportModel.BIModel, item.Paths),
								BenchmarkResult = "Create",
								BenchmarkUpdate = string.Empty,
								Dashboard = reportModel.ReportPath,
								Page = reportModel.Name,
								UserCollection = TreeModelData.Instance.GetUserCollection (model.Mapping)
							};
							// Links the child to the first user of the parent report whose actual
							// user name equals the model's, or to null when none match.
							report.BIModel = reportModel.UserCollection.Where (u => u.ActualUserName == model.ActualUserName).FirstOrDefault ();
							if (Settings.DrillDownParameters)
							{
								report.Parameters = reportModel.Parameters;
							}
							// Null when no format in the parent's collection passes
							// IsDefaultFormat.
							report.SelectedFormat = reportModel.FormatCollection.Where (IsDefaultFormat).FirstOrDefault ();
							childReports.Add (report);
						}
					}
					else if (model.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
					{
						SAPBOServiceContext.Instance.GetChildren (model);
					}
					else if (model.BI_Type.softwareType == BISoftware.COGNOS)
					{
						children = CognosServiceContext.Instance.GetDrillDownReports (model, reportModel.ReportPath, reportModel.SelectedFormat, Settings.TimeOut);
						foreach (Selvivik.Entities.BIModel item in children)
						{
							Selvivik.CommonControls.Model.Report.ReportModel report = new Selvivik.CommonControls.Model.Report.ReportModel
							{
								TestPlan = TestPlan,
								ReportPath = item.Paths,
								sap_Report_CUID = CognosServiceContext.Instance.GetInfoObjectCUID (reportModel.BIModel, item.Paths),
								ModelType = reportModel.ModelType,
								Name = CognosServiceContext.Instance.GetReportName (reportModel.BIModel, item.Paths),
								BenchmarkResult = "Create",
								BenchmarkUpdate = string.Empty,
								Dashboard = string.Empty,
								Page = string.Empty,
								UserCollection = TreeModelData.Instance.GetUserCollection (model.Mapping)
							};
							report.BIModel = reportModel.UserCollection.Where (u => u.ActualUserName == model.ActualUserName).FirstOrDefault ();
							if (Settings.DrillDownParameters)
							{
								report.Parameters = reportModel.Parameters;
							}
							report.SelectedFormat = reportModel.FormatCollection.Where (IsDefaultFormat).FirstOrDefault ();
							childReports.Add (report);
						}
					}
					else if (model.BI_Type.softwareType == BISoftware.TABLEAU)
					{
						TableauServiceContext.Instance.GetBIModelChildren (model, "");
					}

					// A path already present after trimming is not added again, so "/a/b " and
					// "/a/b" count as one report.
					foreach (Selvivik.CommonControls.Model.Report.ReportModel mdoel in childReports)
					{
						if (drillDownReports.Where (r => r.ReportPath.Trim () == mdoel.ReportPath.Trim ()).FirstOrDefault () == null)
						{
							drillDownReports.Add (mdoel);
						}
					}
					// Depth is counted after this level's fetch. With a count of 3 and a start of
					// 0, fetches run at depths 0, 1 and 2, and the call at depth 2 stops because 3
					// is not below 3.
					drilldown++;
					if (drillDownReports.Count > 0 && drilldown < drillDownCount)
					{
						// Recursion walks childReports, including entries that were skipped as
						// duplicates. Each deeper result is merged into the same de-duplicated
						// list.
						foreach (Selvivik.CommonControls.Model.Report.ReportModel item in childReports)
						{
							// Each child's subtree is fetched on the thread pool and awaited
							// before the next child starts, so children are handled one at a time.
							Selvivik.CommonControls.Model.Report.ReportModelCollection subReports = await Task.Run (() => GetDrillDownReports (model, item, drilldown));
							foreach (Selvivik.CommonControls.Model.Report.ReportModel itemr in subReports)
							{
								if (drillDownReports.Where (r => r.ReportPath.Trim () == itemr.ReportPath.Trim ()).FirstOrDefault () == null)
								{
									drillDownReports.Add (itemr);
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// Errors are logged rather than rethrown, so the caller gets whatever reports were
				// gathered before the failure.
				Logger4Net.WriteException (e);
			}
			return drillDownReports;
		}

		/// <summary>
		/// Saves the test plan settings, then runs the post-save refresh on the thread pool. Errors
		/// are logged, and the busy indicator is cleared in the finally block either way.
		/// </summary>
		public async void SaveSettings ()
		{
			try
			{
				Is_BusyModel.SetBusyIndicator (true, "Saving ...");
				await SaveTestPlanSettings ();
				await Task.Run (() => RefreshAfterSaveAsync ());
			}
			catch (Exception e)
			{
				Logger4Net.WriteException (e);
			}
			finally
			{
				Is_BusyModel.SetBusyIndicator (false);
			}
		}

		/// <summary>
		/// Starts loading BI reports on the thread pool only when the busy indicator is not set.
		/// This method sets the indicator but does not clear it.
		/// </summary>
		public async void LoadReports ()
		{
			if (!Is_BusyModel.IsBusy)
			{
				Is_BusyModel.SetBusyIndicator (true, "Loading ...");
				await Task.Run (() => LoadBIReports ());
			}
			else
			{
				// The alert text comes from the shared message collection; it is shown over the
				// main window and then logged as a warning.
				ApplicationDispatcher.Instance.Dispatch (() =>
				{
					RadWindow.Alert (new DialogParameters
					{
						Content = new TextBlock
						{
							MaxWidth = 350,
							TextWrapping = TextWrapping.Wrap,
							Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage ("0xBIV271").ToString ()
						},
						Header = "Alert",
						Owner = Application.Current.MainWindow
					});
					Logger4Net.Write (LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage ("0xBIV271").ToString ());
				});
			}
		}
	}
}
